/*
 * Keeps lifetime gameplay statistics in a JSON file and counts deaths for the current session. The
 * first instance loads the file on Awake and creates it when it is missing or unreadable. Other
 * components report events through the Add and Update methods, which change savedStats in memory
 * and mostly forward the same values to Steam stats. The file is written again on quit and on
 * reset. Update accumulates total unscaled time every frame.
 */
using System.IO;
using UnityEngine;

public class StatsManager : MonoBehaviour
{
    #region AllStats
    [System.Serializable]
    public class SavedStats
    {
        public int deathTotal;
        public int deathByShoot;
        public int deathByCollision;
        public int maxDeathInOneSession;

        public int enemiesKills;
        public int enemiesKillsDuringOverClock;
        public int bossKills;
        public int destructilbesKills;

        public int maxCombo;
        public long totalScoreCollected;
        public double traveledDistance;

        public int absorbedBullets;
        public int absorbedBulletsInARow;

        public double totalTime;
        public double playTime;

        /// <summary>
        /// Fixed at 7 entries and indexed by the current level index, while the per-player-count
        /// arrays take their size from LevelsData.levelsCount.
        /// </summary>
        public int[] deathByLevel = new int[7];
        /// <summary>
        /// One array per player count; AddToPlayTime picks the array by the number of players and
        /// adds to the current level's entry.
        /// </summary>
        public double[] levelsPlayTime1P = new double[LevelsData.levelsCount];
        public double[] levelsPlayTime2P = new double[LevelsData.levelsCount];
        public double[] levelsPlayTime3P = new double[LevelsData.levelsCount];
        public double[] levelsPlayTime4P = new double[LevelsData.levelsCount];
    }
    public SavedStats savedStats;

    [System.Serializable]
    public class CurrentSessionStats
    {
        public int currentDeaths;
    }
    /// <summary>
    /// Replaced by ResetCurrentSessionStats; only the death count lives here, and SaveStats never
    /// writes it.
    /// </summary>
    public CurrentSessionStats currentSessionStats;
    #endregion

    public static StatsManager instance;

    /// <summary>
    /// Only the first instance registers itself and loads the file.
    /// </summary>
    private void Awake()
    {
        if(instance == null)
        {
            instance = this;
            LoadStats();
        }
    }

    /// <summary>
    /// Writes the stats, then passes the one- and two-player level times and the total time to
    /// BigBrother.
    /// </summary>
    private void OnApplicationQuit()
    {
        SaveStats();
        BigBrother.instance.SendDatasAndQuit(savedStats.levelsPlayTime1P, savedStats.levelsPlayTime2P, savedStats.totalTime);
    }

    /// <summary>
    /// Clearing savedStats makes SaveStats create a fresh default SavedStats and write it over the
    /// file.
    /// </summary>
    public void ResetStats()
    {
        savedStats = null;
        SaveStats();
    }

    public void ResetCurrentSessionStats()
    {
        currentSessionStats = new CurrentSessionStats();
    }

    /// <summary>
    /// A missing file is created from the current stats. If the text fails to parse, the exception
    /// is logged. When parsing fails or yields null, the file is overwritten with savedStats, or
    /// with a new default object if savedStats is null.
    /// </summary>
    private void LoadStats()
    {
        SavedStats savedStatsLoaded = null;
        if (File.Exists(SavePaths.statsSavePath))
        {
            string saveText = File.ReadAllText(SavePaths.statsSavePath);

            try
            {
                savedStatsLoaded = JsonUtility.FromJson<SavedStats>(saveText);
            }
            catch (System.Exception exception)
            {
                Debug.LogWarning(exception.Message);
            }
        }
        else
        {
            SaveStats();
            return;
        }

        if (savedStatsLoaded == null)
        {
            SaveStats();
        }
        else
        {
            savedStats = savedStatsLoaded;
            Debug.Log("Stats Loaded");
        }
    }
    /// <summary>
    /// Returns without writing when no save path is set. Otherwise it makes sure savedStats exists
    /// and the save directory is present before writing the JSON.
    /// </summary>
    private void SaveStats()
    {
        Debug.Log("SaveStats");
        if (SavePaths.statsSavePath == null)
            return;

        if (savedStats == null)
        {
            Debug.Log("New Stats Created");
            savedStats = new SavedStats();
        }

        SavePaths.CheckAndCreateSaveDirectory();
        File.WriteAllText(SavePaths.statsSavePath, JsonUtility.ToJson(savedStats));
    }

    private void Update()
    {
        // Uses unscaled time, so pauses and slow motion still add their real duration.
        savedStats.totalTime += Time.unscaledDeltaTime;
    }

    //Death
    public void AddToDeath(HitType hitType)
    {
        // Collision and overclock area damage count as collision deaths; every other hit type
        // counts as a death by shot.
        if(hitType == HitType.Collision || hitType == HitType.AoeOverClock)
        {
            savedStats.deathByCollision++;
        }
        else
        {
            savedStats.deathByShoot++;
        }
        savedStats.deathTotal++;
        // Indexed by the current level index, which has to be below 7 for this array.
        savedStats.deathByLevel[MainManager.GetCurrentLevelIndex()]++;
        currentSessionStats.currentDeaths++;
        // The session count feeds the lifetime record, e.g. a fifth death this session replaces a
        // stored maximum of 4.
        if (currentSessionStats.currentDeaths > savedStats.maxDeathInOneSession)
        {
            savedStats.maxDeathInOneSession = currentSessionStats.currentDeaths;
        }

        //STEAM
        SteamStats.AddToIntStat(SteamStats.statsNames.death, 1);
        SteamStats.UpdateIntStatIfBigger(SteamStats.statsNames.maxDeathInOneSession, currentSessionStats.currentDeaths);
    }

    //KILLS
    public void AddToMobsKills()
    {
        savedStats.enemiesKills++;

        //STEAM
        SteamStats.AddToIntStat(SteamStats.statsNames.enemiesKills, 1);
    }
    public void AddToMobsKillsOverclocked()
    {
        savedStats.enemiesKillsDuringOverClock++;

        //STEAM
        SteamStats.AddToIntStat(SteamStats.statsNames.enemiesKillsDuringOverClock, 1);
    }
    public void UpdateMaxCombo(int value)
    {
        // Combos in level index 0 are ignored entirely, including the Steam update.
        if (MainManager.GetCurrentLevelIndex() == 0)
            return;

        // The local record keeps only the highest value, while the Steam call receives every value
        // passed in.
        if (value > savedStats.maxCombo)
        {
            savedStats.maxCombo = value;
        }
        //STEAM
        SteamStats.UpdateIntStatIfBigger(SteamStats.statsNames.maxCombo, value);
    }
    public void AddToDestructibleKills()
    {
        savedStats.destructilbesKills++;

        //STEAM
        SteamStats.AddToIntStat(SteamStats.statsNames.destructiblesKills, 1);
    }
    public void AddToBossKills()
    {
        savedStats.bossKills++;

        //STEAM
        SteamStats.AddToIntStat(SteamStats.statsNames.bossKills, 1);
    }

    //ABSORB
    public void AddToAbsorbedBullets(int value)
    {
        savedStats.absorbedBullets += value;

        //STEAM
        SteamStats.AddToIntStat(SteamStats.statsNames.absorbedBullets, value);
    }
    public void UpdateToAbsorbedBulletsInARow(int value)
    {
        // Same rule as the combo record: the local maximum only rises, and Steam receives each
        // value.
        if (value > savedStats.absorbedBulletsInARow)
        {
            savedStats.absorbedBulletsInARow = value;
        }
        //STEAM
        SteamStats.UpdateIntStatIfBigger(SteamStats.statsNames.absorbedBulletsInARow, value);
    }

    //SCORE
    public void AddToScoreCollected(long value)
    {
        // The local total keeps the full long, while Steam receives the value cast to int, which
        // wraps for values beyond int range.
        savedStats.totalScoreCollected += value;
        
        //STEAM
        SteamStats.AddToIntStat(SteamStats.statsNames.totalScoreCollected, (int)value);
    }
    public void RemoveToScoreCollected(long value)
    {
        // Subtracts from both the lifetime total and the Steam stat, mirroring
        // AddToScoreCollected.
        savedStats.totalScoreCollected -= value;

        //STEAM
        SteamStats.RemoveToIntStat(SteamStats.statsNames.totalScoreCollected, (int)value);
    }

    //DISTANCE
    public void AddToDistanceTraveled(float value)
    {
        // The float distance is summed into a double locally and sent to Steam as a float.
        savedStats.traveledDistance += value;

        //STEAM
        SteamStats.AddToFloatStat(SteamStats.statsNames.traveledDistance, value);
    }

    //PLAY TIME
    public void AddToPlayTime()
    {
        // Each call adds one frame's unscaled time, so calling it every playing frame accumulates
        // real seconds. The time also goes to the current level's entry in the array for the
        // current player count. Player counts outside 1 to 4 add only to the overall play time.
        savedStats.playTime += Time.unscaledDeltaTime;
        int index = MainManager.instance.playersCount;

        if (index == 1)
        {
            savedStats.levelsPlayTime1P[MainManager.GetCurrentLevelIndex()] += Time.unscaledDeltaTime;
        }
        else if (index == 2)
        {
            savedStats.levelsPlayTime2P[MainManager.GetCurrentLevelIndex()] += Time.unscaledDeltaTime;
        }
        else if (index == 3)
        {
            savedStats.levelsPlayTime3P[MainManager.GetCurrentLevelIndex()] += Time.unscaledDeltaTime;
        }
        else if (index == 4)
        {
            savedStats.levelsPlayTime4P[MainManager.GetCurrentLevelIndex()] += Time.unscaledDeltaTime;
        }
    }
}
