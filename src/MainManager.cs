/*
 * A persistent singleton that holds the game settings, player count, difficulty and level
 * progress, and drives scene changes. Scene loads set the static target scene name and the
 * UILoadingBase fade timings, then load a loading scene additively. The level index and scene name
 * are static, so they survive scene changes and are read through GetCurrentLevelIndex and
 * GetCurrentSceneName. GoToNextLevel advances the index and loads either the next level or the
 * credits. SetNextDifficulty and the unlock methods step the difficulty, switch to infinite mode
 * and write progression into SaveManager.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainManager : MonoBehaviour
{
    public static MainManager instance;

    [Header("Players")]

    [Space]
    public int maxPlayersCount;
    public int playersCount;
    public PlayerWeaponData[] playerWeaponDatas;
    public PlayersColors playersColors;


    [Header("Game Settings")]

    [Space]
    public LevelsData levelsData; // all scenes related to this project

    public Difficulty difficulty;

    public bool infiniteModeEnabled;
    public int infiniteLoopCount;
    /// <summary>
    /// Level index used when infinite mode starts a run or loops back.
    /// </summary>
    public readonly int startingLevelInInfiniteMode = 1;
    public int startingCheckPoint;

    [Header("Sound")]

    [Space]
    public SoundManager soundManager;

    private static string mainMenuString = "MainMenu";
    private const string loadingBaseString = "LoadingBase";
    private const string loadingLevelString = "LoadingLevel";
    private const string creditsString = "Credits";
    private static int currentLevelIndex;
    private static string currentSceneName;

    private void Awake()
    {
        // The first instance survives scene loads; any later copy destroys itself, so one set of
        // settings remains.
        if (instance == null)
        {
            DontDestroyOnLoad(gameObject);
            instance = this;

            // Overrides any inspector value, but only on the first instance.
            maxPlayersCount = 2;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }
    }




    // sceneManage




    public void LoadMainMenuScene()
    {
        // Leaves menu mode first, then sets the target scene and timings before the loading scene
        // is loaded.
        EnterMenu(false);

        currentSceneName = mainMenuString;
        UILoadingBase.fadeInDuration = 0.5f;
        UILoadingBase.waitBeforeFadeOut = 0;
        UILoadingBase.fadeOutDuration = 1f;

        SceneManager.LoadScene(loadingBaseString, LoadSceneMode.Additive);
    }

    public void LoadCreditsScene()
    {
        EnterMenu(false);

        currentSceneName = creditsString;
        UILoadingBase.fadeInDuration = 1f;
        // Credits use a longer hold and fade: 1 s in, a wait of 4, then 4 s out.
        UILoadingBase.waitBeforeFadeOut = 4;
        UILoadingBase.fadeOutDuration = 4f;

        SceneManager.LoadScene(loadingBaseString, LoadSceneMode.Additive);
    }

    public void LoadLoadingLevelScene()
    {
        // Unlike the menu loaders, this does not set currentSceneName; it must already hold the
        // level chosen through SetLevelToLoad.
        EnterMenu(false);
        UILoadingBase.fadeInDuration = 0.5f;
        UILoadingBase.waitBeforeFadeOut = 0;
        UILoadingBase.fadeOutDuration = 1f;

        SceneManager.LoadScene(loadingLevelString, LoadSceneMode.Additive);
    }



    public void SetLevelToLoad(int index)
    {
        currentLevelIndex = index;
        // index must be valid for levelsData.scenesNames, and it is kept as the current level
        // index as well.
        currentSceneName = levelsData.scenesNames[index];
    }

    public void StartGame(int[] shipsIndex)
    {
        // players datas
        PlayersDatas.CreatePlayersDatas(shipsIndex);

        // load scene
        LoadLoadingLevelScene();
    }

    public void RestartLevel()
    {
        // Rebuilds the ship choices from each player's startingWeaponIndex, so the restart keeps
        // the same weapons. In infinite mode it also returns to startingLevelInInfiniteMode;
        // otherwise the current scene name is reloaded as it is.
        int[] shipsIndex = new int[playersCount];
        for (int i = 0; i < shipsIndex.Length; i++)
        {
            shipsIndex[i] = PlayersDatas.playerDatas[i].startingWeaponIndex;
        }

        if (infiniteModeEnabled)
        {
            SetLevelToLoad(startingLevelInInfiniteMode);
        }

        StartGame(shipsIndex);
    }

    public void GoToNextLevel()
    {
        // SetNextLevel has already moved the index, so both branches act on the new value.
        bool isNextLevelCreditsLevel = SetNextLevel();

        if (isNextLevelCreditsLevel == false)
        {
            LoadNextLevel();
        }
        else
        {
            LoadCreditsScene();
        }
    }

    public void LoadNextLevel()
    {
        // Called after the index has been advanced, so this resolves the scene name of the new
        // level.
        SetLevelToLoad(currentLevelIndex);
        LoadLoadingLevelScene();
    }



    public void SetNextDifficulty()
    {
        // In infinite mode, BlackHole stays and only infiniteLoopCount grows. In story mode,
        // BlackHole switches to infinite mode with a loop count of 0. Any other difficulty moves
        // to the next enum value.
        if (infiniteModeEnabled)
        {
            if (difficulty == Difficulty.BlackHole)
            {
                infiniteLoopCount++;
            }
            else
            {
                difficulty++;
            }
        }
        else
        {
            if (difficulty == Difficulty.BlackHole)
            {
                EnableInfiniteMode();
            }
            else
            {
                difficulty++;
            }
        }
    }


    // return true if next level is the last level : credits level

    private bool SetNextLevel()
    {
        // With a hypothetical five levels, index 4 becomes 5. It then wraps to 1 in infinite mode
        // or on BlackHole, and to 0 otherwise, and true sends the player to the credits.
        currentLevelIndex += 1;

        if (currentLevelIndex >= LevelsData.levelsCount)
        {
            // if we are in infinite mode
            if (infiniteModeEnabled)
            {
                currentLevelIndex = startingLevelInInfiniteMode;
            }
            // if we are on blackHole difficulty, we restart at the infinite mode starting level
            else if (difficulty == Difficulty.BlackHole)
            {
                currentLevelIndex = startingLevelInInfiniteMode;
            }
            // if we are on the last difficulty or lower, we restart with the first level
            else
            {
                currentLevelIndex = 0;
            }

            return true;
        }

        return false;
    }

    public void EnableInfiniteMode()
    {
        infiniteModeEnabled = true;
        infiniteLoopCount = 0;
    }

    public void DisableInfiniteMode()
    {
        infiniteModeEnabled = false;
        infiniteLoopCount = 0;
    }



    public int GetLastUnlockedLevel(int difficulty)
    {
        // Scans from the last level down and returns the first whose stored difficulty reaches the
        // one asked for. For example, stored values 2, 1, 0 with difficulty 1 give index 1. If no
        // level qualifies, it returns 0.
        for (int i = LevelsData.levelsCount - 1; i >= 0; i--)
        {
            if (SaveManager.instance.progression.levels[i] >= difficulty)
            {
                return i;
            }
        }

        return 0;
    }

    public void UnlockNextLevel()
    {
        // get level unlocked
        int levelUnlocked = currentLevelIndex + 1;
        // Each stored value is a difficulty index; this method only raises it and never lowers it.
        int difficultyIndex = (int)difficulty;

        // unlock new level
        if (levelUnlocked < LevelsData.levelsCount)
        {
            // if the level unlocked is higher the the latest level the player completed
            if (SaveManager.instance.progression.levels[levelUnlocked] < difficultyIndex)
            {
                // Replaced only when the current difficulty is higher, so a level beaten on Easy
                // does not lose a harder completion.
                SaveManager.instance.progression.levels[levelUnlocked] = difficultyIndex;
            }
        }
        else
        {
            // unlock last ship
            UnlockShip(7);

            // unlock infinite mode
            if (difficultyIndex >= (int)Difficulty.BlackHole)
            {
                // The notification and the flag change happen only on the first unlock.
                if (SaveManager.instance.progression.infiniteModeUnlocked == false)
                {
                    NotificationData data = new NotificationData
                    {
                        text = LocalizationManager.instance.GetLocalizedText("infinite mode unlocked!", LocalizedTextType.UI)
                    };
                    NotificationManager.instance.LaunchNotification(data);

                    SaveManager.instance.progression.infiniteModeUnlocked = true;
                }
            }
        }
    }

    public bool UnlockShip(int index)
    {
        // The achievement call is made on every call, while the save and the notification happen
        // only the first time. The return value says whether the ship was newly unlocked.
        SteamAchievementUnlocker.instance.UnlockShipAchievement(index);

        if (SaveManager.instance.progression.ships[index] == false)
        {
            SaveManager.instance.progression.ships[index] = true;
            SaveManager.instance.Save();

            NotificationData data = new NotificationData
            {
                text = LocalizationManager.instance.GetLocalizedText("new ship unlocked!", LocalizedTextType.UI)
            };
            NotificationManager.instance.LaunchNotification(data);

            return true;
        }

        return false;
    }


    // MenuManage

    public void EnterMenu(bool enter)
    {
        // Passes the same flag on to both input and sound.
        UIInput.instance.EnterMenu(enter);
        soundManager.EnterMenu(enter);
    }

    public static int GetCurrentLevelIndex()
    { return currentLevelIndex; }

    public static string GetCurrentSceneName()
    { return currentSceneName; }


    // score sorting

    private class SortScore : IComparer<ScoreData>
    {
        /// <summary>
        /// The higher score comes first; ties go to the higher difficultyOrLoopCount, and 0 means
        /// equal in both.
        /// </summary>
        int IComparer<ScoreData>.Compare(ScoreData first, ScoreData second)
        {
            if (first.score > second.score)
            {
                return -1;
            }

            if (first.score < second.score)
            {
                return 1;
            }

            if (first.difficultyOrLoopCount > second.difficultyOrLoopCount)
            {
                return -1;
            }

            if (first.difficultyOrLoopCount < second.difficultyOrLoopCount)
            {
                return 1;
            }

            return 0;
        }
    }

    private class SortScoreHardcore : IComparer<ScoreData>
    {
        /// <summary>
        /// Orders by score alone, highest first.
        /// </summary>
        int IComparer<ScoreData>.Compare(ScoreData first, ScoreData second)
        {
            if (first.score > second.score)
            {
                return -1;
            }

            if (first.score < second.score)
            {
                return 1;
            }

            return 0;
        }
    }
}
