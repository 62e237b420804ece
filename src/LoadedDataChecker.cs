/*
 * Checks the three parts SaveManager just read and swaps any missing part for a fresh default. It
 * writes the results into SaveManager and grades how many parts were missing. It also resets some
 * preferences on every load and checks the saved resolution against the screen's list.
 */
using UnityEngine;

public class LoadedDataChecker : MonoBehaviour
{
    public enum LoadedDataStat { EverythingIsOk, SomethingWentWrong, EverythingIsWrong }

    public static LoadedDataStat CheckDataLoaded(GameDatas gameDatas, SaveManager saveManager)
    {
        int preferencesError, progressionError, scoreError;

        saveManager.preferences = CheckData(gameDatas.preferences, "Saved Preferences", out preferencesError);
        saveManager.progression = CheckData(gameDatas.progression, "Saved Progression", out progressionError);
        saveManager.savedScore = CheckData(gameDatas.savedScore, "Saved Score", out scoreError);


        // These run after CheckData, so preferences can't be null here, and these four values are
        // never kept from one session to the next.
        saveManager.preferences.alwaysOverclocked = false;
        saveManager.preferences.gameSpeed = 1.0f;
        saveManager.preferences.godMode = false;
        saveManager.preferences.showTimeCounter = false;


        // Replaces the saved resolution when it no longer matches the screen, and sets the index
        // SetResolution uses; the returned flag is ignored.
        ScreenResolutionManager.ValidateScreenResolution(saveManager.preferences.resolution);


        // Each error is 0 or 1, so the total runs from 0 to 3; for example, a missing score alone
        // gives 0+0+1 = 1, SomethingWentWrong.
        int errorTotal = preferencesError + progressionError + scoreError;
        if (errorTotal == 0)
        {
            return LoadedDataStat.EverythingIsOk;
        }
        else if (errorTotal == (3))
        {
            return LoadedDataStat.EverythingIsWrong;
        }
        else
        {
            return LoadedDataStat.SomethingWentWrong;
        }
    }

    /// <summary>
    /// Check if loaded data is null, create new instance if yes
    /// </summary>
    static T CheckData<T>(T loaded, string name, out int error) where T : class, IVersionable, new()
    {
        // Only null counts as an error; the version number isn't looked at.
        if (loaded == null)
        {
            Debug.LogWarning(name + " does not exist");

            error = 1;
            return new T();
        }

        error = 0;
        return loaded;
    }

}
