/*
 * Keeps a local copy of Steam user stats in two dictionaries keyed by stat name, one for ints and
 * one for floats. The static constructor seeds each known name with zero, and Initialize
 * overwrites those values with ones read from Steam. Each update method changes the local value,
 * sends it with SetStat and sets isDirty. StatsNames holds the key strings used by callers and by
 * both dictionaries.
 */
using UnityEngine;
using Steamworks;
using System.Collections.Generic;

public static class SteamStats
{
    /// <summary>
    /// Set by each update method and never cleared in this class.
    /// </summary>
    public static bool isDirty = false;

    //dictionary stats name : stats value
    public static Dictionary<string, int> intStats;
    public static Dictionary<string, float> floatStats;

    public class StatsNames
    {
        public string enemiesKills = "EnemiesKills";
        public string destructiblesKills = "DestructiblesKills";
        public string bossKills = "BossKills";
        public string death = "Death";
        public string maxDeathInOneSession = "MaxDeathInOneSession";
        public string maxCombo = "MaxCombo";
        public string absorbedBullets = "AbsorbedBullets";
        public string absorbedBulletsInARow = "AbsorbedBulletsInARow";
        public string enemiesKillsDuringOverClock = "EnemiesKillsDuringOverClock";

        public string traveledDistance = "TraveledDistance";

        public string totalScoreCollected = "TotalScoreCollected";
    }
    public static StatsNames statsNames = new StatsNames();

    static SteamStats()
    {
        // TraveledDistance lives only in the float dictionary, so it must go through
        // AddToFloatStat; the int methods would throw or add a stray entry for it.
        intStats = new Dictionary<string, int>() {
            {statsNames.enemiesKills, 0 },
            { statsNames.destructiblesKills, 0 },
            { statsNames.bossKills, 0 },
        { statsNames.death, 0 },
        { statsNames.maxDeathInOneSession, 0 },
        {statsNames.maxCombo, 0 },
        { statsNames.absorbedBullets, 0 },
        { statsNames.absorbedBulletsInARow, 0 },
        { statsNames.enemiesKillsDuringOverClock, 0 },
        { statsNames.totalScoreCollected, 0 }
        };

        floatStats = new Dictionary<string, float>() {
            {statsNames.traveledDistance, 0 }
        };
    }

    public static void Initialize()
    {
        // The keys are copied to a list first because writing to the dictionary while enumerating
        // its Keys can invalidate the enumerator.
        List<string> intStatNames = new List<string>(intStats.Keys);
        for (int i = 0; i < intStatNames.Count; i++)
        {
            int value;
            SteamUserStats.GetStat(intStatNames[i], out value);
            intStats[intStatNames[i]] = value;
        }

        List<string> floatStatNames = new List<string>(floatStats.Keys);
        for (int i = 0; i < floatStatNames.Count; i++)
        {
            float value;
            SteamUserStats.GetStat(floatStatNames[i], out value);
            floatStats[floatStatNames[i]] = value;
        }
    }

    public static void UpdateIntStat(string key, int value)
    {
        intStats[key] = value;
        SteamUserStats.SetStat(key, intStats[key]);

        isDirty = true;
    }

    public static void UpdateIntStatIfBigger(string key, int value)
    {
        // Only raises the stored value, which suits maxima such as MaxCombo: a stored 20 and a new
        // 15 leave 20 and skip the Steam call; an unknown key throws KeyNotFoundException.
        if (value > intStats[key])
        {
            intStats[key] = value;
            SteamUserStats.SetStat(key, intStats[key]);

            isDirty = true;
        }
    }

    public static void AddToIntStat(string key, int value)
    {
        // The key must already exist or KeyNotFoundException is thrown; a stored 5 plus 3 becomes
        // 8, and 8 is sent.
        intStats[key] += value;
        SteamUserStats.SetStat(key, intStats[key]);

        isDirty = true;
    }


    public static void RemoveToIntStat(string key, int value)
    {
        intStats[key] -= value;
        SteamUserStats.SetStat(key, intStats[key]);

        isDirty = true;
    }

    public static void AddToFloatStat(string key, float value)
    {
        floatStats[key] += value;
        SteamUserStats.SetStat(key, floatStats[key]);

        isDirty = true;
    }
}
