using System;
using System.Linq;
using Rewired;
using UnityEngine;

namespace Example
{
    /// <summary>The example's level script: start a level as the ship selection does, fly, fire, switch layer, and print
    /// score, lives and checkpoint.</summary>
    public partial class GameHost
    {
        public static GameManager Game => GameManager.instance;
        public PlayerManager Ship(int index = 0) => Game.playersManager.players[index];
        public bool InPlay => Game != null && Game.gameStarted && Game.playersManager.playersReady;

        /// <summary>What the ship selection does to start a run: players, difficulty, level, ships; then waits for play.</summary>
        public bool StartLevel(int players, Difficulty difficulty, int level = 0, params int[] ships)
        {
            MainManager.instance.playersCount = players;
            MainManager.instance.difficulty = difficulty;
            MainManager.instance.SetLevelToLoad(level);
            MainManager.instance.StartGame(Enumerable.Range(0, players).Select(i => i < ships.Length ? ships[i] : 0).ToArray());
            return WaitForPlay();
        }

        public bool WaitForPlay(float maxSeconds = 60f)
        {
            bool ok = RunUntil(() => InPlay, maxSeconds);
            if (ok) WatchLevel();
            return ok;
        }

        /// <summary>Holds a key for some game time (a thumb on a key while flying).</summary>
        public void Hold(string key, float seconds, ControllerType type = ControllerType.Keyboard, int id = 0)
        {
            ReInput.SetElementValue(type, id, key, 1f);
            RunSeconds(seconds);
            ReInput.SetElementValue(type, id, key, 0f);
            Engine.Step(2);
        }

        public int CheckPointIndex => Array.IndexOf((CheckPoint[])Game.levelManager.Get("checkPoints"), Game.currentCheckPoint);

        public string Status(int index = 0)
        {
            PlayerManager ship = Ship(index);
            return $"player {index + 1}: score {Game.scoreManager.scores[index]}, deaths {Game.scoreManager.deaths[index]}, shield {ship.shield.GetCurrentLife()}, " +
                $"overclock {ship.overClock.overClock:F0}, layer {(ship.switchStat ? 1 : 2)}, at ({ship.trsf.position.x:F1}, {ship.trsf.position.y:F1}); " +
                $"checkpoint {CheckPointIndex}, level scrolled {Game.levelManager.levelTime:F1}";
        }

        /// <summary>Prints what happens in the level: checkpoints, kills, deaths, respawns, hints, pause.</summary>
        void WatchLevel()
        {
            GameManager game = Game;
            CheckPoint checkPoint = game.currentCheckPoint;
            int kills = game.scoreManager.kills.Sum();
            bool[] alive = game.playersManager.players.Select(p => p.isAlive).ToArray();
            bool paused = false, tuto = false;
            void Check()
            {
                if (game == null || game != GameManager.instance) { Engine.FrameEnded -= Check; return; }
                if (game.currentCheckPoint != checkPoint) { checkPoint = game.currentCheckPoint; Print($"checkpoint {CheckPointIndex} reached"); }
                int k = game.scoreManager.kills.Sum();
                if (k > kills) Print($"mob destroyed ({k} killed since the level started)");
                kills = k;
                for (int i = 0; i < alive.Length; i++)
                {
                    if (game.playersManager.players[i].isAlive == alive[i]) continue;
                    alive[i] = !alive[i];
                    Print(alive[i] ? $"player {i + 1} respawned at ({Ship(i).trsf.position.x:F1}, {Ship(i).trsf.position.y:F1})" : $"player {i + 1} died");
                }
                bool t = InGameUIManager.instance != null && InGameUIManager.instance.playerUIs.Any(ui => ui.tutoUI.Get("tutoCoroutine") != null);
                if (t != tuto) { tuto = t; if (t) Print("tuto hint shown: " + InGameUIManager.instance.playerUIs.Select(ui => ((TMPro.TextMeshProUGUI)ui.tutoUI.Get("tutoText")).text).FirstOrDefault()); }
                if (game.gamePaused != paused) { paused = game.gamePaused; Print(paused ? "game paused" : "game resumed"); }
            }
            Engine.FrameEnded += Check;
        }

        /// <summary>True when a mob's bullet is just above the ship (1 to 2 units).</summary>
        public bool BulletAbove(PlayerManager ship)
        {
            var bullets = UnityEngine.Object.FindObjectsOfType<ParticleProjectile>().FirstOrDefault(p => p.name == "MobBullet")?.GetComponent<ParticleSystem>();
            if (bullets == null) return false;
            var particles = new ParticleSystem.Particle[bullets.particleCount];
            return Enumerable.Range(0, bullets.GetParticles(particles)).Any(i => Mathf.Abs(particles[i].position.x - ship.trsf.position.x) < 0.5f && particles[i].position.y - ship.trsf.position.y is > 1f and < 2f);
        }

        /// <summary>Sets a key of a player: player 1's on the keyboard, the others' buttons on their pads.</summary>
        void Key(int player, string key, string padButton, float value) => ReInput.SetElementValue(player == 0 ? ControllerType.Keyboard : ControllerType.Joystick,
            player == 0 ? 0 : RewiredManager.instance.controllers[player].id, player == 0 ? key : padButton, value);

        /// <summary>Each player's status line.</summary>
        void PrintStatus()
        {
            for (int p = 0; p < Game.playersManager.players.Length; p++) Print(Status(p));
        }

        /// <summary>The example's flight on the level the new run started: switches if the drone's bullet comes above player 1
        /// in the level's first seconds (absorbing it into overclock) and comes back, then all players fire, the one with the
        /// lowest score flying under each score pickup; prints each player's score, lives (deaths and shield) and checkpoint
        /// along the way.</summary>
        public void FlyLevel(float seconds)
        {
            if (!WaitForPlay()) { Print("the level did not start"); return; }
            float end = Time.time + seconds;
            PlayerManager ship = Ship();
            PrintStatus();
            if (RunUntil(() => BulletAbove(ship), Mathf.Min(10f, end - Time.time)))
            {
                Press("X");
                RunUntil(() => !ship.playerSwitcher.IsSwitching(), 3f);
                Print("switched: " + Status());
                RunSeconds(1f);
                Press("X");
            }
            int players = Game.playersManager.players.Length;
            void AllPlayers(string key, string padButton, float value) { for (int p = 0; p < players; p++) Key(p, key, padButton, value); }
            AllPlayers("W", "A", 1f);
            // The flight ends with the given time, or when the level has ended (its end screen stops time); meanwhile the player
            // with the lowest score flies under each score pickup.
            for (float next = Time.time + 3f; Time.time < end && !Application.HasQuit && Time.timeScale > 0f; Engine.Step(1))
            {
                CollectableScore pickup = UnityEngine.Object.FindObjectsOfType<CollectableScore>().FirstOrDefault();
                int lowest = Enumerable.Range(0, players).OrderBy(p => Game.scoreManager.scores[p]).First();
                for (int p = 0; p < players; p++)
                {
                    float dx = pickup != null && p == lowest ? pickup.transform.position.x - Ship(p).trsf.position.x : 0f;
                    Key(p, "Left Arrow", "D-Pad Left", dx < -0.2f ? 1f : 0f);
                    Key(p, "Right Arrow", "D-Pad Right", dx > 0.2f ? 1f : 0f);
                }
                if (Time.time >= next) { next += 3f; PrintStatus(); }
            }
            AllPlayers("Left Arrow", "D-Pad Left", 0f);
            AllPlayers("Right Arrow", "D-Pad Right", 0f);
            AllPlayers("W", "A", 0f);
            PrintStatus();
        }
    }
}
