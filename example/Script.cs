using System;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>The example's script: what a player does with the menus, from the options' choices.</summary>
    public partial class GameHost
    {
        /// <summary>The named menu, once it is open and ready for input.</summary>
        public MenuBase OpenMenu(string name) => UnityEngine.Object.FindObjectsOfType<MenuBase>().FirstOrDefault(m => m.name == name && m.isOpen && !m.isOpening);

        /// <summary>
        /// FindObjectsOfType returns only active objects, so an inactive menu is never open. A menu
        /// still sliding in is not open either, so no input reaches it mid-animation.
        /// </summary>
        public bool IsOpen(string name) => OpenMenu(name) != null;

        /// <summary>Boots through the logos and, on a first launch, the intro's four steps; true once the main menu is open.</summary>
        public bool BootToMainMenu(float maxSeconds = 120f)
        {
            // The first of the three menus to open decides the path; a connection failure ends the
            // boot with false.
            if (!RunUntil(() => IsOpen("IntroMenuLanguage") || IsOpen("HomeMenu") || IsOpen("ConnectionFailMenu"), maxSeconds)) return false;
            if (IsOpen("ConnectionFailMenu")) return false;
            if (IsOpen("IntroMenuLanguage"))
            {
                // The option values index these arrays directly; a value past the end throws
                // IndexOutOfRangeException.
                Choose(new[] { "English", "French", "German", "Spanish" }[options.Language]);
                RunUntil(() => IsOpen("IntroMenuController"), 10f);
                Choose(new[] { "Keyboard", "Mouse", "Gamepad" }[options.Controller]);
                RunUntil(() => IsOpen("IntroMenuDifficulty"), 10f);
                Choose(Enum.GetName(typeof(Difficulty), options.Difficulty));
                RunUntil(() => IsOpen("IntroMenuReady"), 10f);
                Choose("Ready");
            }
            // Only this final wait decides the result; the intro's step waits above do not.
            return RunUntil(() => IsOpen("HomeMenu"), maxSeconds);
        }

        /// <summary>Plugs a gamepad for each player past the first, as if plugged before the game started (call it right after Boot).</summary>
        public void PlugPads()
        {
            // Player one keeps the keyboard, so pads start at "Gamepad 1". With zero or one player
            // none are plugged.
            for (int i = 1; i < options.Players; i++) ReInput.ConnectJoystick("Gamepad " + i);
        }

        /// <summary>Moves the UI selection to the named object with the arrows, without submitting.</summary>
        public void MoveTo(string name)
        {
            // Twelve Down presses, then twelve Up presses, reach any selectable within twelve
            // steps either way. The method throws when the target is not reached or nothing is
            // selected.
            for (int i = 0; i < 12 && Selected != null && Selected.name != name; i++) Press("Down Arrow");
            for (int i = 0; i < 12 && Selected != null && Selected.name != name; i++) Press("Up Arrow");
            if (Selected == null || Selected.name != name) throw new InvalidOperationException($"can't reach '{name}' from '{Selected?.name}'");
        }

        static string ArrowKey(UIInputDirection d) => d == UIInputDirection.up ? "Up Arrow" : d == UIInputDirection.down ? "Down Arrow" : d == UIInputDirection.left ? "Left Arrow" : "Right Arrow";

        bool Fail(string why) { Print("new run stopped: " + why); return false; }

        /// <summary>From the open main menu, a new run as the options choose it: Play, the players count (with the secret code
        /// past two players), the difficulty and mode, the level (and its starting checkpoint), each player's ship on the
        /// player's own device; true once the level scene is loaded and active.</summary>
        public bool PlayNewRun(float maxSeconds = 60f)
        {
            // At least one player always plays.
            int players = Math.Max(1, options.Players);
            string difficulty = Enum.GetName(typeof(Difficulty), options.Difficulty);
            Choose("Play");
            if (!RunUntil(() => IsOpen("PlayersCountMenu"), 10f)) return Fail("the players count menu did not open");
            // The secret code is entered only when the current limit is too low. The menu then
            // waits for the limit to rise.
            if (players > MainManager.instance.maxPlayersCount)
            {
                foreach (UIInputDirection d in CheatCode) Press(ArrowKey(d));
                if (!RunUntil(() => MainManager.instance.maxPlayersCount >= players, 5f)) return Fail("the secret code did not work");
                Print($"secret code: up to {MainManager.instance.maxPlayersCount} players");
            }
            var playersButton = OpenMenu("PlayersCountMenu").transform.Find(PlayersButtons[players - 1]).GetComponent<Button>();
            // A players button that cannot be pressed means too few controllers.
            if (!playersButton.IsInteractable()) return Fail($"no controller for player {players}");
            Choose(playersButton.name);

            if (!RunUntil(() => IsOpen("DifficultyMenu"), 10f)) return Fail("the difficulty menu did not open");
            if (options.Infinite)
            {
                MoveTo("GameMode");
                // One Right press on the mode row switches to infinite. Whether it took is read
                // from infiniteModeEnabled.
                Press("Right Arrow");
                if (!MainManager.instance.infiniteModeEnabled) return Fail("infinite mode is locked");
                Print("mode: infinite");
            }
            Choose(difficulty);

            // Infinite mode skips the level selection and goes straight to the ships.
            if (!options.Infinite)
            {
                if (!RunUntil(() => IsOpen("LevelSelectionMenu"), 10f)) return Fail("the level selection did not open");
                var selection = (LevelSelection)OpenMenu("LevelSelectionMenu");
                var door = (LevelSelectionDoor)selection.Get("levelSelectionDoor");
                Func<int> current = () => (int)selection.Get("currentLevel");
                // The loop is capped at twice the level count, so an unreachable level ends it.
                // Each press waits for the door to settle first.
                for (int i = 0; i < 2 * LevelScenes.Length && current() != options.Level; i++)
                {
                    RunUntil(() => !door.inAnimation, 5f);
                    Press(current() < options.Level ? "Right Arrow" : "Left Arrow");
                }
                RunUntil(() => !door.inAnimation, 5f);
                if (current() != options.Level || !((Button)selection.Get("launchMissionButton")).interactable)
                    return Fail($"level {options.Level} is locked at {difficulty}");
                if (options.CheckPoint > 0)
                {
                    MoveTo("CheckPoint");
                    // Each Right press moves the slider one step, so checkpoint 3 takes three
                    // presses.
                    for (int i = 0; i < options.CheckPoint; i++) Press("Right Arrow");
                    Print($"starting checkpoint: {MainManager.instance.startingCheckPoint}");
                }
                Choose("Launch");
            }

            if (!RunUntil(() => IsOpen("ShipSelectionMenu"), 10f)) return Fail("the ship selection did not open");
            var ships = (ShipSelection)OpenMenu("ShipSelectionMenu");
            var blocks = (ShipSelectionBlock[])ships.Get("shipSelectionBlocks");
            for (int p = 0; p < ships.GetCurrentPlayersCount(); p++)
            {
                ShipSelectionBlock block = blocks[p];
                Func<bool> still = () => block.blockIsInteractable && !(bool)block.Get("inAnimation");
                RunUntil(still, 5f);
                // A single player uses the system player's keyboard; otherwise player p uses
                // Rewired controller p.
                Controller device = ships.GetCurrentPlayersCount() == 1 ? ReInput.players.SystemPlayer.controllers.Controllers.First(c => c.type == ControllerType.Keyboard) : RewiredManager.instance.controllers[p];
                // The mouse has no direction to press, so a player holding it cannot choose.
                string right = device.type == ControllerType.Keyboard ? "Right Arrow" : device.type == ControllerType.Joystick ? "D-Pad Right" : null;
                if (right == null) return Fail($"player {p + 1} holds the mouse");
                // Players past the options' list take ship 0. Ship k is reached with k Right
                // presses from the first.
                int ship = p < options.Ships.Length ? options.Ships[p] : 0;
                for (int i = 0; i < ship; i++) { Press(right, device.type, device.id); RunUntil(still, 5f); }
                Press(device.type == ControllerType.Keyboard ? "Return" : "A", device.type, device.id);
                RunUntil(still, 5f);
                // A block that is not ready after the submit holds a locked ship.
                if (!block.ready) return Fail($"player {p + 1}: ship {ship} is locked");
                Print($"player {p + 1} ({device.name}): ship {ship} ready");
            }

            string level = MainManager.GetCurrentSceneName();
            // The level name is read before the wait. The run starts once that scene is active and
            // LoadingLevel is gone.
            if (!RunUntil(() => SceneManager.GetActiveScene().name == level && !SceneManager.GetSceneByName("LoadingLevel").IsValid(), maxSeconds))
                return Fail($"the level scene {level} did not become active");
            Print($"run started: {level} active, {MainManager.instance.playersCount} player(s), {MainManager.instance.difficulty}" +
                (MainManager.instance.infiniteModeEnabled ? ", infinite" : "") + $", checkpoint {MainManager.instance.startingCheckPoint}, ships " +
                string.Join(",", PlayersDatas.playerDatas.Select(d => d.startingWeaponIndex)));
            return true;
        }
    }
}
