/*
 * Bundles the three saved parts into one serializable object, the shape SaveManager hands to
 * LoadedDataChecker and that the older single-file save is read back as.
 */
using UnityEngine;

[System.Serializable]
public class GameDatas : IVersionable
{
    string versionNumber = "PC_1.0";

    public Preferences preferences;
    public Progression progression;
    public SavedScore savedScore;

    public GameDatas(Preferences Preferences, Progression Progression, SavedScore SavedScore)
    {
        this.preferences = Preferences;
        this.progression = Progression;
        this.savedScore = SavedScore;
    }

    public string GetVersionNumber()
    {
        return versionNumber;
    }
}
