/*
 * Turns game events into achievement unlocks, forwarding each one to
 * SteamStatsAndAchievements.instance by enum member. A static instance is set by the first object
 * to wake. The end-of-level, end-of-game and ship methods each map the player count, mode,
 * difficulty, level index or weapon index to achievements; values with no entry unlock nothing.
 */
using UnityEngine;

public class SteamAchievementUnlocker : MonoBehaviour
{
    public static SteamAchievementUnlocker instance;

    private void Awake()
    {
        // The first instance wins: a later one neither replaces it nor is destroyed.
        if (instance == null)
            instance = this;
    }

    public void UnlockEndLevelAchievements()
    {
        // Multiplayer is granted whenever this runs with more than one player, in either mode.
        if(MainManager.instance.playersCount > 1)
        {
            SteamStatsAndAchievements.instance.UnlockAchievement(SteamAchievement.AchievementsNames.Multiplayer);
        }

        int levelIndex = MainManager.GetCurrentLevelIndex();

        // Infinite mode only counts at BlackHole difficulty or above, and only for level indexes
        // 1, 3 and 6; for example, index 3 at Expert unlocks nothing.
        if (MainManager.instance.infiniteModeEnabled)
        {
            if (MainManager.instance.difficulty >= Difficulty.BlackHole)
            {
                if (levelIndex == 1)
                {
                    SteamStatsAndAchievements.instance.UnlockAchievement(SteamAchievement.AchievementsNames.Infinite1);
                }
                else if (levelIndex == 3)
                {
                    SteamStatsAndAchievements.instance.UnlockAchievement(SteamAchievement.AchievementsNames.Infinite3);
                }
                else if (levelIndex == 6)//Void
                {
                    Debug.Log("INFINITE VOID");
                    SteamStatsAndAchievements.instance.UnlockAchievement(SteamAchievement.AchievementsNames.InfiniteVoid);
                }
            }
        }
        else
        {
            // Outside infinite mode, each level index from 0 to 6 maps to one level achievement
            // with no difficulty check; other indexes are ignored.
            if (levelIndex == 0)
            {
                SteamStatsAndAchievements.instance.UnlockAchievement(SteamAchievement.AchievementsNames.ElectricSheep);
            }
            else if (levelIndex == 1)
            {
                SteamStatsAndAchievements.instance.UnlockAchievement(SteamAchievement.AchievementsNames.Underworld);
            }
            else if (levelIndex == 2)
            {
                SteamStatsAndAchievements.instance.UnlockAchievement(SteamAchievement.AchievementsNames.RecyclingBin);
            }
            else if (levelIndex == 3)
            {
                SteamStatsAndAchievements.instance.UnlockAchievement(SteamAchievement.AchievementsNames.Smokerz);
            }
            else if (levelIndex == 4)
            {
                SteamStatsAndAchievements.instance.UnlockAchievement(SteamAchievement.AchievementsNames.Neon);
            }
            else if (levelIndex == 5)
            {
                SteamStatsAndAchievements.instance.UnlockAchievement(SteamAchievement.AchievementsNames.Glitchin);
            }
            else if (levelIndex == 6)
            {
                SteamStatsAndAchievements.instance.UnlockAchievement(SteamAchievement.AchievementsNames.Infected);
            }
        }

    }

    public void UnlockEndGameAchievements()
    {
        // This check comes before the infinite-mode exit, so FinishMultiplayer can unlock in
        // either mode.
        if(MainManager.instance.playersCount > 1)
        {
            SteamStatsAndAchievements.instance.UnlockAchievement(SteamAchievement.AchievementsNames.FinishMultiplayer);
        }

        if (MainManager.instance.infiniteModeEnabled) { return; }

        Difficulty difficulty = MainManager.instance.difficulty;
        // The checks stack rather than exclude each other: a difficulty at or above each threshold
        // unlocks that achievement, so a higher difficulty also unlocks every lower one it passes.
        if (difficulty >= Difficulty.Hard)
        {
            SteamStatsAndAchievements.instance.UnlockAchievement(SteamAchievement.AchievementsNames.StoryHard);
        }
        if (difficulty >= Difficulty.Expert)
        {
            SteamStatsAndAchievements.instance.UnlockAchievement(SteamAchievement.AchievementsNames.StoryExpert);
        }

        if (difficulty >= Difficulty.BlackHole)
        {
            SteamStatsAndAchievements.instance.UnlockAchievement(SteamAchievement.AchievementsNames.StoryBlackHole);
        }
    }

    public void UnlockShipAchievement(int weaponIndex)
    {
        // Indexes outside 1 to 7, including 0, unlock nothing; 1 to 7 map to the unlock
        // achievements in order.
        if(weaponIndex == 1)
        {
            SteamStatsAndAchievements.instance.UnlockAchievement(SteamAchievement.AchievementsNames.UnlockSWing);
        }
        else if(weaponIndex == 2)
        {
            SteamStatsAndAchievements.instance.UnlockAchievement(SteamAchievement.AchievementsNames.UnlockRayTracer);
        }
        else if(weaponIndex == 3)
        {
            SteamStatsAndAchievements.instance.UnlockAchievement(SteamAchievement.AchievementsNames.UnlockDestructor2000);
        }
        else if(weaponIndex == 4)
        {
            SteamStatsAndAchievements.instance.UnlockAchievement(SteamAchievement.AchievementsNames.UnlockBouncer);
        }
        else if(weaponIndex == 5)
        {
            SteamStatsAndAchievements.instance.UnlockAchievement(SteamAchievement.AchievementsNames.UnlockFlak256);
        }
        else if(weaponIndex == 6)
        {
            SteamStatsAndAchievements.instance.UnlockAchievement(SteamAchievement.AchievementsNames.UnlockVoidTuner);
        }
        else if(weaponIndex == 7)
        {
            SteamStatsAndAchievements.instance.UnlockAchievement(SteamAchievement.AchievementsNames.UnlockNanoSpreader);
        }
    }
}
