/*
 * Records the result of a finished run. SaveNewBestScore starts a coroutine that clears the last
 * leader, sends the score and waits for the send. It then compares any leader received through
 * OnGetLeader with the local saved score to set the previous best. It stores the higher of that
 * best and the new score in SaveManager.savedScore, and saves to disk. GetPreviousBestScore reads
 * the best found by that run. GetLocalSavedScore reads stored scores for the current or a given
 * mode, level and player count.
 */
using Ankama.Leaderboard.Model;
using System.Collections;

using UnityEngine;

public class SaveAndLoadScore : MonoBehaviour
{
    private bool leaderReceived = false;
    private Leader previousLeader = null;

    private ScoreData previousBestScoreData = null;

    public static SaveAndLoadScore instance;

    public void SaveNewBestScore(ScoreManager.FinalScoreDatas finalScoreDatas)
    {
        StartCoroutine(SaveNewBestScoreCoroutine(finalScoreDatas));
    }



    /// <summary>
    /// Only the first instance becomes instance; later ones leave it alone.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
    }


    /// <summary>
    /// Subscribes while enabled, so a leader raised by LeaderboardManager.OnGetLeader is kept in
    /// previousLeader; OnDisable removes the subscription.
    /// </summary>
    private void OnEnable ()
    {
        LeaderboardManager.OnGetLeader += OnGetLeader;
    }

    private void OnDisable()
    {
        LeaderboardManager.OnGetLeader -= OnGetLeader;
    }


    /// <summary>
    /// Returns 0 when no previous best has been found, either before the first save or when neither
    /// a leader nor a local score existed.
    /// </summary>
    public long GetPreviousBestScore()
    {
        if (previousBestScoreData != null)
        {
            return previousBestScoreData.score;
        }
        else
        {
            return 0;
        }
    }


    #region Leaderboard
    private void OnGetLeader(Leader leader)
    {
        leaderReceived = true;
        previousLeader = leader;
    }
    #endregion


    public IEnumerator SaveNewBestScoreCoroutine(ScoreManager.FinalScoreDatas finalScoreDatas)
    {
        // Cleared first, so a leader from an earlier run can't be compared with this score.
        previousLeader = null;

        // Waits for the send itself, which may end without a look-up (no player or board name, a negative score).
        yield return SendScoreToLeaderboard(finalScoreDatas.totalScore);

        // Order matters: the previous best must be found before SetSavedLocalScore reads it, and
        // the save comes last so it writes the updated score.
        GetCurrentBestScore();
        SetSavedLocalScore(finalScoreDatas);

        SaveManager.instance.Save();
    }

    /// <summary>
    /// With more than two players nothing is sent and null is returned, which the caller's yield
    /// treats as a one-frame wait. Otherwise the send runs on LeaderboardManager's own instance,
    /// and the returned Coroutine lets the caller wait for it to end.
    /// </summary>
    private Coroutine SendScoreToLeaderboard(long score)
    {
        if (MainManager.instance.playersCount > 2)
        {
            return null;
        }

        LeaderboardEntry entry = new LeaderboardEntry();

        entry.playerName = PlayerAccount.GetPlayerNameWithPrefix();

        entry.score = score;

        if (MainManager.instance.infiniteModeEnabled)
        {
            entry.leaderboardGameMode = LeaderboardGameMode.Infinite;
        }
        else
        {
            entry.leaderboardGameMode = LeaderboardGameMode.Story;
        }

        entry.playersCount = MainManager.instance.playersCount;

        entry.difficulty = MainManager.instance.difficulty;

        entry.levelReached = DifficultyUtilities.GetInfiniteLevelReached();
        entry.leaderboardIndex = MainManager.GetCurrentLevelIndex();

        return LeaderboardManager.instance.StartCoroutine(LeaderboardManager.instance.SendScoreCoroutine(entry));
    }


    private void SetSavedLocalScore(ScoreManager.FinalScoreDatas finalScoreDatas)
    {
        // The difficulty goes into difficultyOrLoopCount; in infinite mode it is replaced below by
        // the level reached.
        ScoreData scoreToSet = new ScoreData(finalScoreDatas.totalScore,
                                             finalScoreDatas.totalKills,
                                             finalScoreDatas.totalDeaths,
                                              (int)MainManager.instance.difficulty,
                                              MainManager.instance.playersCount);
        if (MainManager.instance.infiniteModeEnabled)
        {
            scoreToSet.difficultyOrLoopCount = DifficultyUtilities.GetInfiniteLevelReached();
        }

        // Keeps the previous best only when it is strictly higher. With a previous 1200 and a new
        // 900, the 1200 record is stored again; a tie stores the new run.
        if (previousBestScoreData != null && previousBestScoreData.score > finalScoreDatas.totalScore)
        {
            scoreToSet = previousBestScoreData;
        }

        // A player count outside 1 to 4 stores nothing. Story scores are keyed by level index, and
        // the indexer adds or replaces the entry.
        if (MainManager.instance.infiniteModeEnabled == false)
        {
            switch (MainManager.instance.playersCount)
            {
                case 1:
                    SaveManager.instance.savedScore.storyModeScores1P[MainManager.GetCurrentLevelIndex()] = scoreToSet;
                    break;

                case 2:
                    SaveManager.instance.savedScore.storyModeScores2P[MainManager.GetCurrentLevelIndex()] = scoreToSet;
                    break;

                case 3:
                    SaveManager.instance.savedScore.storyModeScores3P[MainManager.GetCurrentLevelIndex()] = scoreToSet;
                    break;

                case 4:
                    SaveManager.instance.savedScore.storyModeScores4P[MainManager.GetCurrentLevelIndex()] = scoreToSet;
                    break;
            }
        }
        else
        {
            switch (MainManager.instance.playersCount)
            {
                case 1:
                    SaveManager.instance.savedScore.infiniteModeScore1P = scoreToSet;
                    break;

                case 2:
                    SaveManager.instance.savedScore.infiniteModeScore2P = scoreToSet;
                    break;

                case 3:
                    SaveManager.instance.savedScore.infiniteModeScore3P = scoreToSet;
                    break;

                case 4:
                    SaveManager.instance.savedScore.infiniteModeScore4P = scoreToSet;
                    break;
            }
        }
    }


    /// <summary>
    /// The leader replaces the local score only when strictly higher. With a leader at 5000 and a
    /// local 4000, the previous best becomes 5000 with kills and deaths of -1. With no leader the
    /// local score is used, which may be null.
    /// </summary>
    private void GetCurrentBestScore()
    {
        ScoreData localScore = GetLocalSavedScore();

        if (previousLeader != null)
        {
            long leaderScore;
            int difficultyOrLoopCount = 0;
            if (MainManager.instance.infiniteModeEnabled)
            {
                var infiniteEntry = LeaderboardUtilities.ConvertLeaderToLeaderboardPageEntry(previousLeader, LeaderboardGameMode.Infinite);
                leaderScore = infiniteEntry.score;
                difficultyOrLoopCount = infiniteEntry.levelReached;
            }
            else
            {
                var storyEntry = LeaderboardUtilities.ConvertLeaderToLeaderboardPageEntry(previousLeader, LeaderboardGameMode.Story);
                leaderScore = storyEntry.score;
                difficultyOrLoopCount = storyEntry.difficulty;
            }

            long localScoreValue = 0;
            if (localScore != null)
            {
                localScoreValue = localScore.score;
            }
            if (leaderScore > localScoreValue)
            {
                previousBestScoreData = new ScoreData(leaderScore, -1, -1, difficultyOrLoopCount, MainManager.instance.playersCount);
            }
            else
            {
                previousBestScoreData = localScore;
            }
        }
        else
        {
            previousBestScoreData = localScore;
        }
    }


    /// <summary>
    /// Uses the current level, mode and player count from MainManager.
    /// </summary>
    public ScoreData GetLocalSavedScore()
    {
        return GetLocalSavedScore(MainManager.GetCurrentLevelIndex(), MainManager.instance.infiniteModeEnabled, MainManager.instance.playersCount);
    }
    /// <summary>
    /// Uses the given level with the current mode and player count.
    /// </summary>
    public ScoreData GetLocalSavedScore(int levelIndex)
    {
        return GetLocalSavedScore(levelIndex, MainManager.instance.infiniteModeEnabled, MainManager.instance.playersCount);
    }
    /// <summary>
    /// Story mode looks up levelIndex and returns null when it is absent. Infinite mode ignores
    /// levelIndex and returns the stored record, or null if none was set. Any player count outside
    /// 1 to 4 gives null.
    /// </summary>
    public ScoreData GetLocalSavedScore(int levelIndex, bool _infiniteModeEnable, int _playersCount)
    {
        if (_infiniteModeEnable == false)
        {
            switch (_playersCount)
            {
                case 1:
                    if (SaveManager.instance.savedScore.storyModeScores1P.ContainsKey(levelIndex))
                    {
                        return SaveManager.instance.savedScore.storyModeScores1P[levelIndex];
                    }
                    else
                    {
                        return null;
                    }

                case 2:
                    if (SaveManager.instance.savedScore.storyModeScores2P.ContainsKey(levelIndex))
                    {
                        return SaveManager.instance.savedScore.storyModeScores2P[levelIndex];
                    }
                    else
                    {
                        return null;
                    }

                case 3:
                    if (SaveManager.instance.savedScore.storyModeScores3P.ContainsKey(levelIndex))
                    {
                        return SaveManager.instance.savedScore.storyModeScores3P[levelIndex];
                    }
                    else
                    {
                        return null;
                    }

                case 4:
                    if (SaveManager.instance.savedScore.storyModeScores4P.ContainsKey(levelIndex))
                    {
                        return SaveManager.instance.savedScore.storyModeScores4P[levelIndex];
                    }
                    else
                    {
                        return null;
                    }
            }
        }
        else
        {
            switch (_playersCount)
            {
                case 1:
                    return SaveManager.instance.savedScore.infiniteModeScore1P;

                case 2:
                    return SaveManager.instance.savedScore.infiniteModeScore2P;

                case 3:
                    return SaveManager.instance.savedScore.infiniteModeScore3P;

                case 4:
                    return SaveManager.instance.savedScore.infiniteModeScore4P;
            }
        }

        return null;
    }
}
