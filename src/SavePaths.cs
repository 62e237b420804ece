/*
 * Builds the save file paths under a per-user folder named by the Steam ID inside
 * Application.persistentDataPath. Progression, score and stats go in its Cloud subfolder, and
 * preferences sit beside it. SetupPaths must run before any save or load; SaveManager calls it in
 * Awake.
 */
using System.IO;
using Steamworks;

using UnityEngine;

public class SavePaths
{
    static string preferencesString = "/preferences.inch";
    static string progressionString = "/progression.inch";
    static string scoreString = "/score.inch";
    static string statsString = "/stats.inch";

    public static string preferencesSavePath;
    public static string progressionSavePath;
    public static string scoreSavePath;
    public static string statsSavePath;

    public static string standardDirectory;
    public static string cloudDirectory;

    public static void SetupPaths()
    {
        // Without Steam initialized the paths stay unset, so writes are skipped and reads find no
        // file.
        if (!SteamManager.Initialized)
        {
            Debug.LogWarning("SteamManager.Initialized == false, cannot get path for save files");
            return;
        }

        //Get the constant directories
        standardDirectory = Application.persistentDataPath + "/" + SteamUser.GetSteamID().m_SteamID;
        cloudDirectory = standardDirectory + "/Cloud";

        preferencesSavePath = standardDirectory + preferencesString;

        progressionSavePath = cloudDirectory + progressionString;
        scoreSavePath = cloudDirectory + scoreString;
        statsSavePath = cloudDirectory + statsString;
    }

    public static void CheckAndCreateSaveDirectory()
    {
        // Returns without creating anything when SetupPaths hasn't set the folders; the cloud
        // folder sits inside the standard one, so it is created second.
        if (string.IsNullOrEmpty(standardDirectory) || string.IsNullOrEmpty(cloudDirectory)) { return; }

        if (!Directory.Exists(standardDirectory))
        {
            Directory.CreateDirectory(standardDirectory);
        }

        if (cloudDirectory != standardDirectory && !Directory.Exists(cloudDirectory))
        {
            Directory.CreateDirectory(cloudDirectory);
        }
    }
}
