/*
 * Boots the game to its main menu in each test, runs developer tools by name through
 * GameHost.RunTool, then checks the lines the tools add to host.Events, their side effects
 * (screenshot files, store requests, materials) and that Engine.Exceptions stayed empty. Each test
 * owns its Launch in a using block, so it is disposed when the test ends. BootToMenu is the shared
 * start and fails the test at once if the main menu is not reached.
 */
using System.IO;
using System.Linq;
using Ankama.Leaderboard;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class DevToolTests
    {
        /// <summary>
        /// Asserts the main menu was reached, so a tool never runs on a game that has not finished
        /// booting.
        /// </summary>
        static GameHost BootToMenu(Launch launch)
        {
            GameHost host = launch.Boot();
            Assert.True(host.BootToMainMenu());
            return host;
        }

        [Fact]
        public void TheTestLeaderboardSendsTheListedScoresAndRandomOnes()
        {
            using var launch = new Launch();
            // Clears the leaderboard store before booting, so entries from other tests can't
            // appear in the expected board lines.
            LeaderboardStore.Clear();
            GameHost host = BootToMenu(launch);
            Assert.True(host.RunTool("TestLeaderboard2"));
            // The level board lists the tool's two fixed entries in rank order, highest first.
            Assert.Contains(host.Events, e => e == "board 1PLevel00: 0. ada 12000, 1. bob 8000");
            // Only the start of the infinite board's line is fixed, because the rest comes from
            // random scores.
            Assert.Contains(host.Events, e => e.StartsWith("board Infinite1P: 0. 1"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheSoundToolsPlayMixAndSwitchTheMusic()
        {
            using var launch = new Launch();
            GameHost host = BootToMenu(launch);
            // The mix tool's volume sliders were never made, so moving one met a null.
            Assert.True(host.RunTool("SoundMixTool"));
            Assert.Contains(host.Events, e => e == "laser volume slider to 0.37: volume 0.4, text '0.4'");
            Assert.True(host.RunTool("SoundTesterTool"));
            Assert.True(host.RunTool("DynamicMusicTest"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheOtherToolsShootCheckMeasureAndDisplay()
        {
            using var launch = new Launch();
            GameHost host = BootToMenu(launch);
            try
            {
                Assert.True(host.RunTool("ScreenShooter"));
                // Every screenshot the tool wrote, matched by the dev_ prefix, must be non-empty.
                Assert.All(Directory.GetFiles(GameHost.ScreenShotsFolder, "dev_*"), f => Assert.True(new FileInfo(f).Length > 0));
            }
            finally
            {
                // Runs even when an assertion above fails, so no dev_ screenshot is left behind
                // for a later run to count.
                foreach (string f in Directory.GetFiles(GameHost.ScreenShotsFolder, "dev_*")) File.Delete(f);
            }
            // The message argument names whichever tool returned false.
            foreach (string tool in new[] { "CheckLayerUsage", "PerformanceMonitoring", "ForceFrameRate", "DisplayBuildInfos" })
                Assert.True(host.RunTool(tool), tool);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheDemoEndScreensWaitForTheirPlayerThenGoBackToTheMenu()
        {
            using var launch = new Launch();
            GameHost host = BootToMenu(launch);
            Assert.True(host.RunTool("UILoadingDemoEnd"));
            Assert.Contains(host.Events, e => e == "press any button shown: True; main menu open after 3 s: False");
            // The request count is static and never reset here, so the check compares it with the
            // value read just before the tool runs.
            int storeRequests = Steamworks.SteamFriends.HostStoreRequestCount;
            Assert.True(host.RunTool("UILoadingDemoSteamEnd"));
            Assert.Equal(storeRequests + 1, Steamworks.SteamFriends.HostStoreRequestCount);
            // While the store overlay is open, the main volume sits at -144 dB.
            Assert.Contains(host.Events, e => e == "store overlay open: main volume -144 dB");
            Assert.True(host.RunTool("StartDemo"));
            Assert.Empty(Engine.Exceptions);
        }

        // The blurred border image took its "original" material again on each enable, so after a disable and enable
        // while blurred, switching the border off left the blurred copy (then destroyed) on it.
        [Fact]
        public void TheSettingsSwitchThePostProcessAndTheBorderGetsItsOwnMaterialBack()
        {
            using var launch = new Launch();
            GameHost host = BootToMenu(launch);
            Assert.True(host.RunTool("PostProcess"));
            Image border = Object.FindObjectOfType<UIBorderBlurredImage>().GetComponent<Image>();
            Material original = border.material;
            // Turning the blur on gives the border a different material from the one read above.
            host.SetPostProcess(true, true);
            Assert.NotSame(original, border.material);
            // A disable and enable while blurred, then the blur off: the border must end up with
            // the very material it had before.
            border.gameObject.SetActive(false);
            border.gameObject.SetActive(true);
            host.SetPostProcess(true, false);
            Assert.Same(original, border.material);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
