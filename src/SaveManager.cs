/*
 * Holds the preferences, progression and scores in memory and moves them to and from disk through
 * SaveReadWrite. Save writes all three parts in a coroutine, raising OnSave(false) before the
 * writes and OnSave(true) after. Load waits for any running save, reads the files and lets
 * LoadedDataChecker fill in missing parts. When all three are missing it falls back to the older
 * single-file save, then saves the result and raises OnLoad.
 */
using UnityEngine;
using System.Collections;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// Définit les paramètres sauvegardés
/// </summary>
public class SaveManager : MonoBehaviour
{
    public static SaveManager instance;

    public Preferences preferences;
    public Progression progression;
    public SavedScore savedScore;

    Coroutine saveCoroutine;

    public static event LoadEvent OnLoad;
    public delegate void LoadEvent();
    public static event SaveEvent OnSave;
    public delegate void SaveEvent(bool finish);

    void Awake()
    {
        if (instance == null)
        {
            instance = this;

            SavePaths.SetupPaths();
        }
        
    }

    /// <summary>
    /// Méthode permettant de sauvegarder les préférences
    /// </summary>
    public void Save()
    {
        Debug.Log("Saving");
        // A call made while a save runs is dropped, not queued; the writes happen a frame after
        // the coroutine starts, so values changed before then are still written.
        if (saveCoroutine == null)
        {
            this.saveCoroutine = StartCoroutine(SaveCoroutine());
        }
    }

    /// <summary>
    /// Méthode permettant de charger les préférences
    /// </summary>
    public void Load()
    {
        StartCoroutine(LoadCoroutine());
    }


    public void ResetSave()
    {
        Debug.Log("Reset Save");
        preferences = new Preferences();
        // Uses the last entry of Screen.resolutions, the same fallback ValidateScreenResolution
        // picks.
        preferences.resolution = Screen.resolutions[Screen.resolutions.Length - 1].ToString();
        progression = new Progression();
        savedScore = new SavedScore();

        // Save sets saveCoroutine at once, so the Load that follows waits for it and reads back
        // the files just written.
        Save();

        Load();

        StatsManager.instance.ResetStats();
    }

    public void UnlockAll()
    {
        // Every level is set to 5 and only ships 0 to 7 are unlocked; the rest keep their values.
        for (int i = 0; i < progression.levels.Length; i++)
        {
            progression.levels[i] = 5;
        }
        for (int i = 0; i < 8; i++)
        {
            progression.ships[i] = true;
        }

        progression.infiniteModeUnlocked = true;

        Save();
    }

    /// <summary>
    /// Coroutine permettant la sauvegarde d'un fichier. Supprimer le fichier existant puis créer un nouveau
    /// </summary>
    private IEnumerator SaveCoroutine()
    {
        if (OnSave != null)
        {
            OnSave(false);
        }

        yield return null;

        BinaryFormatter binaryFormatter = new BinaryFormatter();

        try
        {
            // Creates the folders first, because WriteSavedFile skips a directory that doesn't
            // exist. Preferences go to the standard directory, progression and score to the cloud
            // one.
            SavePaths.CheckAndCreateSaveDirectory();
            SaveReadWrite.WriteSavedFile(SavePaths.standardDirectory, SavePaths.preferencesSavePath, binaryFormatter, preferences);
            SaveReadWrite.WriteSavedFile(SavePaths.cloudDirectory, SavePaths.progressionSavePath, binaryFormatter, progression);
            SaveReadWrite.WriteSavedFile(SavePaths.cloudDirectory, SavePaths.scoreSavePath, binaryFormatter, savedScore);
        }
        finally
        {
            // A failed write still ends this save, so later saves and loads aren't blocked.
            saveCoroutine = null;
        }

        if (OnSave != null)
        {
            OnSave(true);
        }
    }

    /// <summary>
    /// Coroutine permettant le chargement d'un fichier, en cas d'erreur, charge un fichier par défaut.
    /// </summary>
    private IEnumerator LoadCoroutine()
    {

        while (saveCoroutine != null)
        {
            yield return null;
        }

        BinaryFormatter binaryFormatter = new BinaryFormatter();

        preferences = SaveReadWrite.ReadSavedFile<Preferences>(SavePaths.preferencesSavePath, binaryFormatter);
        progression = SaveReadWrite.ReadSavedFile<Progression>(SavePaths.progressionSavePath, binaryFormatter);
        savedScore = SaveReadWrite.ReadSavedFile<SavedScore>(SavePaths.scoreSavePath, binaryFormatter);

        GameDatas gameDatas = new GameDatas(preferences, progression, savedScore);

        if (LoadedDataChecker.CheckDataLoaded(gameDatas, this) == LoadedDataChecker.LoadedDataStat.EverythingIsWrong)
        {
            // Runs only when all three files were missing or unreadable; the grade from the second
            // check is ignored.
            gameDatas = SaveReadWrite.TryLoadOldGameDatas(gameDatas, binaryFormatter);
            LoadedDataChecker.CheckDataLoaded(gameDatas, this);
        }

        // Writes back the checked data, including any defaults put in; OnLoad is raised while that
        // save is still running.
        Save();

        if (OnLoad != null)
        {
            OnLoad();
        }
    }

}
