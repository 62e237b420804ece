/*
 * Plays the end of a level from its final checkpoint against the test boss, then checks what the
 * level's end does: unlocked levels and ships, the saved best score, the end screen text and the
 * buttons that follow it. Start sets the boss, the starting checkpoint and, if asked, infinite
 * mode before StartLevel, so they hold for the run. FinishLevel brings up the end screen and
 * Choose presses its buttons. WaitForNextLevel or RunCredits then waits for the scene that
 * follows, and most tests end by checking that Engine.Exceptions is empty.
 */
using System.Linq;
using System.Text;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The level's end through the example's set-up: unlocks and the best score saved, the end screen, Next, the
    /// credits and their new loop, infinite mode's loop and its end.</summary>
    public class LevelEndTests
    {
        static GameHost Start(Launch launch, int players, Difficulty difficulty, int level, bool infinite = false)
        {
            // Every level ends in the test boss; the run starts at its checkpoint (the level's last), as the level selection's slider does.
            GameHost host = launch.Boot(new Options { Verbose = false, Boss = "tester" });
            Assert.True(host.BootToMainMenu());
            MainManager.instance.startingCheckPoint = 9;
            if (infinite) MainManager.instance.EnableInfiniteMode();
            Assert.True(host.StartLevel(players, difficulty, level));
            return host;
        }

        /// <summary>
        /// Formats a score the way the end screen text is expected to show it, so assertions
        /// compare strings.
        /// </summary>
        static string Pts(long score) => StringUtilities.FormatScore(score, new StringBuilder(), StringUtilities.PtsSize.small);

        [Fact]
        public void FinishingLevel0OnHardUnlocksLevel1SavesTheBestScoreShowsItAndNextLoadsLevel1()
        {
            using var launch = new Launch();
            GameHost host = Start(launch, 1, Difficulty.Hard, 0);
            Assert.True(host.FinishLevel());
            // Player 1's score once the level has ended.
            long score = GameHost.Game.scoreManager.scores[0];
            Assert.True(score > 0);
            // The next level's unlock stores, as an int, the difficulty it was reached on.
            Assert.Equal((int)Difficulty.Hard, SaveManager.instance.progression.levels[1]);
            Assert.Equal(score, SaveManager.instance.savedScore.storyModeScores1P[0].score);
            // The end screen begins with the formatted score, followed by the kills.
            Assert.StartsWith($"score {Pts(score)}, kills ", host.EndScreen());
            Assert.True(host.IsOpen("EndMenu"));

            host.Choose("Next");
            Assert.True(host.WaitForNextLevel());
            Assert.Equal("Level1", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Empty(Engine.Exceptions);

            // Reboots on the same Launch; the unlock and the best score must still be there
            // afterwards.
            host = launch.Boot();
            Assert.True(host.BootToMainMenu());
            Assert.Equal((int)Difficulty.Hard, SaveManager.instance.progression.levels[1]);
            Assert.Equal(score, SaveManager.instance.savedScore.storyModeScores1P[0].score);
        }

        [Fact]
        public void TheLastLevelOnBlackHoleUnlocksTheLastShipAndInfiniteModeThenTheCreditsNewLoopStartsInfiniteMode()
        {
            using var launch = new Launch();
            GameHost host = Start(launch, 1, Difficulty.BlackHole, 6);
            Assert.True(host.FinishLevel());
            // Finishing level 6 unlocks ship index 7.
            Assert.True(SaveManager.instance.progression.ships[7]);
            Assert.True(SaveManager.instance.progression.infiniteModeUnlocked);

            host.Choose("Next");
            // Next on the last level runs the credits instead of loading a level.
            Assert.True(host.RunCredits());
            // After BlackHole, infinite mode is already on before NewLoop is chosen.
            Assert.True(MainManager.instance.infiniteModeEnabled);
            host.Choose("NewLoop");
            Assert.True(host.WaitForNextLevel());
            Assert.Equal("Level1", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheCreditsNewLoopStartsTheNextDifficultyWithoutInfiniteModeBelowBlackHole()
        {
            using var launch = new Launch();
            GameHost host = Start(launch, 1, Difficulty.Expert, 6);
            Assert.True(host.FinishLevel());
            Assert.True(SaveManager.instance.progression.ships[7]);
            // Below BlackHole the last ship still unlocks, but infinite mode stays locked.
            Assert.False(SaveManager.instance.progression.infiniteModeUnlocked);
            host.Choose("Next");
            Assert.True(host.RunCredits());
            host.Choose("NewLoop");
            Assert.True(host.WaitForNextLevel());
            // NewLoop restarts at Level0 one difficulty up, from Expert to BlackHole, and still
            // not in infinite mode.
            Assert.Equal(("Level0", Difficulty.BlackHole, false), (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name, MainManager.instance.difficulty, MainManager.instance.infiniteModeEnabled));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void InInfiniteModeTheLastLevelLoopsAtTheNextDifficultyAndTheLastDeathEndsTheRun()
        {
            // A user of its own: the platform keeps achievements per user.
            using var launch = new Launch("76561190000000111");
            GameHost host = Start(launch, 1, Difficulty.Hard, 6, infinite: true);
            // A better score already on the infinite board (from another computer), sent at this level: 6 + 2 * 6.
            LeaderboardManager.instance.SendScore(9000000);
            host.RunSeconds(0.5f);
            Assert.True(host.FinishLevel());
            long score = GameHost.Game.scoreManager.scores[0];
            // In infinite mode, level 6 leads straight to Level1; the 120 s limit leaves room for
            // the level end and the load.
            Assert.True(host.RunUntil(() => MainManager.GetCurrentSceneName() == "Level1", 120f) && host.WaitForNextLevel());
            // The loop raised Hard to Expert, and infiniteLoopCount is still 0.
            Assert.Equal((Difficulty.Expert, 0), (MainManager.instance.difficulty, MainManager.instance.infiniteLoopCount));
            // The score carries over into the new loop unchanged.
            Assert.Equal(score, GameHost.Game.scoreManager.scores[0]);

            host.Ship().Hit(1, HitType.InstaKill, Owner.none);
            Assert.True(host.RunUntil(() => host.IsOpen("EndMenuNoContinue"), 30f));
            // The achievement is read for this Launch's own user id.
            Assert.True(Steamworks.SteamUserStats.GetAchievement("PlayInfinite", out bool achieved) && achieved);
            ScoreData best = SaveManager.instance.savedScore.infiniteModeScore1P;
            // The saved best is the board's 9000000 at 18 levels reached, not this run's lower
            // score.
            Assert.Equal((9000000L, 18), (best.score, best.difficultyOrLoopCount));
            // The run itself ended on level 1 of its new loop.
            Assert.Contains($"level reached 1 (", host.EndScreen());
            Assert.Contains(Pts(9000000), host.EndScreen());
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ANegativeScoreNeverSentToTheBoardStillGetsTheLevelsBestOnTheEndScreenAndIsSaved()
        {
            using var launch = new Launch();
            GameHost host = Start(launch, 1, Difficulty.Normal, 1);
            Assert.True(host.FinishLevel());
            long best = GameHost.Game.scoreManager.scores[0];
            host.Choose("Restart");
            Assert.True(host.RunUntil(() => GameHost.Game == null, 10f) && host.WaitForNextLevel());
            // Removing 10,000,000 pushes this run's score below zero.
            GameHost.Game.scoreManager.RemoveToScore(10000000, 0);
            Assert.True(host.FinishLevel());
            // The end screen quotes the earlier best in its current-best line.
            Assert.Contains($"\"- Current best: {Pts(best)} -\"", host.EndScreen());
            // The saved best for level 1 is still the first run's score.
            Assert.Equal(best, SaveManager.instance.savedScore.storyModeScores1P[1].score);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void LeavingFromTheEndScreenThenANewRunWhileTheLoadingScreenStillFadesOut()
        {
            using var launch = new Launch();
            GameHost host = Start(launch, 1, Difficulty.Normal, 0);
            Assert.True(host.FinishLevel());
            host.Choose("Leave");
            // The new run starts right after the home menu opens, while the loading screen may
            // still be fading out.
            Assert.True(host.RunUntil(() => host.IsOpen("HomeMenu"), 30f));
            Assert.True(host.StartLevel(1, Difficulty.Normal, 0));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ThreePlayersFinishingALevelStillSaveTheirBestScoreAndUnlocks()
        {
            using var launch = new Launch();
            GameHost host = Start(launch, 3, Difficulty.Normal, 2);
            Assert.True(host.FinishLevel());
            // Finishing level 2 unlocks level 3 at Normal.
            Assert.Equal((int)Difficulty.Normal, SaveManager.instance.progression.levels[3]);
            // The three-player best is saved as the sum of all players' scores.
            Assert.Equal(GameHost.Game.scoreManager.scores.Sum(), SaveManager.instance.savedScore.storyModeScores3P[2].score);
            // Waits up to 5 s for the score file to appear on disk.
            Assert.True(host.RunUntil(() => System.IO.File.Exists(SavePaths.scoreSavePath), 5f));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
