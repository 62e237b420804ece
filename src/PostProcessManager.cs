/*
 * Holds scene post-process settings and notifies listeners through the static OnPostProcess event.
 * enableDistortion is true only when both the postProcess and distortion preferences are on. While
 * the checkPerformance preference is set, it samples ten FPS updates and turns post-processing off
 * if their mean falls below fpsPerformanceCheck. Either way it then clears the flag and saves, so
 * the check runs only once.
 */
using UnityEngine;

public class PostProcessManager : MonoBehaviour
{
    public delegate void SetPostProcessEvent();
    public static event SetPostProcessEvent OnPostProcess;

    [SerializeField]
    private float fpsPerformanceCheck = 25f;

    private int checkPerformanceIterations = 0;
    private float fpsMoyTotal = 0f;

    private bool OnFpsUpdateSubscribed = false;

    [HideInInspector] public bool enableDistortion;

    public static PostProcessManager instance;

    private void Awake()
    {
        // The first instance to wake is kept, and later ones do not replace it.
        if (instance == null)
        {
            instance = this;
        }
    }

    private void OnEnable()
    {
        // This flag records whether this enable subscribed, so OnDisable only unsubscribes what
        // was added.
        OnFpsUpdateSubscribed = false;
        if (SaveManager.instance.preferences.checkPerformance)
        {
            checkPerformanceIterations = 0;
            fpsMoyTotal = 0f;
            PerformanceMonitoring.OnFpsUpdate += OnFpsUpdate;
            OnFpsUpdateSubscribed = true;
        }
        enableDistortion = SaveManager.instance.preferences.postProcess && SaveManager.instance.preferences.distortion;
    }

    private void OnDisable()
    {
        if (OnFpsUpdateSubscribed)
        {
            PerformanceMonitoring.OnFpsUpdate -= OnFpsUpdate;
        }
    }

    public void SetPostProcess()
    {
        enableDistortion = SaveManager.instance.preferences.postProcess && SaveManager.instance.preferences.distortion;

        if (OnPostProcess != null)
        {
            OnPostProcess();
        }
    }

    private void OnFpsUpdate(float fps, float fpsMoy)
    {
        if (SaveManager.instance.preferences.checkPerformance)
        {
            checkPerformanceIterations++;
            fpsMoyTotal += fps;

            if (checkPerformanceIterations >= 10)
            {
                SaveManager.instance.preferences.checkPerformance = false;
                // Example: ten readings summing to 230 average 23, which is below 25, so
                // post-processing is switched off and listeners are told.
                if (fpsMoyTotal / 10f < fpsPerformanceCheck)
                {
                    SaveManager.instance.preferences.postProcess = false;
                    SetPostProcess();
                }
                SaveManager.instance.Save();
            }
        }
    }
}
