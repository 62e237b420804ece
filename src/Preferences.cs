/*
 * Player settings saved to their own file; SaveManager writes them and LoadedDataChecker resets
 * some of them on each load.
 */
using System.Runtime.Serialization;

[System.Serializable]
public class Preferences : IVersionable
{
    string versionNumber = "PC_1.0";

    public bool postProcess = true;
    public bool bloom = true;
    public bool distortion = true;
    public bool chromaticAberration = true;
    public bool borderEffect = true;
    public bool checkPerformance = true;

    public int language = -1; //Default value -1, use the system language

    public bool cameraShake = true;

    public float mainVolume = 1f;
    public float soundVolume = 1f;
    public float musicVolume = 1f;

    public bool showFPS = false;
    public bool showTimeCounter = false;
    public bool godMode = false;
    public bool autoFire = false;

    public bool alwaysOverclocked = false;

    public float gameSpeed = 1f;

    public bool firstGameLaunch = true;

    /// <summary>
    /// Null by default; ResetSave and ValidateScreenResolution fill it with a string from
    /// Screen.resolutions.
    /// </summary>
    public string resolution;
    /// <summary>
    /// ScreenResolutionManager casts this to FullScreenMode, and passes vsync to
    /// QualitySettings.vSyncCount.
    /// </summary>
    public int fullScreenMode = 1;
    public int vsync = 1;

    public string GetVersionNumber()
    {
        return versionNumber;
    }

    //On deserialized implementation to avoid null references in the assets
    [OnDeserializing]
    void SetDefaultValues(StreamingContext sc)
    {
        bloom = true;
        distortion = true;
        chromaticAberration = true;
        borderEffect = true;
    }
}
