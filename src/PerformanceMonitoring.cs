/*
 * Measures the frame rate and broadcasts it. After a four-second delay, the coroutine adds one
 * frame and the unscaled time on every frame. Once more than sampleDuration seconds have passed,
 * it computes fps for that window, adds it to a running average of windows, resets the window and
 * raises OnFpsUpdate.
 */
using System.Collections;
using UnityEngine;

public class PerformanceMonitoring : MonoBehaviour
{
    [SerializeField]
    private float sampleDuration = 1;

    private float fps;
    private int frameCount;
    private float timer;
    private float fpsMoyTotal;
    private float fpsMoyCount;

    public delegate void FpsUpdate(float fps, float fpsMoy);
    public static event FpsUpdate OnFpsUpdate;

    private void OnEnable()
    {
        fps = 0;
        frameCount = 0;
        timer = 0;
        fpsMoyTotal = 0;
        fpsMoyCount = 0;

        // OnEnable resets every counter before starting, so re-enabling begins a fresh average.
        StartCoroutine(UpdateCoroutine());
    }

    private IEnumerator UpdateCoroutine()
    {
        // wait until the game is fully loaded
        yield return new WaitForSeconds(4);

        while (true)
        {
            frameCount++;
            timer += Time.unscaledDeltaTime;

            if (timer > sampleDuration)
            {
                // For example, 61 frames over 1.01 s gives about 60.4 fps. The average passed
                // along is the mean of the per-window rates, not of single frames.
                fps = (float)(frameCount / timer);
                fpsMoyTotal += fps;
                fpsMoyCount++;

                frameCount = 0;
                timer = 0;

                if (OnFpsUpdate != null)
                {
                    OnFpsUpdate(fps, fpsMoyTotal / fpsMoyCount);
                }
            }

            yield return null;
        }
    }

}
