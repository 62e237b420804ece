using System.Linq;
using Example;
using Rewired;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Mobs, projectiles, level props, pickups, drops and score, through the example's level (its blocks after the
    /// level's own: mobs, hazards, props, pickups, each with its checkpoint).</summary>
    public class MobAndScoreTests
    {
        // The level's own two checkpoints come first.
        const int Mobs = 2, Hazards = 3, Props = 4, Pickups = 5;

        static GameHost Start(Launch launch, int checkPoint, Difficulty difficulty = Difficulty.Normal)
        {
            GameHost host = launch.Boot();
            Assert.True(host.BootToMainMenu());
            MainManager.instance.startingCheckPoint = checkPoint;
            Assert.True(host.StartLevel(1, difficulty));
            Assert.Equal(Mobs, host.MobsCheckPoint);
            return host;
        }

        static T Find<T>(string name) where T : Component => Object.FindObjectsOfType<T>().FirstOrDefault(c => c.name == name);
        static ScoreManager Score => GameHost.Game.scoreManager;
        static void Fire(bool on) => ReInput.SetElementValue(ControllerType.Keyboard, 0, "W", on ? 1f : 0f);

        [Fact]
        public void AMobSpawnsAtItsTriggerMovesFiresAndDiesFromThePlayersShotsWithScoreStatsAndAShieldDropAfterTheDeathCount()
        {
            using var launch = new Launch();
            GameHost host = Start(launch, Mobs);
            PlayerManager ship = host.Ship();
            // Normal: the fourth death in story mode earns a shield, dropped by the next kill.
            for (int i = 0; i < 4; i++)
            {
                ship.Hit(1, HitType.InstaKill, Owner.none);
                Assert.True(host.RunUntil(() => ship.IsAliveAndReady(), 10f));
            }
            Assert.True(GameHost.Game.dropManager.CanDropShield());

            var spawner = Find<MobSpawner>("HunterSpawner");
            Assert.True(host.RunUntil(() => Find<Mob>("Hunter") != null, 10f));
            Mob hunter = Find<Mob>("Hunter");
            Assert.True(spawner.trsf.position.y <= 7f);
            Assert.Equal(spawner.trsf.position, hunter.trsf.position);
            // Once active it sees the ship beyond its detection range (8) in its cone (its range is then unlimited), comes
            // toward it and fires.
            Assert.True(host.RunUntil(() => hunter.isActivated, 2f));
            Assert.True((hunter.trsf.position - ship.trsf.position).magnitude > 8f);
            host.RunSeconds(0.1f);
            Assert.True(hunter.mobPlayerDetector.inRange);
            Assert.True(host.RunUntil(() => Find<ParticleProjectile>("MobBullet").GetComponent<ParticleSystem>().particleCount > 0, 5f));
            Assert.True(host.RunUntil(() => hunter.trsf.position.y < spawner.trsf.position.y - 1f, 3f));

            int kills = StatsManager.instance.savedStats.enemiesKills;
            Fire(true);
            Assert.True(host.RunUntil(() => Score.kills[0] == 1, 10f));
            Fire(false);
            Assert.Equal(kills + 1, StatsManager.instance.savedStats.enemiesKills);
            Assert.NotNull(Object.FindObjectOfType<CollectableItemShield>());
            Assert.False(GameHost.Game.dropManager.CanDropShield());
            // Life 6, chain 1, Normal (x2) and the base multiplier (x10).
            Assert.True(host.RunUntil(() => Score.scores[0] > 0, 5f));
            Assert.Equal(6 * 1 * 2 * 10, Score.scores[0]);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void MobWavesComeInTurnAndAGlitchingMobLeavingTheScreenIsCulled()
        {
            using var launch = new Launch();
            GameHost host = Start(launch, Mobs);
            host.Ship().shield.SetLife(9);
            // The bomber glitches every 0.05 s; the second wave waits until it has left the screen.
            Assert.True(host.RunUntil(() => Find<Mob>("Bomber") != null, 20f));
            Mob bomber = Find<Mob>("Bomber");
            Assert.True(host.RunUntil(() => !bomber.gameObjectActive, 15f));
            Assert.True(bomber.trsf.position.y < -9f);
            Assert.Equal(0, Score.kills[0]);
            Assert.True(host.RunUntil(() => Find<Mob>("Beamer") != null, 3f));
            // Its escort, left alone, keeps drifting at its last speed, which already holds the level's scroll.
            Mob beamer = Find<Mob>("Beamer");
            host.RunSeconds(1f);
            var escort = Find<Mob>("Escort").GetComponent<Rigidbody2D>();
            float drift = beamer.GetComponent<Rigidbody2D>().velocity.y;
            beamer.mobHit.Hit(int.MaxValue, HitType.InstaKill, Owner.none);
            host.RunSeconds(0.1f);
            Assert.Equal(drift, escort.velocity.y, 1);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ARayAShockWaveAndAnAoeDamageWhatTheyReach()
        {
            using var launch = new Launch();
            GameHost host = Start(launch, Hazards);
            PlayerManager ship = host.Ship();
            ship.shield.SetLife(9);
            // The damaging zone waits for its trigger line before it moves.
            Transform zone = GameObject.Find("DamagingZone").transform;
            host.RunSeconds(0.5f);
            Assert.Equal(5f, zone.localPosition.x, 2);

            // The barrel beside the two drones breaks under fire and its blast destroys both.
            Assert.True(host.RunUntil(() => Object.FindObjectsOfType<Mob>().Count(m => m.isActivated) == 2, 3f));
            Fire(true);
            Assert.True(host.RunUntil(() => Score.kills[0] == 3, 5f));
            Fire(false);
            Assert.True(host.RunUntil(() => !Object.FindObjectsOfType<Mob>().Any(), 2f));

            // The turret's shock wave (fired at the ship in range) takes one life from the crate behind it, once per wave.
            var crate = Find<Destructible>("WaveCrate");
            Assert.True(host.RunUntil(() => Object.FindObjectOfType<ShockWaveProjectile>() != null, 5f));
            Assert.True(host.RunUntil(() => Object.FindObjectOfType<ShockWaveProjectile>() == null, 3f));
            Assert.Equal(2, crate.Get("currentLife"));
            Assert.Equal(9, ship.shield.GetCurrentLife());

            // Under the beam: a shield life lost; the beam fades over its end duration once stopped.
            host.Hold("Left Arrow", 3f / 8f);
            Assert.True(host.RunUntil(() => ship.shield.GetCurrentLife() == 8, 1f));
            var beam = Find<RayWeapon>("TurretRay");
            beam.StopShootImmediate();
            host.RunSeconds(0.3f);
            Assert.InRange(beam.GetComponentInChildren<RayProjectile>().transform.localScale.x, 0.05f, 0.25f);

            // The damaging zone slid in on its trigger line and hurts the ship staying in it.
            Assert.True(host.RunUntil(() => zone.localPosition.x < 4.01f, 3f));
            host.Hold("Right Arrow", (zone.position.x - ship.trsf.position.x) / 8f);
            Assert.True(host.RunUntil(() => ship.shield.GetCurrentLife() < 8, 5f));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ScoreParticlesReachThePlayerTimesTheChainAndDifficultyACheckPointRewardsSurvivorsAndADeathRemovesTheScoreSinceIt()
        {
            using var launch = new Launch();
            GameHost host = Start(launch, Hazards, Difficulty.Hard);
            PlayerManager ship = host.Ship();
            ship.shield.SetLife(9);
            Assert.True(host.RunUntil(() => Object.FindObjectsOfType<Mob>().Count(m => m.isActivated) == 2, 3f));
            Fire(true);
            Assert.True(host.RunUntil(() => Score.kills[0] == 3, 5f));
            Fire(false);
            // Hard scores x10 (base x10): the drones' score (3, then 3 x chain 2) and the barrel's (2) fall from where they
            // died; the ship flies up through the drones' and down through the barrel's.
            host.Hold("Left Arrow", 1.5f / 8f);
            host.Hold("Up Arrow", 1f);
            Assert.True(host.RunUntil(() => Score.scores[0] == 900, 2f));
            host.Hold("Right Arrow", 1.5f / 8f);
            host.Hold("Down Arrow", 1f);
            Assert.True(host.RunUntil(() => Score.scores[0] == 1100, 2f));
            // The HUD's count-up ends on the score.
            var ui = InGameUIManager.instance.playerUIs[0].inGameUIScore;
            host.RunSeconds(0.5f);
            Assert.Equal(1100L, ui.Get("displayedScore"));

            // The next checkpoint, reached alive, doubles what was scored since the last one.
            Assert.True(host.RunUntil(() => host.CheckPointIndex == Props, 20f));
            Assert.Equal(2200, Score.scores[0]);
            var crate = Find<Destructible>("Crate");
            Fire(true);
            Assert.True(host.RunUntil(() => !crate.gameObject.activeSelf, 10f));
            Fire(false);
            host.Hold("Up Arrow", 1f);
            Assert.True(host.RunUntil(() => Score.scores[0] == 2600, 2f));
            host.Hold("Down Arrow", 1f);
            ship.Hit(1, HitType.InstaKill, Owner.none);
            Assert.True(host.RunUntil(() => ship.IsAliveAndReady(), 10f));
            Assert.Equal(2200, Score.scores[0]);
            Assert.Equal(0, Score.scoresSinceLastCheckPoint[0]);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void ADestructibleBreaksAndACommutatorOpensItsDoor()
        {
            using var launch = new Launch();
            GameHost host = Start(launch, Props);
            int broken = StatsManager.instance.savedStats.destructilbesKills;
            Transform panel = GameObject.Find("Panel").transform;
            Assert.Equal(Vector3.zero, panel.localPosition);
            // One hit drains back to nothing and not below, so the full burst below still flips the switch.
            var doorSwitch = Find<Commutator>("DoorSwitch");
            doorSwitch.Hit(1, HitType.Shot, Owner.player0);
            host.RunSeconds(2f);
            Assert.Equal(0f, (float)doorSwitch.Get("totalDamages"));
            var crate = Find<Destructible>("Crate");
            Fire(true);
            Assert.True(host.RunUntil(() => !crate.gameObject.activeSelf, 5f));
            Assert.Equal(broken + 1, StatsManager.instance.savedStats.destructilbesKills);
            Fire(false);
            host.Hold("Right Arrow", 2f / 8f);
            Fire(true);
            Assert.True(host.RunUntil(() => Find<Commutator>("DoorSwitch").GetCurrentStat(), 5f));
            Fire(false);
            host.Hold("Left Arrow", 2f / 8f);
            Assert.True(host.RunUntil(() => panel.localPosition == new Vector3(2f, 0f, 0f), 2f));
            Assert.True(host.Ship().isAlive);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void PickingAShipWeaponChangesTheWeaponAndUnlocksTheShipOnce()
        {
            using var launch = new Launch();
            GameHost host = Start(launch, Pickups);
            PlayerManager ship = host.Ship();
            int unlocks = 0;
            NotificationManager.NotifcationEvent count = _ => unlocks++;
            NotificationManager.OnNotification += count;
            void Take<T>(int weapon) where T : CollectableItemBase
            {
                T item = null;
                Assert.True(host.RunUntil(() => (item = Object.FindObjectOfType<T>()) != null, 10f));
                float dx = item.transform.position.x - ship.trsf.position.x;
                host.Hold(dx > 0f ? "Right Arrow" : "Left Arrow", Mathf.Abs(dx) / 8f);
                Assert.True(host.RunUntil(() => ship.currentWeaponIndex == weapon, 10f));
                Assert.StartsWith(MainManager.instance.playerWeaponDatas[weapon].weapon.name, ship.playerWeaponManager.weapon.name);
            }
            try
            {
                Assert.False(SaveManager.instance.progression.ships[1]);
                Take<CollectableItemWeapon>(1);
                Assert.True(SaveManager.instance.progression.ships[1]);
                // The cycling weapon shows the unlocked ships in turn: the ship waits on it until it shows the first one; then,
                // after a death, the ship's weapon is picked again without a second unlock.
                Take<CollectableItemWeaponCycling>(0);
                ship.Hit(1, HitType.InstaKill, Owner.none);
                Assert.True(host.RunUntil(() => ship.IsAliveAndReady(), 10f));
                Take<CollectableItemWeapon>(1);
                host.RunSeconds(0.5f);
            }
            finally { NotificationManager.OnNotification -= count; }
            Assert.Equal(1, unlocks);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
