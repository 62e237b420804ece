/*
 * Drives the main menu with menu choices and key presses, then checks which menu is shown, what
 * stops a new run, and a run's settings once its level is loaded. The Options given to Launch.Boot
 * choose the players, difficulty, level and ships that PlayNewRun uses, and host.options changes
 * them between attempts. The first test counts open menus at every frame end through
 * Engine.FrameEnded. It unhooks the handler in a finally block, so the handler never outlives the
 * test.
 */
using System.Linq;
using Example;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class MenuTests
    {
        [Fact]
        public void TheMainMenuOpensOneMenuAtATimeAndCancelGoesBack()
        {
            using var launch = new Launch();
            GameHost host = launch.Boot();
            Assert.True(host.BootToMainMenu());
            var menus = (MenuBase[])Object.FindObjectOfType<MainMenuManager>().Get("menus");
            int mostShown = 0;
            // Keeps the highest number of active menus seen at any frame end; the m check skips
            // null or destroyed entries.
            System.Action count = () => mostShown = System.Math.Max(mostShown, menus.Count(m => m && m.gameObject.activeSelf));
            Engine.FrameEnded += count;
            try
            {
                host.Choose("Play");
                Assert.True(host.RunUntil(() => host.IsOpen("PlayersCountMenu"), 5f));
                host.Press("Escape");
                Assert.True(host.RunUntil(() => host.IsOpen("HomeMenu"), 5f));
                // The options controller is its own menu 0: opening it must not close it.
                host.Choose("Options");
                Assert.True(host.RunUntil(() => host.IsOpen("OptionsMenu"), 5f));
                host.RunSeconds(1f);
                Assert.True(host.IsOpen("OptionsMenu"));
                Assert.False(host.IsOpen("HomeMenu"));
                host.Press("Escape");
                Assert.True(host.RunUntil(() => host.IsOpen("HomeMenu"), 5f));
            }
            finally { Engine.FrameEnded -= count; }
            // No frame ever had more than one menu shown at once.
            Assert.Equal(1, mostShown);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ANewRunWithTwoPlayersReachesTheLevelWithTheirChoices()
        {
            using var launch = new Launch();
            // Difficulty 2 shows up below as Hard.
            GameHost host = launch.Boot(new Options { Verbose = false, Players = 2, Difficulty = 2, Level = 0, Ships = new[] { 0, 1 } });
            host.PlugPads();
            Assert.True(host.BootToMainMenu());
            // Unlocks ship 1 in the loaded progression, because the second player picks it.
            SaveManager.instance.progression.ships[1] = true;
            Assert.True(host.PlayNewRun());
            Assert.Equal("Level0", SceneManager.GetActiveScene().name);
            // Neither the menu scene nor the loading scene is still loaded once the level runs.
            Assert.False(SceneManager.GetSceneByName("MainMenu").IsValid() || SceneManager.GetSceneByName("LoadingLevel").IsValid());
            Assert.Equal(2, MainManager.instance.playersCount);
            Assert.Equal(Difficulty.Hard, MainManager.instance.difficulty);
            Assert.False(MainManager.instance.infiniteModeEnabled);
            Assert.Equal(0, MainManager.GetCurrentLevelIndex());
            // Each player starts with the weapon index of the ship it picked.
            Assert.Equal(new[] { 0, 1 }, PlayersDatas.playerDatas.Select(d => d.startingWeaponIndex));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ALockedLevelCantBeLaunchedAndALockedShipCantBePicked()
        {
            using var launch = new Launch();
            GameHost host = launch.Boot(new Options { Verbose = false, Players = 1, Difficulty = 2, Level = 1 });
            Assert.True(host.BootToMainMenu());
            // On this save, level 1 is locked at Hard, so the run stops.
            Assert.False(host.PlayNewRun());
            Assert.Contains("new run stopped: level 1 is locked at Hard", host.Events);
            host.Press("Return");
            host.RunSeconds(0.5f);
            Assert.False(host.IsOpen("ShipSelectionMenu"));
            Assert.Equal("Level0", MainManager.GetCurrentSceneName());

            // Three Escapes, each followed by a pause, step back to the home menu.
            for (int i = 0; i < 3; i++) { host.Press("Escape"); host.RunSeconds(0.5f); }
            Assert.True(host.IsOpen("HomeMenu"));
            host.options.Level = 0;
            host.options.Ships = new[] { 1 };
            // Here ship 1 is locked, unlike in the two-player test, so the run stops again.
            Assert.False(host.PlayNewRun());
            Assert.Contains("new run stopped: player 1: ship 1 is locked", host.Events);
            host.RunSeconds(3f);
            // Three seconds later the ship selection menu is open, still in the MainMenu scene.
            Assert.True(host.IsOpen("ShipSelectionMenu"));
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AHeldDiagonalIsOneStepOfTheSecretCode()
        {
            using var launch = new Launch();
            GameHost host = launch.Boot();
            Assert.True(host.BootToMainMenu());
            host.Choose("Play");
            Assert.True(host.RunUntil(() => host.IsOpen("PlayersCountMenu"), 5f));
            host.RunSeconds(0.5f);
            // Up and left at once: the axes cancel out while the stick is held.
            ReInput.SetElementValue(ControllerType.Keyboard, 0, "Up Arrow", 1f);
            ReInput.SetElementValue(ControllerType.Keyboard, 0, "Left Arrow", 1f);
            host.RunSeconds(0.2f);
            ReInput.SetElementValue(ControllerType.Keyboard, 0, "Up Arrow", 0f);
            ReInput.SetElementValue(ControllerType.Keyboard, 0, "Left Arrow", 0f);
            host.RunSeconds(0.1f);
            foreach (UIInputDirection d in GameHost.CheatCode.Skip(1))
                host.Press(d == UIInputDirection.up ? "Up Arrow" : d == UIInputDirection.down ? "Down Arrow" : d == UIInputDirection.left ? "Left Arrow" : "Right Arrow");
            host.RunSeconds(1f);
            // The completed code raises maxPlayersCount to 4.
            Assert.Equal(4, MainManager.instance.maxPlayersCount);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
