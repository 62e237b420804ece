/*
 * Maps the game language reported by Steam to an index: english gives 0, french 1, german 2, and
 * both spanish and latam give 3.
 */
using UnityEngine;
using Steamworks;

public class SteamLanguage : MonoBehaviour
{
    private static string[] steamLanguages = { "english", "french", "german", "spanish", "latam" };

    public static int GetSteamLanguage()
    {
        string _steamLanguage = SteamApps.GetCurrentGameLanguage();

        if(_steamLanguage == steamLanguages[0])
        {
            return 0;
        }
        else if (_steamLanguage == steamLanguages[1])
        {
            return 1;
        }
        else if (_steamLanguage == steamLanguages[2])
        {
            return 2;
        }
        else if (_steamLanguage == steamLanguages[3])
        {
            return 3;
        }
        else if (_steamLanguage == steamLanguages[4])
        {
            return 3;
        }
        // Any other language falls back to index 0, the same as english.
        return 0;
    }
}
