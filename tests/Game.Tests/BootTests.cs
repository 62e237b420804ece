/*
 * Drives the game's boot sequence end to end. Each test makes a Launch, which points
 * GAME_DATA_PATH at a fresh temp folder, sets STEAM_ID and empties the leaderboard store. It then
 * boots one or more GameHost instances against that same folder, so a later boot reads what an
 * earlier one wrote. The tests check the host's recorded events, the MainManager and SaveManager
 * singletons, the save files on disk and Engine.Exceptions. The environment variables and
 * singletons are process-wide, so the assembly attribute below turns off parallel test runs.
 */
using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>A fresh save folder and platform user for one test; the host as the example sets it up.</summary>
    public sealed class Launch : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no hyphens, so every Launch gets its own folder
        /// name. The folder itself is not created here.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        public GameHost Host;

        /// <summary>
        /// A null steamId is passed straight to SetEnvironmentVariable, which removes the variable
        /// from the process environment.
        /// </summary>
        public Launch(string steamId = null)
        {
            // This is set before any GameHost exists; the tests then find the save files under
            // this folder.
            Environment.SetEnvironmentVariable("GAME_DATA_PATH", Folder);
            Environment.SetEnvironmentVariable("STEAM_ID", steamId);
            // A test starts with an empty leaderboard server too.
            Ankama.Leaderboard.LeaderboardStore.Clear();
        }

        /// <summary>
        /// Each call builds a new GameHost and replaces Host. A null options becomes a default with
        /// Verbose off.
        /// </summary>
        public GameHost Boot(Options options = null)
        {
            Host = new GameHost(options ?? new Options { Verbose = false });
            Host.Boot();
            return Host;
        }

        /// <summary>
        /// Single() throws unless Folder holds exactly one subdirectory, so this is only usable
        /// after a boot has created the per-user folder.
        /// </summary>
        public string SteamFolder => Directory.GetDirectories(Folder).Single();

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("STEAM_ID", null);
            // The recursive delete removes the save files and the per-user subfolder. The Exists
            // check covers a Launch that never booted.
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
        }
    }

    public class BootTests
    {
        [Fact]
        public void FirstLaunchGoesThroughTheIntroThenLaterLaunchesGoStraightToTheMainMenu()
        {
            using var launch = new Launch();
            // The expected Difficulty.Hard below comes from the Difficulty value 2 given here, and
            // the language 1 is checked after both boots.
            GameHost host = launch.Boot(new Options { Verbose = false, Language = 1, Difficulty = 2 });
            Assert.True(host.BootToMainMenu());
            var opened = host.Events.Where(e => e.StartsWith("menu opened: intro:")).ToArray();
            Assert.Equal(new[] { "menu opened: intro: language", "menu opened: intro: controller", "menu opened: intro: difficulty", "menu opened: intro: ready" }, opened);
            Assert.Equal(Difficulty.Hard, MainManager.instance.difficulty);
            Assert.Equal(1, SaveManager.instance.preferences.language);
            Assert.True(File.Exists(Path.Combine(launch.SteamFolder, "preferences.inch")));
            Assert.True(File.Exists(Path.Combine(launch.SteamFolder, "Cloud", "progression.inch")));
            Assert.Empty(Engine.Exceptions);

            // Booting again on the same Launch reuses its folder, so this boot reads the
            // preferences and progression the first one saved.
            host = launch.Boot();
            Assert.True(host.BootToMainMenu());
            Assert.DoesNotContain(host.Events, e => e.StartsWith("menu opened: intro"));
            Assert.False(SaveManager.instance.preferences.firstGameLaunch);
            Assert.Equal(1, SaveManager.instance.preferences.language);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void WithoutThePlatformTheConnectionFailedMenuOpens()
        {
            // With STEAM_ID set to "0", boot stops short of the main menu.
            using var launch = new Launch("0");
            GameHost host = launch.Boot();
            Assert.False(host.BootToMainMenu());
            Assert.True(host.IsOpen("ConnectionFailMenu"));
            Assert.Contains(host.Events, e => e == "menu opened: connection failed menu");
        }

        [Fact]
        public void AnUnreadableSaveGivesTheDefaultsAndTheIntro()
        {
            using var launch = new Launch();
            Assert.True(launch.Boot().BootToMainMenu());
            // Replaces the preferences with unparseable text and deletes the progression file, so
            // the next boot must fall back to defaults.
            File.WriteAllText(Path.Combine(launch.SteamFolder, "preferences.inch"), "not a save");
            File.Delete(Path.Combine(launch.SteamFolder, "Cloud", "progression.inch"));

            GameHost host = launch.Boot();
            Assert.True(host.BootToMainMenu());
            Assert.Contains(host.Events, e => e == "menu opened: intro: language");
            Assert.False(SaveManager.instance.progression.infiniteModeUnlocked);
        }
    }
}
