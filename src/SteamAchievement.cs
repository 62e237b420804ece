/*
 * Wraps one Steam achievement, named by an enum member, and caches whether it is already achieved.
 * Initialize reads that state from SteamUserStats and should run before Unlock. Unlock only calls
 * SetAchievement while the cached state says the achievement is not yet achieved.
 */
using UnityEngine;
using Steamworks;

public class SteamAchievement
{
    public enum AchievementsNames
    {
        /// <summary>
        /// Steam is queried with each member's name through ToString, not with its number, so
        /// renaming a member changes which achievement it targets.
        /// </summary>
        ElectricSheep = 20,
        Underworld = 22,
        RecyclingBin = 23,
        Smokerz = 24,
        Neon = 25,
        Glitchin = 26,
        Infected = 27,

        StoryHard = 28,
        StoryExpert = 29,
        StoryBlackHole = 210,

        PlayInfinite = 211,

        Multiplayer = 212,

        FinishMultiplayer = 213,

        Kill100Enemies = 214,
        Kill1000Enemies = 215,
        Kill10000Enemies = 216,

        Die100Times = 217,
        Die100TimesInOneSession = 219,

        Destroy500Objects = 220,


        Combo20 = 221,
        Combo40 = 222,

        UnlockSWing = 223,
        UnlockRayTracer = 224,
        UnlockDestructor2000 = 225,
        UnlockBouncer = 226,
        UnlockFlak256 = 227,
        UnlockVoidTuner = 228,

        Voyager = 805,

        SwitchGlutton = 806,
        SwitchParry = 807,

        OverclockedKiller = 808,

        Secret2 = 809,
        Collector = 810,

        Infinite1 = 811,
        Infinite3 = 812,
        InfiniteVoid = 813,

        UnlockNanoSpreader = 814,

        Secret1 = 815,
    }

    public AchievementsNames apiName;
    protected bool achieved;

    public SteamAchievement(AchievementsNames _apiName)
    {
        apiName = _apiName;
    }

    public void Initialize()
    {
        achieved = false;

        if (!SteamUserStats.GetAchievement(apiName.ToString(), out achieved))
        {
            Debug.LogWarning("SteamUserStats.GetAchievement failed for Achievement " + apiName.ToString() + "\nIs it registered in the Steam Partner site?");
        }
    }

    public void Unlock()
    {
        // The cached flag stops repeat SetAchievement calls; it only matches Steam if Initialize
        // ran first.
        if (achieved) { return; }//already unlock

        achieved = true;
        SteamUserStats.SetAchievement(apiName.ToString());
    }
}
