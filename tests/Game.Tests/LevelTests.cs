/*
 * Plays the example level with simulated key presses and checks the ship, the level's scroll and
 * checkpoints, deaths and revival, and pause. Start boots to the main menu and starts a Normal run
 * for the given number of players. Each test then reads state through GameHost.Game, its
 * levelManager and scoreManager, and the ships from host.Ship. Waits go through RunUntil with a
 * limit in seconds, and each result is asserted.
 */
using System.Linq;
using Example;
using Rewired;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Level play, the player's ship, pause and the HUD, through the example's level and "InGameUI" scenes.</summary>
    public class LevelTests
    {
        static GameHost Start(Launch launch, int players = 1)
        {
            GameHost host = launch.Boot();
            Assert.True(host.BootToMainMenu());
            Assert.True(host.StartLevel(players, Difficulty.Normal));
            return host;
        }

        /// <summary>
        /// Reads the level manager's checkPoints member by name through Get, then casts it to an
        /// array.
        /// </summary>
        static CheckPoint[] CheckPoints => (CheckPoint[])GameHost.Game.levelManager.Get("checkPoints");

        [Fact]
        public void TheLevelScrollsFiresItsTriggersAndRewindsToTheLastCheckPointWhenAllPlayersDie()
        {
            using var launch = new Launch();
            GameHost host = Start(launch);
            LevelManager level = GameHost.Game.levelManager;
            var tuto = Object.FindObjectOfType<Tuto>();
            TutoUI hint = InGameUIManager.instance.playerUIs[0].tutoUI;
            // Once the tutorial hint is running, the tutorial object sits 1.5 to 2 units up and
            // more than 1 s of level time has passed.
            Assert.True(host.RunUntil(() => hint.Get("tutoCoroutine") != null, 10f));
            Assert.InRange(tuto.trsf.position.y, 1.5f, 2f);
            Assert.True(level.levelTime > 1f);
            host.Hold("Right Arrow", 0.4f);

            // Waits until the scroll has made the second checkpoint the current one.
            Assert.True(host.RunUntil(() => GameHost.Game.currentCheckPoint == CheckPoints[1], 60f));
            host.Ship().Hit(1, HitType.InstaKill, Owner.none);
            // With the only player dead, the level rewinds: level time drops back to 0 at the
            // checkpoint.
            Assert.True(host.RunUntil(() => level.levelTime == 0f, 10f));
            Assert.True(host.RunUntil(() => host.Ship().IsAliveAndReady(), 10f));
            Assert.Equal(CheckPoints[1], GameHost.Game.currentCheckPoint);
            // The ship respawns at the checkpoint's height, to one decimal place.
            Assert.Equal(CheckPoints[1].trsf.position.y, host.Ship().trsf.position.y, 1);
            Assert.Equal(1, GameHost.Game.scoreManager.deaths[0]);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheShipMovesShootsSwitchesAndIsHitOnlyThroughTheBullets()
        {
            using var launch = new Launch();
            GameHost host = Start(launch);
            PlayerManager ship = host.Ship();
            Vector3 start = ship.trsf.position;
            host.Hold("Right Arrow", 0.2f);
            Assert.True(ship.trsf.position.x > start.x + 1f);
            host.Hold("Left Arrow", 0.2f);
            // Equal holds right and then left bring the ship back to its start x, to one decimal
            // place.
            Assert.Equal(start.x, ship.trsf.position.x, 1);

            // Under the drone's fire: the first bullet costs the shield, the next one kills; the ship comes back at the checkpoint.
            Assert.True(host.RunUntil(() => ship.shield.IsDead(), 10f));
            Assert.True(ship.isAlive);
            Assert.True(host.RunUntil(() => !ship.isAlive, 10f));
            Assert.True(host.RunUntil(() => ship.IsAliveAndReady(), 10f));
            Assert.Equal(1, GameHost.Game.scoreManager.deaths[0]);
            // The respawn puts the ship back within 0.01 of its start position.
            Assert.True((start - ship.trsf.position).magnitude < 0.01f);
            Assert.Equal(Shield.GetDefaultStartLife(), ship.shield.GetCurrentLife());

            // A switch as a bullet comes: the bullet is absorbed, the ship hops to the other layer and gains overclock.
            var bullets = Object.FindObjectsOfType<ParticleProjectile>().Single(p => p.name == "MobBullet").GetComponent<ParticleSystem>();
            // GetParticles fills at most these 300 slots and returns how many it filled, so Near
            // checks only that many.
            var particles = new ParticleSystem.Particle[300];
            // True when a bullet is within 0.5 on x and 1 to 2 units above the ship.
            bool Near() => Enumerable.Range(0, bullets.GetParticles(particles)).Any(i => Mathf.Abs(particles[i].position.x - ship.trsf.position.x) < 0.5f && particles[i].position.y - ship.trsf.position.y is > 1f and < 2f);
            Assert.True(host.RunUntil(Near, 10f));
            host.Press("X");
            Assert.True(host.RunUntil(() => !ship.playerSwitcher.IsSwitching(), 5f));
            Assert.False(ship.switchStat);
            // The other layer lies at the start x plus Layer2Offset.x.
            Assert.Equal(start.x + GameHost.Layer2Offset.x, ship.trsf.position.x, 1);
            Assert.True(ship.overClock.overClock > 0f);
            Assert.Equal(Shield.GetDefaultStartLife(), ship.shield.GetCurrentLife());

            // Back, firing at the drone until it is destroyed by player 1's shots; the ship flies up into its falling score.
            host.Press("X");
            // Held until the drone is destroyed, then released.
            ReInput.SetElementValue(ControllerType.Keyboard, 0, "W", 1f);
            Assert.True(host.RunUntil(() => GameHost.Game.scoreManager.kills[0] == 1, 10f));
            ReInput.SetElementValue(ControllerType.Keyboard, 0, "W", 0f);
            host.Hold("Up Arrow", 0.5f);
            // Flying up collects the falling score, which makes player 1's score positive.
            Assert.True(host.RunUntil(() => GameHost.Game.scoreManager.scores[0] > 0, 5f));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ADeadPlayersGhostIsRevivedByATeammate()
        {
            using var launch = new Launch();
            GameHost host = Start(launch, 2);
            PlayerManager first = host.Ship(0), second = host.Ship(1);
            host.Hold("Left Arrow", 0.3f);
            second.Hit(1, HitType.InstaKill, Owner.none);
            Assert.True(host.RunUntil(() => Object.FindObjectOfType<CollectablePlayerGhost>() != null, 5f));
            // After 1.5 s the second ship is still a ghost and has not come back on its own.
            host.RunSeconds(1.5f);
            Assert.False(second.isAlive);

            Transform spot = Object.FindObjectOfType<CollectablePlayerGhost>().transform;
            // The hold time is the x distance to the ghost divided by 8.
            host.Hold("Right Arrow", (spot.position.x - first.trsf.position.x) / 8f);
            Assert.True(host.RunUntil(() => second.IsAliveAndReady(), 10f));
            Assert.True(first.isAlive);
            // Only the second player's death is counted.
            Assert.Equal(new[] { 0, 1 }, GameHost.Game.scoreManager.deaths);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void PauseStopsTimeAndShowsTheMenuAndResumeRestartsIt()
        {
            using var launch = new Launch();
            GameHost host = Start(launch);
            host.Press("P");
            Assert.True(host.RunUntil(() => host.IsOpen("PauseMenu"), 5f));
            // Pausing sets timeScale to 0.
            Assert.Equal(0f, Time.timeScale);
            var pause = host.OpenMenu("PauseMenu");
            Assert.Equal(Vector3.one, pause.transform.localScale);
            Assert.Equal(1f, pause.GetComponent<CanvasGroup>().alpha);
            float scrolled = GameHost.Game.levelManager.levelTime;
            host.RunSeconds(1f);
            // With time stopped, a second of frames leaves the level time unchanged.
            Assert.Equal(scrolled, GameHost.Game.levelManager.levelTime);

            host.Choose("Resume");
            Assert.True(host.RunUntil(() => !GameHost.Game.gamePaused, 5f));
            Assert.Equal(1f, Time.timeScale);
            host.RunSeconds(0.5f);
            Assert.True(GameHost.Game.levelManager.levelTime > scrolled);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
