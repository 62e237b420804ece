/*
 * Drives the option screens scripted by GameHost.RunOptions from a booted main menu and checks
 * what each leaves behind, often by booting again on the same Launch so the checks read what was
 * saved rather than what is live. Start boots with optional Options and fails the test unless the
 * main menu is reached. Shoots presses a keyboard key through Rewired, steps the engine and reads
 * the shoot action. Every test ends by asserting that Engine.Exceptions is empty.
 */
using System.Linq;
using Example;
using Rewired;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The options menus from the main menu: audio and language, screen, key rebinding, cheats.</summary>
    public class OptionsTests
    {
        static GameHost Start(Launch launch, Options options = null)
        {
            GameHost host = launch.Boot(options);
            Assert.True(host.BootToMainMenu());
            return host;
        }

        static bool Shoots(string key)
        {
            // The two steps after the press and after the release let input register each change.
            // Releasing before returning keeps the key from staying held into the next call, so
            // Shoots("Q") and then Shoots("W") each test one key alone.
            ReInput.SetElementValue(ControllerType.Keyboard, 0, key, 1f);
            Engine.Step(2);
            // The button is read while the key is still held, so the result reports whether that
            // key is mapped to shoot right now.
            bool down = ReInput.players.GetPlayer(0).GetButton(ReInput.mapping.GetActionId("shoot"));
            ReInput.SetElementValue(ControllerType.Keyboard, 0, key, 0f);
            Engine.Step(2);
            return down;
        }

        [Fact]
        public void AVolumeSliderSetsTheMixerAndGermanChangesTheTextsBothSaved()
        {
            using var launch = new Launch();
            GameHost host = Start(launch);
            Assert.True(host.RunOptions("audio"));
            host.Mixer.GetFloat("MainVolume", out float db);
            Assert.Equal(MathUtilities.LinearToDecibel(0.8f), db, 3);
            // host.Events records the texts seen while the audio script runs. This line checks
            // that the language change relabelled the Controls entry in German.
            Assert.Contains(host.Events, e => e.EndsWith("the options' Controls entry reads \"Steuerung\""));

            // Booting again on the same Launch reloads from disk, so these checks fail if the
            // volume or the language was only applied live.
            host = Start(launch);
            Assert.Equal(0.8f, SaveManager.instance.preferences.mainVolume, 3);
            Assert.Equal("Steuerung", LocalizationManager.instance.GetLocalizedText("controls", LocalizedTextType.UI));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void AResolutionNotConfirmedRevertsAndAConfirmedOneIsSaved()
        {
            using var launch = new Launch();
            GameHost host = Start(launch);
            Assert.True(host.RunOptions("screen"));
            // The screen script first leaves a resolution unconfirmed, which must fall back to
            // 1920x1080. The reboot below then expects 1600x900 to be saved.
            Assert.Contains("not confirmed: back to 1920x1080", host.Events);

            Start(launch);
            Assert.Equal("1600 x 900 @ 60Hz", SaveManager.instance.preferences.resolution);
            // Screen.width after the reboot shows that the saved resolution is applied on boot,
            // not only stored.
            Assert.Equal(1600, Screen.width);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ShootReboundToAnotherKeyFiresWithItAndAProtectedKeyIsRefused()
        {
            using var launch = new Launch();
            GameHost host = Start(launch);
            Assert.True(host.RunOptions("keys"));
            // P is refused for the switch action, and switch stays bound to X alone, so a refused
            // rebind leaves the old binding in place.
            Assert.Contains("rebind switch to P: \"Not assignable\"", host.Events);
            Assert.Equal(new[] { "X" }, RewiredManager.instance.GetAndEnableControllerMap(0).ElementMapsWithAction(ReInput.mapping.GetActionId("switch")).Select(m => m.elementIdentifierName));

            // After the reboot Q fires and W no longer does, so the rebind moved shoot instead of
            // adding a second key.
            Start(launch);
            Assert.True(Shoots("Q"));
            Assert.False(Shoots("W"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void UnlockAllOpensTheLastLevelAndShipAndGodModeKeepsTheShipAlive()
        {
            using var launch = new Launch();
            // The Options pick the last level and the last ship, so PlayNewRun reaching play with
            // them depends on the cheats having opened both.
            GameHost host = Start(launch, new Options { Verbose = false, Players = 1, Level = GameHost.LevelScenes.Length - 1, Ships = new[] { GameHost.ShipsCount - 1 } });
            Assert.True(host.RunOptions("cheats"));
            Assert.True(host.PlayNewRun());
            Assert.True(host.RunUntil(() => host.InPlay, 30f));
            PlayerManager ship = host.Ship();
            // An insta-kill of 100 damage, with the ship still alive a second later, is the
            // god-mode check.
            ship.Hit(100, HitType.InstaKill, Owner.none);
            host.RunSeconds(1f);
            Assert.True(ship.isAlive);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheOptionsOpenFromThePauseMenuAndCancelGoesBackToIt()
        {
            using var launch = new Launch();
            GameHost host = launch.Boot();
            Assert.True(host.BootToMainMenu());
            Assert.True(host.StartLevel(1, Difficulty.Normal, 0, 0));
            // P opens the pause menu during play. Escape from the options home must return to the
            // pause menu, not to the main menu.
            host.Press("P");
            Assert.True(host.RunUntil(() => host.IsOpen("PauseMenu"), 3f));
            host.Choose("Options");
            Assert.True(host.RunUntil(() => host.IsOpen("OptionsHome"), 3f));
            host.Press("Escape");
            Assert.True(host.RunUntil(() => host.IsOpen("PauseMenu"), 3f));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
