/*
 * Two end-to-end runs boot the game through Launch and drive it with GameHost. The first starts an
 * Expert level and holds W until a kill is counted. It then makes the end-of-level and end-of-game
 * achievement calls, ends the level, and boots again from the same Launch, so the second boot
 * reads the achievements and stats the platform stored. The second test opens the overlay during a
 * level and checks that the game pauses and stays paused.
 */
using Example;
using Rewired;
using Steamworks;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class AchievementTests
    {
        /// <summary>
        /// An achievement counts only when the query succeeds and reports it set, so a failed query
        /// reads as not achieved.
        /// </summary>
        static bool Achieved(string name) => SteamUserStats.GetAchievement(name, out bool achieved) && achieved;

        /// <summary>
        /// Fails the test when the stat cannot be read, instead of returning a default value.
        /// </summary>
        static int Stat(string name) { Assert.True(SteamUserStats.GetStat(name, out int value)); return value; }

        [Fact]
        public void FinishingTheLastLevelOnExpertUnlocksItsAchievementsAndStoresTheKillStats()
        {
            // A user of its own: the platform keeps stats and achievements per user.
            using var launch = new Launch("76561190000000013");
            GameHost host = launch.Boot();
            Assert.True(host.BootToMainMenu());
            Assert.True(host.StartLevel(1, Difficulty.Expert, 6));
            // Holding W keeps the player going until the first kill is counted; the assert fails
            // if none comes within the 30f limit given to RunUntil.
            ReInput.SetElementValue(ControllerType.Keyboard, 0, "W", 1f);
            Assert.True(host.RunUntil(() => StatsManager.instance.savedStats.enemiesKills > 0, 30f));
            ReInput.SetElementValue(ControllerType.Keyboard, 0, "W", 0f);
            // The final boss's destruction (Boss06.DestroyBoss), then the level's end.
            SteamAchievementUnlocker.instance.UnlockEndLevelAchievements();
            StatsManager.instance.AddToBossKills();
            SteamAchievementUnlocker.instance.UnlockEndGameAchievements();
            GameHost.Game.EndLevel(true);
            host.RunSeconds(1f);
            // Read after the level has ended and run on, so the later checks compare against the
            // final count.
            int kills = StatsManager.instance.savedStats.enemiesKills;

            // The next launch reads what the platform stored.
            host = launch.Boot();
            Assert.True(host.BootToMainMenu());
            Assert.True(Achieved("Infected") && Achieved("StoryHard") && Achieved("StoryExpert"));
            // Only the achievements tied to this run may be set; these three must stay locked.
            Assert.False(Achieved("StoryBlackHole") || Achieved("ElectricSheep") || Achieved("Multiplayer"));
            // The stored kill stat must equal the count from the first run, both through the
            // platform query and in SteamStats.intStats. BossKills is 1 because AddToBossKills ran
            // once.
            Assert.Equal(kills, Stat("EnemiesKills"));
            Assert.Equal(1, Stat("BossKills"));
            Assert.Equal(kills, SteamStats.intStats["EnemiesKills"]);
        }

        [Fact]
        public void TheOverlayPausesARunningLevel()
        {
            using var launch = new Launch();
            GameHost host = launch.Boot();
            Assert.True(host.BootToMainMenu());
            Assert.True(host.StartLevel(1, Difficulty.Normal, 0));
            SteamFriends.HostSetOverlayActive(true);
            host.RunSeconds(0.5f);
            Assert.True(GameHost.Game.gamePaused);
            Assert.True(host.IsOpen("PauseMenu"));
            // Closing the overlay leaves the game paused (the player resumes), and opening it again keeps it paused.
            SteamFriends.HostSetOverlayActive(false);
            host.RunSeconds(0.5f);
            SteamFriends.HostSetOverlayActive(true);
            host.RunSeconds(0.5f);
            Assert.True(GameHost.Game.gamePaused);
            // No exception may have been recorded during any of these runs.
            Assert.Empty(Engine.Exceptions);
        }
    }
}
