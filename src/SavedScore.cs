/*
 * Best scores for each player count, 1 to 4: story-mode records keyed by level index and one
 * infinite-mode record each. SaveAndLoadScore writes them, and they are saved in the cloud
 * directory.
 */
using System.Collections.Generic;

[System.Serializable]
public class SavedScore : IVersionable
{
    string versionNumber = "1.0";

    public Dictionary<int, ScoreData> storyModeScores1P;
    public Dictionary<int, ScoreData> storyModeScores2P;
    public Dictionary<int, ScoreData> storyModeScores3P;
    public Dictionary<int, ScoreData> storyModeScores4P;

    public ScoreData infiniteModeScore1P;
    public ScoreData infiniteModeScore2P;
    public ScoreData infiniteModeScore3P;
    public ScoreData infiniteModeScore4P;

    public ScoreData demoModeScore1P;
    public ScoreData demoModeScore2P;
    public ScoreData demoModeScore3P;
    public ScoreData demoModeScore4P;

    public string playerID;

    /// <summary>
    /// Only the story dictionaries are created; the single-record fields start null, which
    /// GetLocalSavedScore returns as no score.
    /// </summary>
    public SavedScore()
    {
        storyModeScores1P = new Dictionary<int, ScoreData>();
        storyModeScores2P = new Dictionary<int, ScoreData>();
        storyModeScores3P = new Dictionary<int, ScoreData>();
        storyModeScores4P = new Dictionary<int, ScoreData>();
    }

    public string GetVersionNumber()
    {
        return versionNumber;
    }
}
