/*
 * Builds the player's leaderboard name from Steam. The persona name and the numeric Steam ID are
 * joined with "#" and then prefixed, and the prefixed result is cached in a static for later
 * calls.
 */
using Steamworks;
using UnityEngine;

public class PlayerAccount
{
    private static string playerNamePrefix = "STEAM";
    private static string playerNameWithPrefix;

    public static string GetPlayerNameWithPrefix()
    {
        // The ID is looked up on every call, so while Steam is not initialized this returns null
        // even if a name was cached earlier.
        string playerName = GetPlayerID();

        if (string.IsNullOrEmpty(playerName))
        {
            return null;
        }

        if (string.IsNullOrEmpty(playerNameWithPrefix))
        {
            playerNameWithPrefix = AddPlayerNamePrefix(playerName);
        }

        return playerNameWithPrefix;
    }

    private static string AddPlayerNamePrefix(string playerName)
    {
        return StringUtilities.AddPrefix(playerName, playerNamePrefix);
    }

    // don't delete, this is neede to concatenate the steam name and number
    public static string CombineNameAndID(string name, string id)
    {
        // For example, "Pilot" and "42" give "Pilot#42".
        return name + "#" + id;
    }

    public static string GetPlayerID()
    {
        if (SteamManager.Initialized)
        {
            string personaName = SteamFriends.GetPersonaName();
            ulong s = SteamUser.GetSteamID().m_SteamID;

            string playerID = CombineNameAndID(personaName, s.ToString());
            return playerID;
        }
        else
        {
            Debug.LogWarning("SteamManager.Initialized == false, cannot get player ID");
            return null;
        }
    }
}
