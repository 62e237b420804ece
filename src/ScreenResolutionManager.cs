/*
 * Applies the saved resolution, full-screen mode and vsync on Awake and after each load. It
 * watches the window size every frame and raises OnResolutionChange when it changes.
 * ValidateScreenResolution matches the saved resolution string against Screen.resolutions and sets
 * the index SetResolution uses.
 */
using UnityEngine;

public class ScreenResolutionManager : MonoBehaviour
{
    public delegate void ResolutionChangeEvent();
    public static event ResolutionChangeEvent OnResolutionChange;

    public static int screenResolutionIndex;

    public static Vector2 referenceResolution = new Vector2(384f, 512f);
    /// <summary>
    /// Equals 384 / 512 from referenceResolution.
    /// </summary>
    public static float referenceRatio = 0.75f;

    private int screenWidth;
    private int screenHeight;

    public static int vsync;
    private void Awake()
    {
        this.screenWidth = Screen.width;
        this.screenHeight = Screen.height;

        SaveManager.OnLoad += OnLoad;

        // Applies the settings right away as well, so SaveManager.instance.preferences must exist
        // by then.
        OnLoad();
    }

    public void Update()
    {
        if (this.screenWidth != Screen.width || this.screenHeight != Screen.height)
        {
            this.screenWidth = Screen.width;
            this.screenHeight = Screen.height;

            if (OnResolutionChange != null)
            {
                OnResolutionChange();
            }
        }
    }

    private void OnDestroy()
    {
        SaveManager.OnLoad -= OnLoad;
    }
    /// <summary>
    /// Compares by Resolution.ToString text. A match stores its index and returns false. Otherwise
    /// the last entry is used, written back to preferences, and true is returned.
    /// </summary>
    public static bool ValidateScreenResolution(string resolution)
    {
        //Look we already have this resolution
        screenResolutionIndex = -1;
        for (int i = 0; i < Screen.resolutions.Length; i++)
        {
            if (resolution == Screen.resolutions[i].ToString())
            {
                screenResolutionIndex = i;
                return false; //Loaded value is ok
            }
        }

        //We don't have this resolution in available resolution, the target size can be weird or 
        //The screen settings we where using is not enabled anymore
        screenResolutionIndex = Screen.resolutions.Length - 1; //Set to the highest resolution we have
        SaveManager.instance.preferences.resolution = Screen.resolutions[screenResolutionIndex].ToString();
        Debug.Log("No valid resolution found, using the default one");
        return true; //At least one data as changed
    }

    /// <summary>
    /// Uses screenResolutionIndex as last set by ValidateScreenResolution, or 0 before any call.
    /// </summary>
    public static void SetResolution()
    {
        Resolution resolution = Screen.resolutions[screenResolutionIndex];
        Screen.SetResolution(resolution.width, resolution.height, (FullScreenMode)SaveManager.instance.preferences.fullScreenMode, resolution.refreshRate);
    }

    public static void SetFullScreeMode()
    {
        Screen.fullScreenMode = (FullScreenMode)SaveManager.instance.preferences.fullScreenMode;
    }

    public static void SetVSync()
    {
        QualitySettings.vSyncCount = SaveManager.instance.preferences.vsync;
    }

    private void OnLoad()
    {
        SetResolution();
        SetVSync();
        SetFullScreeMode();
    }

    /// <summary>
    /// Width over height: 1920 by 1080 gives about 1.78, against the 0.75 reference.
    /// </summary>
    public static float GetScreenRatio()
    {
        return ((float)Screen.width) / ((float)Screen.height);
    }

}
