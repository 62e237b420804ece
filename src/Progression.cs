/*
 * Holds unlocked levels and ships, saved in the cloud directory.
 */
using System.Runtime.Serialization;

[System.Serializable]
public class Progression : IVersionable
{
    string versionNumber = "1.0";

    public int[] levels = { 4, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1 };
    public bool[] ships = { true, false, false, false, false, false, false, false, false, false, false };
    public bool infiniteModeUnlocked = false;

    public string GetVersionNumber()
    {
        return versionNumber;
    }

    [OnDeserialized]
    internal void OnDeserializedMethod(StreamingContext context)
    {
        if (levels[6] >= 0)
        {
            ships[7] = true;
        }
    }
}
