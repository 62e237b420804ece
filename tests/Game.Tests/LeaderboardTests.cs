/*
 * Drives the game's leaderboard code and uses the LeaderboardApi held in Server both to seed other
 * players' entries and to read back what the game sent. Board values are packed as score times 100
 * plus a small code. That code is the difficulty on level boards and the number of levels reached
 * on the infinite board. Each test boots with LeaderboardStore cleared, then plays or fakes a run
 * through GameHost. It then checks the board, the player's rank as the end screen gets it, and the
 * local best kept by SaveAndLoadScore.
 */
using System.Linq;
using Ankama.Leaderboard;
using Ankama.Leaderboard.Api;
using Ankama.Leaderboard.Model;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LeaderboardTests
    {
        /// <summary>
        /// Shared by every test; Seed and Score block on its tasks, so each value is on the board
        /// before the next step.
        /// </summary>
        static readonly LeaderboardApi Server = new LeaderboardApi(null);

        /// <summary>Another player's entry on the server's board (a score packed with its difficulty or level).</summary>
        static void Seed(string board, string uid, double packed) => Server.UpdateLeaderInfoAsync(board, uid, new LeaderUpdate { Score = packed }).Wait();

        /// <summary>
        /// Reads up to 1000 entries from offset 0 and returns uid's packed value, or null when uid
        /// has no entry.
        /// </summary>
        static double? Score(string board, string uid) => Server.GetLeadersListAsync(board, 1000, 0).Result.Leaders.FirstOrDefault(l => l.Uid == uid)?.Score;

        static GameHost BootToMenu(Launch launch, int players = 1)
        {
            // Clears the stored boards, so a test sees only its own seeds and runs.
            LeaderboardStore.Clear();
            GameHost host = launch.Boot(new Options { Verbose = false, Players = players });
            host.PlugPads();
            Assert.True(host.BootToMainMenu());
            return host;
        }

        /// <summary>From the main menu, a run of the level that scores the given points (before the multiplier), the level's end
        /// (what the boss's end calls), then back to the main menu; the run's final score.</summary>
        static long Run(GameHost host, int players, int level, long score)
        {
            // Always Hard, so every packed value from a Run ends in (int)Difficulty.Hard.
            Assert.True(host.StartLevel(players, Difficulty.Hard, level));
            GameHost.Game.scoreManager.AddToScore(score, 0);
            GameHost.Game.EndLevel(true);
            host.RunSeconds(1f);
            // This final total includes the multiplier, so it differs from the points added above.
            long total = GameHost.Game.scoreManager.GetFinalScoreDatas().totalScore;
            InGameUIManager.instance.LeaveLevelAtLevelEnd();
            Assert.True(host.RunUntil(() => host.IsOpen("HomeMenu"), 30f));
            return total;
        }

        /// <summary>The player's rank as the end of level screen gets it (LeaderboardManager's lookup, then its position).</summary>
        static long Rank(GameHost host)
        {
            // Starts the lookup coroutine directly and gives it 0.1 s before reading the position;
            // a player with no entry reads -1, as the three-player test shows.
            LeaderboardManager.instance.StartCoroutine(LeaderboardManager.instance.GetLeaderInfoCoroutine());
            host.RunSeconds(0.1f);
            return LeaderboardManager.instance.GetCurrentLeaderPosition();
        }

        [Fact]
        public void TwoRunsOnLevelZeroKeepTheBetterScoreAndTheRankIsThePlayers()
        {
            using var launch = new Launch();
            GameHost host = BootToMenu(launch);
            // Packed values are ada at 900000 with code 3 and bob at 100 with code 1; the player's
            // run lands between them, which gives rank 2.
            Seed("1PLevel00", "STEAM_ada#1", 900000 * 100 + 3);
            Seed("1PLevel00", "STEAM_bob#2", 100 * 100 + 1);
            string me = PlayerAccount.GetPlayerNameWithPrefix();
            Assert.Equal("STEAM_Player#76561197960265729", me);

            long best = Run(host, 1, 0, 300);
            Assert.Equal(best * 100 + (int)Difficulty.Hard, Score("1PLevel00", me));
            // A worse second run leaves the board's value unchanged, because only the better score
            // is kept.
            Assert.True(Run(host, 1, 0, 100) < best);
            Assert.Equal(best * 100 + (int)Difficulty.Hard, Score("1PLevel00", me));
            Assert.Equal(2, Rank(host));
            // The local save holds the same best for level 0 with one player.
            Assert.Equal(best, SaveAndLoadScore.instance.GetLocalSavedScore(0, false, 1).score);
        }

        [Fact]
        public void ABoardPageListsItsEntriesInOrderWithThePlayersRowHighlighted()
        {
            using var launch = new Launch();
            GameHost host = BootToMenu(launch);
            // Scores fall by 1000, from p1 at 29000 to p25 at 5000, with difficulty code i % 5.
            // The player's 17500 falls between p12 (18000) and p13 (17000), so the player is 13th
            // and every later p moves down one rank.
            for (int i = 1; i <= 25; i++) Seed("2PLevel03", $"STEAM_p{i}#{i}", (30000 - i * 1000) * 100 + i % 5);
            Seed("2PLevel03", PlayerAccount.GetPlayerNameWithPrefix(), 17500 * 100 + 4);

            Assert.True(host.OpenLeaderboard(2, 3));
            string[] page = host.LeaderboardLines();
            // The player's page covers ranks 11 to 20 under one header line; codes 1 to 4 print as
            // Normal, Hard, Expert and Black Hole.
            Assert.Equal(new[] { "Level 3 (Your ranking):", " 11. p11 19.000 pts (Normal)", " 12. p12 18.000 pts (Hard)", "*13. Player 17.500 pts (Black Hole)",
                " 14. p13 17.000 pts (Expert)" }, page.Take(5));
            // Rank 20 holds p19, not p20, because the player takes rank 13; 19 % 5 = 4 gives Black
            // Hole.
            Assert.Equal(" 20. p19 11.000 pts (Black Hole)", page[10]);
            host.Choose("TopPlayers");
            host.RunSeconds(0.2f);
            page = host.LeaderboardLines();
            Assert.Equal(new[] { "Level 3 (Top players):", " 1. p1 29.000 pts (Normal)" }, page.Take(2));
            // The header plus ten top rows, none of them the player's.
            Assert.Equal(11, page.Length);
            Assert.DoesNotContain(page, l => l.StartsWith("*"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AnInfiniteRunPacksTheLevelReached()
        {
            using var launch = new Launch();
            GameHost host = BootToMenu(launch);
            // A run on BlackHole in its second loop, ended on level 3, as GameManager.EndGameInfiniteMode saves it.
            MainManager.instance.EnableInfiniteMode();
            MainManager.instance.difficulty = Difficulty.BlackHole;
            MainManager.instance.infiniteLoopCount = 1;
            MainManager.instance.SetLevelToLoad(3);
            SaveAndLoadScore.instance.SaveNewBestScore(new ScoreManager.FinalScoreDatas(1, new[] { 700L }, new[] { 9 }, new[] { 1 }));
            host.RunSeconds(0.5f);
            // Levels reached: 3 + (BlackHole 4 + 1 loop) x 6 levels a loop.
            Assert.Equal(700 * 100 + 33, Score("Infinite1P", PlayerAccount.GetPlayerNameWithPrefix()));
            // The local infinite save for level 3 keeps the same 33 levels reached.
            Assert.Equal(33, SaveAndLoadScore.instance.GetLocalSavedScore(3, true, 1).difficultyOrLoopCount);
        }

        [Fact]
        public void AnUnknownPlayersRankIsMinusOneAndThreePlayersSendNothing()
        {
            using var launch = new Launch();
            GameHost host = BootToMenu(launch, 3);
            Seed("1PLevel00", "STEAM_ada#1", 100);
            // Only ada is on the board, so the player's lookup finds nothing.
            Assert.Equal(-1, Rank(host));

            long score = Run(host, 3, 0, 50);
            // With three players, the run's score never reaches the board.
            Assert.Null(Score("1PLevel00", PlayerAccount.GetPlayerNameWithPrefix()));
            // The local best is still kept for three players.
            Assert.Equal(score, SaveAndLoadScore.instance.GetLocalSavedScore(0, false, 3)?.score);
        }

        [Fact]
        public void WithBigBrotherTheQuitSendsThePlayTimesThenQuits()
        {
            using var launch = new Launch();
            GameHost host = BootToMenu(launch);
            // The build's BigBrother switched on, as the editor would set it.
            Object.DestroyImmediate(BigBrother.instance.gameObject);
            BigBrother.instance = null;
            // The enable flag is set before the object is activated, so the new BigBrother starts
            // enabled.
            Wiring.Make<BigBrother>("BigBrother", MainManager.instance.transform).Set("enableBigBrother", true).gameObject.SetActive(true);
            // Records 61.4 seconds for level index 2 with one player.
            StatsManager.instance.savedStats.levelsPlayTime1P[2] = 61.4;

            host.Choose("Quit");
            Assert.True(host.RunUntil(() => Application.HasQuit, 5f));
            string me = PlayerAccount.GetPlayerNameWithPrefix();
            // The time is sent in whole seconds: 61.4 becomes 61.
            Assert.Equal(61, Score("1PLevel02Time", me));
            Assert.NotNull(Score("TotalPlayTime", me));
            // A level with no recorded time gets no entry.
            Assert.Null(Score("1PLevel00Time", me));
        }
    }
}
