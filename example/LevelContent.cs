/*
 * Adds four blocks after the level's own, for mobs, hazards, props and pickups, each opened with a
 * checkpoint at -6, and starts a per-frame watcher that prints what happens in them. Shared pooled
 * objects (blast effect, shock wave, bomb, weapon items) and the bouncing bullet are built once
 * into fields by MakeMobPrefabs and reused by later builds, so it has to run before any Add method
 * reads them. Small builders for mob data, mobs, cannons, weapon managers, detectors, drops, rays,
 * props and switches keep the four Add methods short, and each Add method creates its block and
 * checkpoint before filling it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Example.Wiring;

namespace Example
{
    /// <summary>The level's mobs, projectiles, props and pickups (one of each kind), in blocks after the level's own:
    /// mobs (each with its checkpoint), hazards, props, pickups.</summary>
    public partial class GameHost
    {
        /// <summary>The first checkpoint of these blocks (build.CheckPoints index) and, after it, one checkpoint per block.</summary>
        public int MobsCheckPoint { get; private set; }
        /// <summary>
        /// Built together by MakeMobPrefabs and kept for every later build; shockWaveData doubles
        /// as the marker that they exist.
        /// </summary>
        PooledObjectData shockWaveData, bombData, randomWeaponData, cyclingWeaponData, blastFXData;
        ParticleProjectile bouncingBullet;

        partial void AddMobsAndProps(LevelBuild build)
        {
            // Only the first build makes the prefabs; later builds see shockWaveData set and reuse
            // all of them.
            if (shockWaveData == null) MakeMobPrefabs();
            // The drop manager of this build's game is pointed at the shared random weapon item on
            // every build.
            build.Game.dropManager.Set("randomWeapon", randomWeaponData);
            // Read before the four blocks add their checkpoints, so it is the index of the mobs
            // block's checkpoint; the hazards, props and pickups ones follow it in that order, as
            // each Add method calls CheckPoint once.
            MobsCheckPoint = build.CheckPoints.Count;
            AddMobs(build);
            AddHazards(build);
            AddProps(build);
            AddPickups(build);
            // The watcher starts once the blocks exist and is tied to this build's root, whose
            // destruction ends it.
            WatchMobsAndProps(build.Root);
        }

        /// <summary>Prints what the mobs, props and pickups do while the level lives: spawns, culls, breaks, switches, doors,
        /// drops, weapons taken and ships unlocked.</summary>
        void WatchMobsAndProps(Transform root)
        {
            // Last value seen per component, where 0 means destroyed or inactive; only a change in
            // value can print a line.
            var state = new Dictionary<Component, int>();
            // ships stays null until the first check, so unlocks that already exist are not
            // printed, and weapon starts at -1, so the first weapon index is only recorded.
            bool[] ships = null;
            int weapon = -1;
            void Check()
            {
                // Once the build's root is destroyed (Unity's overloaded null check), the handler
                // removes itself from FrameEnded and does nothing more.
                if (root == null) { Engine.FrameEnded -= Check; return; }
                // Checks run on one frame in five, such as frames 5, 10 and 15, and only while a
                // game has started.
                if (Time.frameCount % 5 != 0 || GameManager.instance == null || !GameManager.instance.gameStarted) return;
                void Watch<T>(Func<T, int> value, Func<T, int, string> say) where T : Component
                {
                    // FindObjectsOfType returns only active objects, so the tracked keys are added
                    // back to catch those that went inactive or were destroyed; Distinct stops one
                    // being handled twice, and ToArray takes a copy because state is written
                    // inside the loop.
                    foreach (T c in UnityEngine.Object.FindObjectsOfType<T>().Concat(state.Keys.OfType<T>()).Distinct().ToArray())
                    {
                        // A destroyed or inactive component scores 0 without value being called on
                        // it.
                        int v = c == null || !c.gameObject.activeInHierarchy ? 0 : value(c);
                        // A first sighting always counts as a change, so an active mob found for
                        // the first time prints its spawn line.
                        if (state.TryGetValue(c, out int old) && old == v) continue;
                        state[c] = v;
                        // say is skipped for destroyed components and returns null when a value
                        // should print nothing.
                        string line = c == null ? null : say(c, v);
                        if (line != null) Print(line);
                    }
                }
                string At(Component c) => $"({c.transform.position.x:F1}, {c.transform.position.y:F1})";
                // Mob values are 1 alive, 2 dying and 0 gone; reaching 1 prints a spawn, and
                // reaching 0 prints only when the mob is below y -9.
                Watch<Mob>(m => m.dying ? 2 : 1, (m, v) => v == 1 ? $"mob spawned: {m.name} at {At(m)}" : v == 0 && m.trsf.position.y < -9f ? $"mob left the screen: {m.name}" : null);
                // 1 while currentLife is above 0 and 2 once it is 0 or less, which prints the
                // break.
                Watch<Destructible>(d => (int)d.Get("currentLife") > 0 ? 1 : 2, (d, v) => v == 2 ? $"{d.name} broken at {At(d)}" : null);
                Watch<Commutator>(c => c.GetCurrentStat() ? 2 : 1, (c, v) => v == 2 ? $"{c.name} switched on" : null);
                // 2 when the current state equals onStat; doors print opened, other activables
                // lit.
                Watch<ActivableBase>(a => a.currentStat == a.onStat ? 2 : 1, (a, v) => v == 2 ? $"{a.name} {(a is ActivableDoor ? "opened" : "lit")}" : null);
                // Items and shock waves always score 1 while active, so each prints once every
                // time it becomes active, including a pooled one that comes back after going
                // inactive.
                Watch<CollectableItemBase>(i => 1, (i, v) => v == 1 ? $"{i.name.Replace("(Clone)", "")} appeared at {At(i)}" : null);
                Watch<ShockWaveProjectile>(w => 1, (w, v) => v == 1 ? $"shock wave at {At(w)}" : null);
                PlayerManager ship = GameManager.instance.playersManager.players.FirstOrDefault();
                // Only the first player's ship is watched; a change of its weapon index prints,
                // except for the very first reading.
                if (ship != null && ship.currentWeaponIndex != weapon)
                {
                    if (weapon >= 0) Print($"player 1 took ship {ship.currentWeaponIndex}'s weapon");
                    weapon = ship.currentWeaponIndex;
                }
                bool[] now = SaveManager.instance.progression.ships;
                for (int i = 0; ships != null && i < now.Length; i++) if (now[i] && !ships[i]) Print($"ship {i} unlocked");
                // Cloned so the next check compares against this check's values even if the save's
                // array is changed in place.
                ships = (bool[])now.Clone();
            }
            // Each call adds its own handler, which stays subscribed until its root is gone.
            Engine.FrameEnded += Check;
        }

        void MakeMobPrefabs()
        {
            // One effect pool serves as destroy, impact and switch effect for the pieces below;
            // each effect's timer is 0.5.
            blastFXData = Pooled<PooledObject>("BlastFX", 4, p => p.Set("timer", 0.5f));
            // A ring of 16 points (radius 1) scaled by the wave's range.
            var wave = Asset<ShockWaveProjectileData>("ShockWave");
            // Angles step by π/8, that is 22.5 degrees, over 16 points: point 0 is (1, 0), point 4
            // is (0, 1) and point 8 is (-1, 0).
            wave.points = Enumerable.Range(0, 16).Select(i => new Vector3(Mathf.Cos(i * Mathf.PI / 8f), Mathf.Sin(i * Mathf.PI / 8f), 0f)).ToArray();
            wave.width = 0.2f;
            wave.material = new Material(Shader.Find("ShockWave"));
            // The wave hurts both players and mobs, doing 1 damage over a range of 2.5 within a
            // duration of 1.
            wave.hitLayerMask = Mask(PlayerLayer, MobLayer);
            wave.damages = 1;
            wave.range = 2.5f;
            wave.duration = 1f;
            wave.movementCurve = Linear();
            wave.widthCurve = AnimationCurve.Constant(0f, 1f, 1f);
            wave.subscribeToOnDestroyProjectilesEvent = true;
            shockWaveData = Pooled<PooledObject>("ShockWave", 3, p => { p.gameObject.Add<MeshFilter>(); p.gameObject.Add<MeshRenderer>(); p.gameObject.Add<ShockWaveProjectile>().Set("data", wave); });
            var bomb = Asset<AoeDamagesData>("Bomb");
            bomb.hitType = HitType.Aoe;
            bomb.damages = 1;
            bomb.range = 1.5f;
            bomb.layerMask = Mask(PlayerLayer);
            bomb.delay = 0.5f;
            // Bombs are pooled objects that move with the level and carry an automatic area hit on
            // players only, with range 1.5 and a delay value of 0.5.
            bombData = Pooled<PooledObjectMoveWithLevel>("Bomb", 4, p => { p.Set("timer", 1f); p.gameObject.Add<AoeDamagesAutomatic>().Set("data", bomb); });
            // One pooled item of each kind: the random weapon item also gives a score of 5, and
            // the cycling one has a cycle time of 1 and checks overlap with players only.
            randomWeaponData = Pooled<CollectableItemRandomWeapon>("RandomWeaponItem", 1, item => Collectable(item).Set("score", 5));
            cyclingWeaponData = Pooled<CollectableItemWeaponCycling>("CyclingWeaponItem", 1, item => Collectable(item).Set("cycleTime", 1f)
                .Set("overlapCheckLayerMask", (LayerMask)Mask(PlayerLayer)).Set("cycleParticleSystems", new[] { Node<ParticleSystem>("Cycle", item.transform) }));
            // A bullet that bounces off walls as a second bullet (reflected).
            GameObject bouncing = Bullet("BouncingBullet", Mask(PlayerLayer, CatcherLayer), Mask(PlayerLayer, CatcherLayer, WallLayer), 5f).gameObject;
            // The bullet stays inactive while its projectile component is swapped, so Awake of the
            // added component runs only on reactivation below, with its fields already set.
            bouncing.SetActive(false);
            var projectile = bouncing.GetComponent<ParticleProjectile>();
            // It steers toward the nearest ship, drifts with the level and bursts at the end of its life.
            var data = (ParticleProjectileData)projectile.Get("data");
            // These settings go on the data object itself, which the added secondary component
            // receives too, so they hold for it as well.
            data.followTarget = true;
            data.followSpeed = 0.5f;
            data.moveWithLevel = true;
            data.lifeEndCallBack = true;
            data.destroyFX = blastFXData;
            var secondary = Asset<ParticleProjectileSecondaryData>("Bounce");
            secondary.bounceLayerMask = Mask(WallLayer);
            // Hits on walls emit one mobBullet each with the reflect bounce type.
            secondary.bounceType = BounceType.refect;
            secondary.emitCount = 1;
            secondary.secondaryParticleProjectile = mobBullet;
            // The secondary component takes over the original's data, particle system and rotation
            // offset before the original is removed.
            bouncing.Add<ParticleProjectileSecondary>().Set("data", projectile.Get("data")).Set("pSystem", projectile.Get("pSystem"))
                .Set("rotationOffset", projectile.Get("rotationOffset")).Set("secondaryData", secondary);
            // DestroyImmediate instead of Destroy, which waits until the end of the frame and
            // would leave the original for the GetComponent below to find.
            UnityEngine.Object.DestroyImmediate(projectile);
            bouncing.SetActive(true);
            bouncingBullet = bouncing.GetComponent<ParticleProjectile>();
        }

        MobData MobData(string name, int life, float speed, Action<MobData> setup = null)
        {
            // Defaults for every mob in these blocks; setup runs after them, so it can change any
            // of them.
            var data = Asset<MobData>(name).Set("startLifeBase", life).Set("destroyFX", destroyFXData).Set("changeSpeedWithDifficulty", true);
            data.spawnAnimationDuration = 0.2f;
            data.activationDelayBase = 0.2f;
            data.deathAnimationDuration = 0.3f;
            data.speedBase = speed;
            data.accelerationTimeBase = 0.5f;
            data.isAffectedByLevelSpeed = true;
            data.deactivatorMask = Mask(DeactivatorLayer);
            data.lookAtSpeed = 3f;
            setup?.Invoke(data);
            return data;
        }

        /// <summary>A mob as the editor builds one: body, trigger collider, Mob, its movement and hit components (on the
        /// same object), weapons under a child, and a sprite.</summary>
        Mob Mob<TMove, THit>(string name, Transform spawner, Vector3 position, MobData data, float angle = 180f) where TMove : MobComponent where THit : MobHit
        {
            // The mob sits on MobLayer under its spawner, at a local position and a z rotation
            // that defaults to 180.
            GameObject go = Layer(Make(name, spawner), MobLayer);
            go.transform.localPosition = position;
            go.transform.localRotation = Quaternion.Euler(0f, 0f, angle);
            // Kinematic, so forces and collisions do not move the body.
            go.Add<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            var collider = go.Add<CircleCollider2D>();
            collider.radius = 0.4f;
            collider.isTrigger = true;
            var mob = go.Add<Mob>();
            // The movement component is not stored on the Mob; callers fetch it with GetComponent
            // to tune it.
            go.Add<TMove>();
            mob.data = data;
            mob.mobHit = go.Add<THit>();
            mob.coll2D = collider;
            mob.Set("spriteRenderers", new[] { go.Add<SpriteRenderer>() });
            return mob;
        }

        /// <summary>
        /// The default y of -0.5 puts the cannon half a unit below its parent's origin in local
        /// space.
        /// </summary>
        static Transform Cannon(Transform parent, string name, float y = -0.5f)
        {
            Transform cannon = Node(name, parent).transform;
            cannon.localPosition = new Vector3(0f, y, 0f);
            return cannon;
        }

        T Weapons<T>(Mob mob, params BaseWeapon[] weapons) where T : MobWeaponManagerBase
        {
            // The manager is also stored as the mob's weapon manager, and it is returned so the
            // escort can hand it to its step-rotating cannon.
            var manager = mob.gameObject.Add<T>().Set("weapons", weapons);
            mob.mobWeaponManagerBase = manager;
            return manager;
        }

        T Detector<T>(Mob mob, float halfAngle = 0f) where T : MobPlayerDetector
        {
            var detector = mob.gameObject.Add<T>().Set("setUpVector", true);
            // halfAngle applies only to limited-angle detectors and is ignored for the others; the
            // hunter passes 60.
            if (detector is MobPlayerDetectorLimitedAngle) detector.Set("halfSightAngle", halfAngle);
            mob.mobPlayerDetector = detector;
            return detector;
        }

        static CollectableDropData Drop(string name, float factor) { var d = Asset<CollectableDropData>(name); d.randomWeaponFactor = factor; return d; }

        /// <summary>
        /// Builds a ray weapon whose cannon is turned 180 degrees; the beam does 1 damage every 0.1
        /// while held for 1, passes through, is blocked by blockingMask and shows the blast effect
        /// on impact, and rate becomes the weapon's base shoot rate.
        /// </summary>
        RayWeapon Ray(Transform parent, string name, float range, float width, int damageMask, int blockingMask, float rate)
        {
            var data = Asset<RayProjectileData>(name);
            data.hitType = HitType.Shot;
            data.damages = 1;
            data.damagesFrequency = 0.1f;
            data.range = range;
            data.width = width;
            data.holdDuration = 1f;
            data.startShootDurtation = 0.2f;
            data.endShootDurtation = 0.6f;
            data.passThrough = true;
            data.damageLayerMask = damageMask;
            data.blockingLayerMask = blockingMask;
            data.impactFX = blastFXData;
            GameObject weapon = Node(name, parent);
            Transform cannon = Cannon(weapon.transform, "Cannon", 0f);
            cannon.localRotation = Quaternion.Euler(0f, 0f, 180f);
            cannon.gameObject.Add<MeshRenderer>();
            cannon.gameObject.Add<RayProjectile>().Set("data", data).Set("soundData", Sound(name + " beam"));
            return weapon.Add<RayWeapon>().Set("cannons", new[] { cannon }).Set("shootRateBase", rate);
        }

        /// <summary>Mobs: a hunter (keeps its distance, looks in a cone, fires with sound from an oscillating cannon, glitched
        /// hits, a drop), then waves: a glitching bomber (oscillates, drops bombs over distance from a spinning hatch, explodes
        /// (AOE) and hurts on contact), then a beamer (linear, ray) with a linked escort (bouncing bullets from a cannon turning by steps) and a
        /// chaser (follows its look); from Expert up they leave suicide bullets.</summary>
        void AddMobs(LevelBuild build)
        {
            LevelBlock block = build.Block();
            // The block's checkpoint is placed before anything else in the block.
            build.CheckPoint(block, -6f);
            var spawner = Node<MobSpawner>("HunterSpawner", block.layer1).Set("triggerPosition", 7f);
            spawner.transform.localPosition = new Vector3(0f, 4f, 0f);
            // The hunter turns toward the player, detects within 8 and at any range after
            // activation, may turn during a blast and resets its direction when it loses track.
            var hunterData = MobData("Hunter", 6, 2f, d => { d.setDirectionTowardsPlayer = true; d.detectionRange = 8f; d.infinitDetectionRangeAfterActivation = true; d.canTurnDuringBlast = true; d.resetDirectionWhenLoseTrack = true; });
            var hunter = Mob<MobMovementFollowDirectionKeepDistance, MobHitGlitched>("Hunter", spawner.transform, Vector3.zero, hunterData);
            // sqrDistance is squared: 36 keeps the hunter about 6 units away.
            hunter.GetComponent<MobMovementFollowDirectionKeepDistance>().Set("sqrDistance", 36f);
            hunter.GetComponent<MobHitGlitched>().Set("hitParticleProjectile", mobBullet).Set("hitProjectilesCount", 1);
            Detector<MobPlayerDetectorLimitedAngle>(hunter, 60f);
            Transform cannon = Cannon(hunter.transform, "Cannon");
            // The cannon swings around z with amplitude 15 and frequency 3.
            cannon.gameObject.Add<MobCannonMovementOscillation>().Set("amplitudes", new Vector3(0f, 0f, 15f)).Set("frequency", 3f);
            Weapons<MobWeaponManagerAutoFire>(hunter, cannon.gameObject.Add<MobParticleWeaponWithSound>().Set("cannons", new[] { cannon }).Set("shootRateBase", 1f)
                .Set("bulletsPerShot", 1).Set("particleProjectile", mobBullet).Set("minimumShootRate", 0.3f).Set("soundData", Sound("hunter shot")));
            hunter.collectableDropData = Drop("HunterDrop", 150f);
            hunter.gameObject.SetActive(true);

            // Waves start at trigger position 2 with 0.5 between waves; the level speed values
            // around them are 1 at the start and 2 at the end, each with a duration of 1.
            var waves = Node<MobSpawnerWaves>("Waves", block.layer1).Set("triggerPosition", 2f).Set("delayBetweenWaves", 0.5f)
                .Set("startLevelSpeed", 1f).Set("startLevelSpeedDuration", 1f).Set("endLevelSpeed", 2f).Set("endLevelSpeedDuration", 1f);
            waves.transform.localPosition = new Vector3(0f, 6f, 0f);
            MobSpawner Wave(string name, float x, float y)
            {
                // automatic is off for each wave spawner, and activations within one are 0.3
                // apart.
                var s = Node<MobSpawner>(name, waves.transform).Set("automatic", false).Set("delayBetweenActivations", 0.3f);
                s.transform.localPosition = new Vector3(x, y, 0f);
                return s;
            }
            // Wave1 at (-3, 0) holds the bomber; Wave2 at (3, 5) holds the beamer, the escort and
            // the chaser.
            MobSpawner first = Wave("Wave1", -3f, 0f), second = Wave("Wave2", 3f, 5f);

            var bomber = Mob<MobMovementOscillation, MobHitAOE>("Bomber", first.transform, Vector3.zero, MobData("Bomber", 2, 2f));
            var oscillation = bomber.GetComponent<MobMovementOscillation>();
            // Oscillates with amplitude 1 on x and z, at speed 2 on x only.
            oscillation.oscillationAmplitudes = new Vector3(1f, 0f, 1f);
            oscillation.oscillationSpeeds = new Vector2(2f, 0f);
            // Glitch jumps of 1, checked against walls with radius 0.4, at frequency 0.05 on both
            // axes.
            var glitch = Asset<MobGlitchedMovementData>("Glitch");
            glitch.collisionMask = Mask(WallLayer);
            glitch.checkOverlapRadius = 0.4f;
            glitch.distance = 1f;
            glitch.frequency = new Vector2(0.05f, 0.05f);
            bomber.gameObject.Add<MobGlitchedMovement>().Set("data", glitch);
            var blast = Asset<AoeDamagesData>("BomberBlast");
            blast.hitType = HitType.Aoe;
            blast.damages = 1;
            blast.range = 2f;
            blast.layerMask = Mask(PlayerLayer, MobLayer);
            // The bomber's area blast, range 2, hits both players and mobs.
            bomber.GetComponent<MobHitAOE>().Set("aoeDamages", Node<AoeDamages>("Blast", bomber.transform).Set("data", blast));
            var contact = Asset<MobCollisionDamageData>("BomberContact");
            contact.hitCollisionMask = Mask(PlayerLayer);
            contact.hitCollisionDamages = 1;
            // Touching a player does 1 damage.
            bomber.gameObject.Add<MobCollisionDamage>().Set("data", contact);
            Transform hatch = Cannon(bomber.transform, "Hatch");
            hatch.gameObject.Add<MobCannonMovementRotation>().Set("rotationSpeed", 180f);
            // The hatch spins at 180 and drops a bomb for every 2 of distance, the first after
            // 1.5.
            Weapons<MobWeaponManagerFireOverDistance>(bomber, hatch.gameObject.Add<SpawnerWeaponWithSound>().Set("cannons", new[] { hatch }).Set("pooledObjectData", bombData)
                .Set("soundData", Sound("bomb drop"))).Set("shootOverDistance", 2f).Set("initialDistance", 1.5f);
            bomber.gameObject.SetActive(true);

            var beamerData = MobData("Beamer", 3, 0.5f);
            var beamer = Mob<MobMovementLinear, MobHit>("Beamer", second.transform, Vector3.zero, beamerData);
            Detector<MobPlayerDetector>(beamer);
            beamerData.detectionRange = -1f;
            beamerData.awakeOnDetection = true;
            // A slow linear mover with 3 life and speed 0.5; its ray reaches 12, hurts players, is
            // stopped by walls and fires at base rate 3.
            var ray = Ray(beamer.transform, "BeamerRay", 12f, 0.3f, Mask(PlayerLayer), Mask(WallLayer), 3f);
            Weapons<MobWeaponManagerAutoFire>(beamer, ray);
            beamer.gameObject.SetActive(true);

            // The escort sits at (1.5, 0.5) beside the beamer in Wave2, has speed 0 and faces its
            // velocity; it follows the beamer with smoothing 10 and has a destroy delay of 0.5.
            var escort = Mob<MobMovementLinked, MobHit>("Escort", second.transform, new Vector3(1.5f, 0.5f, 0f), MobData("Escort", 2, 0f, d => d.setDirectionTowardVelocity = true));
            escort.GetComponent<MobMovementLinked>().Set("mobLinked", beamer).Set("mobLinkedRgdBody", beamer.GetComponent<Rigidbody2D>()).Set("smoothingPosition", 10f)
                .Set("smoothingRotation", 10f).Set("delayBeforeDestroy", 0.5f);
            Transform escortCannon = Cannon(escort.transform, "Cannon");
            var escortWeapons = Weapons<MobWeaponManagerAutoFire>(escort, escortCannon.gameObject.Add<MobParticleWeapon>().Set("cannons", new[] { escortCannon }).Set("shootRateBase", 2f)
                .Set("bulletsPerShot", 1).Set("particleProjectile", bouncingBullet).Set("minimumShootRate", 2f));
            // The cannon turns in 45 degree steps, with 0.5 of shooting, 0.5 of waiting and 0.3 of
            // turning, and gets the escort's weapon manager.
            escortCannon.gameObject.Add<MobCannonMovementStepRotation>().Set("stepAngle", 45f).Set("shootDuration", 0.5f).Set("delayDuration", 0.5f).Set("rotationDuration", 0.3f)
                .Set("mobWeaponManagerBase", escortWeapons);
            escort.gameObject.SetActive(true);

            // The chaser heads for the player within 6 and stops moving when it loses track.
            var chaser = Mob<MobMovementFollowDirection, MobHit>("Chaser", second.transform, new Vector3(-3f, 1f, 0f), MobData("Chaser", 1, 1f, d => { d.setDirectionTowardsPlayer = true; d.detectionRange = 6f; d.stopMovingWhenLoseTrack = true; }));
            Detector<MobPlayerDetector>(chaser);
            chaser.gameObject.SetActive(true);

            // Wave 1 has no delays and wave 2 one delay of 0.2; both are at Easy difficulty.
            waves.Set("mobWaves", new[] { new MobWaves { mobSpawners = new[] { first }, delays = new float[0], difficulty = Difficulty.Easy },
                new MobWaves { mobSpawners = new[] { second }, delays = new[] { 0.2f }, difficulty = Difficulty.Easy } });
        }

        /// <summary>Hazards across the ship's way: a beam turret (left), a shock-wave turret that fires at a ship near it
        /// (right), an exploding barrel (AOE) beside two drones (middle), a crate behind the shock-wave turret, a damaging zone that slides in on a trigger.</summary>
        void AddHazards(LevelBuild build)
        {
            LevelBlock block = build.Block();
            build.CheckPoint(block, -6f);
            // Beam turret at (-3, 7) with a ray of length 20 against players, stopped by walls, at
            // base rate 0.5.
            var beam = Node<EnvironmentWeapon>("BeamTurret", block.layer1);
            beam.transform.localPosition = new Vector3(-3f, 7f, 0f);
            beam.Set("weapon", Ray(beam.transform, "TurretRay", 20f, 0.3f, Mask(PlayerLayer), Mask(WallLayer), 0.5f));

            var waveTurret = Node<EnvironmentWeaponShootTowardPlayer>("ShockWaveTurret", block.layer1);
            waveTurret.transform.localPosition = new Vector3(3.5f, 2f, 0f);
            Transform look = Node("Look", waveTurret.transform).transform;
            // The turret aims its Look child and fires shock waves from the pool at a ship within
            // 6, at Easy difficulty and base rate 1.5.
            waveTurret.Set("lookTransform", look).Set("range", 6f).Set("difficulty", Difficulty.Easy)
                .Set("weapon", look.gameObject.Add<SpawnerWeapon>().Set("cannons", new[] { look }).Set("pooledObjectData", shockWaveData).Set("shootRateBase", 1.5f));

            // A crate behind the shock-wave turret, in the waves' reach.
            var crateData = Asset<DestructibleData>("WaveCrate").Set("destroyFX", blastFXData);
            crateData.startLife = 3;
            crateData.deathAnimationDuration = 0.3f;
            // The crate sits 1.5 above the turret at (3.5, 2), inside the wave's range of 2.5.
            Prop<Destructible>("WaveCrate", block.layer1, new Vector3(3.5f, 3.5f, 0f), crateData).gameObject.SetActive(true);

            var barrelData = Asset<DestructibleData>("Barrel").Set("destroyFX", blastFXData);
            barrelData.startLife = 3;
            barrelData.score = 2;
            barrelData.deathAnimationDuration = 0.3f;
            var barrel = Prop<DestructibleAOE>("Barrel", block.layer1, new Vector3(0f, 2f, 0f), barrelData);
            var blast = Asset<AoeDamagesData>("BarrelBlast");
            blast.hitType = HitType.Aoe;
            // The barrel's blast does 5 damage to mobs and players within 2.
            blast.damages = 5;
            blast.range = 2f;
            blast.layerMask = Mask(MobLayer, PlayerLayer);
            barrel.Set("aoeDamages", Node<AoeDamages>("Blast", barrel.transform).Set("data", blast));
            var spawner = Node<MobSpawner>("BarrelDronesSpawner", block.layer1).Set("triggerPosition", 7f);
            spawner.transform.localPosition = new Vector3(0f, 2f, 0f);
            var droneData = MobData("BarrelDrone", 3, 0f);
            // The spawner shares the barrel's position, so the two drones are 1.5 left of it at
            // distances 1.5 and about 1.7, both inside the blast's 2; they share one data with
            // speed 0.
            foreach (float y in new[] { 0f, 0.8f }) Mob<MobMovementBase, MobHit>("BarrelDrone", spawner.transform, new Vector3(-1.5f, y, 0f), droneData).gameObject.SetActive(true);
            barrel.gameObject.SetActive(true);

            // A zone sliding in from the right edge when its trigger line is reached, hurting what stays in it.
            var zone = Node("DamagingZone", block.layer1);
            zone.transform.localPosition = new Vector3(5f, 6f, 0f);
            var box = zone.Add<BoxCollider2D>();
            box.size = new Vector2(1f, 2f);
            box.isTrigger = true;
            var trigger = zone.Add<DamagingTrigger>().Set("layerMask", (LayerMask)Mask(PlayerLayer)).Set("coolDownDuration", 0.5f);
            // Moves along x with a multiplier of -1 at speed 1, leftward from x 5.
            var moving = zone.Add<MovingObject>().Set("translateX", true).Set("translateXCurve", Linear()).Set("translateXMultiplier", -1f).Set("translateXSpeed", 1f);
            // At trigger position 0 the line starts both the movement and the damage trigger,
            // which hurts players with a 0.5 cool down.
            var line = Node<LevelComponentTrigger>("ZoneTrigger", block.layer1).Set("triggerPosition", 0f).Set("levelComponents", new LevelComponent[] { moving, trigger });
            line.transform.localPosition = new Vector3(0f, 6f, 0f);
        }

        T Prop<T>(string name, Transform parent, Vector3 position, DestructibleData data) where T : Destructible
        {
            // Props share the mobs' layer and a 1 by 1 trigger box, and take their data object as
            // given, so props built from one data share it.
            GameObject go = Layer(Make(name, parent), MobLayer);
            go.transform.localPosition = position;
            go.Add<SpriteRenderer>();
            var box = go.Add<BoxCollider2D>();
            box.size = new Vector2(1f, 1f);
            box.isTrigger = true;
            return go.Add<T>().Set("data", data);
        }

        /// <summary>Props: a crate (destructible), a crate with a drop, a switch (or) that opens a door, a switch (swap) that
        /// lights a hit zone, a wall pushed by a trigger (movable), a rotating gun at the edge (environment weapon), debris and
        /// dust scrolling with the level, the background changer.</summary>
        void AddProps(LevelBuild build)
        {
            LevelBlock block = build.Block();
            build.CheckPoint(block, -6f);
            var crateData = Asset<DestructibleData>("Crate").Set("destroyFX", blastFXData);
            crateData.startLife = 3;
            crateData.score = 4;
            crateData.deathAnimationDuration = 0.3f;
            Prop<Destructible>("Crate", block.layer1, new Vector3(0f, -1f, 0f), crateData).gameObject.SetActive(true);
            // The drop crate reuses crateData, so both crates have life 3 and score 4; it adds a
            // drop with factor 150.
            Prop<DestructibleCollectable>("DropCrate", block.layer1, new Vector3(-4f, 0f, 0f), crateData).Set("collectableDropData", Drop("CrateDrop", 150f)).gameObject.SetActive(true);

            GameObject door = Node("Door", block.layer1);
            door.transform.localPosition = new Vector3(4.5f, 3f, 0f);
            // Only the panel is on the wall layer, with a 1 by 2 collider; opening slides it from
            // (0, 0) to (2, 0) locally over 0.5.
            Transform panel = Layer(Node("Panel", door.transform), WallLayer).transform;
            panel.gameObject.Add<BoxCollider2D>().size = new Vector2(1f, 2f);
            var activableDoor = door.Add<ActivableDoor>().Set("animatedTransforms", new[] { new ActivableDoor.AnimatedTransform { transform = panel, closedPosition = Vector2.zero, openPosition = new Vector2(2f, 0f) } })
                .Set("animationDuration", 0.5f).Set("animationCurve", Linear()).Set("stackableShakeData", Shake("DoorShake")).Set("startSound", Sound("door start"))
                .Set("loopSound", Sound("door loop")).Set("loopSoundPitchCurve", Linear()).Set("endSound", Sound("door end"));
            // The watcher reports the door opened when its current state equals this onStat.
            activableDoor.onStat = true;
            // An or switch at (2, 3), 2.5 left of the door, drives it.
            Commutator("DoorSwitch", block.layer1, new Vector3(2f, 3f, 0f), ActivationType.or, activableDoor);

            GameObject zone = Node("HitZone", block.layer1);
            zone.transform.localPosition = new Vector3(-3f, 5f, 0f);
            var hitZone = zone.Add<ActivableHitZone>().Set("spriteRenderers", new[] { Node<SpriteRenderer>("Zone", zone.transform) }).Set("animationDuration", 0.3f)
                .Set("OnSound", Sound("zone on")).Set("OffSound", Sound("zone off")).Set("OnColor", Color.red).Set("OffColor", Color.clear);
            hitZone.onStat = true;
            // A swap switch at (-3, 3), 2 below the zone, drives the hit zone, which shows red
            // when on and clear when off.
            Commutator("ZoneSwitch", block.layer1, new Vector3(-3f, 3f, 0f), ActivationType.swap, hitZone);

            GameObject wall = Layer(Node("SlidingWall", block.layer1), WallLayer);
            wall.transform.localPosition = new Vector3(-6f, 6f, 0f);
            wall.Add<BoxCollider2D>().size = new Vector2(1f, 1f);
            // MovableObjectElement is a nonpublic nested type, so the one-slot array and its
            // element are made through reflection; the array is stored first and its slot filled
            // after, which the stored field sees because arrays are shared by reference.
            var movable = wall.Add<MovableObject>().Set("movableObjectElements", Array.CreateInstance(typeof(MovableObject).GetNestedType("MovableObjectElement", System.Reflection.BindingFlags.NonPublic), 1))
                .Set("curve", Linear()).Set("speed", 1f).Set("startSound", Sound("wall start")).Set("loopSound", Sound("wall loop")).Set("loopSoundPitchCurve", Linear()).Set("endSound", Sound("wall end"));
            var element = Activator.CreateInstance(typeof(MovableObject).GetNestedType("MovableObjectElement", System.Reflection.BindingFlags.NonPublic));
            // The wall starts at (-6, 6) and ends at (-5, 6), one unit to the right.
            element.Set("trsf", wall.transform).Set("endLocalPosition", new Vector3(-5f, 6f, 0f));
            ((Array)movable.Get("movableObjectElements")).SetValue(element, 0);
            // The trigger at position 4 sets the wall moving.
            var push = Node<LevelComponentTrigger>("WallTrigger", block.layer1).Set("triggerPosition", 4f).Set("levelComponents", new LevelComponent[] { movable });
            push.transform.localPosition = new Vector3(0f, 6f, 0f);

            var gun = Node<EnvironmentWeapon>("EdgeGun", block.layer1).Set("difficulty", Difficulty.Easy);
            gun.transform.localPosition = new Vector3(-5f, 7f, 0f);
            Transform cannon = Cannon(gun.transform, "Cannon");
            cannon.localRotation = Quaternion.Euler(0f, 0f, 180f);
            // Edge gun at (-5, 7) firing mobBullet from its cannon turned 180 degrees, one bullet
            // per shot at base rate 1, at Easy difficulty.
            gun.Set("weapon", cannon.gameObject.Add<ParticleWeapon>().Set("cannons", new[] { cannon }).Set("shootRateBase", 1f).Set("bulletsPerShot", 1).Set("particleProjectile", mobBullet));

            Node("Debris", block.layer1).Add<MoveObjectWithLevel>().transform.localPosition = new Vector3(5f, 0f, 0f);
            var dust = Make("Dust", block.layer1);
            dust.Add<ParticleSystemMoveWithLevel>().Set("pSystem", dust.Add<ParticleSystem>());
            dust.SetActive(true);

            // Only a level without a background changer gets this one; an existing one is kept.
            if (build.Level.levelBackgroundChanger == null)
            {
                var changer = Make<LevelBackgroundChanger>("BackgroundChanger", build.Root);
                // Eight sprite renderers, suffixed 1 and 2 (bgOpaqueOn1, bgOpaqueOn2 and so on),
                // then six fields that each get their own material with the Background shader.
                foreach (string f in new[] { "bgOpaqueOn", "bgTransparentOn", "bgOpaqueOff", "bgTransparentOff" })
                    for (int i = 1; i <= 2; i++) changer.Set(f + i, Node<SpriteRenderer>(f + i, changer.transform));
                foreach (string f in new[] { "materialTransparent1", "materialTranparentGlobalAlpha1", "materialOpaque2", "materialTransparent2", "materialOpaqueGlobalAlpha2", "materialTranparentGlobalAlpha2" })
                    changer.Set(f, new Material(Shader.Find("Background")));
                changer.gameObject.SetActive(true);
                build.Level.levelBackgroundChanger = changer;
            }
        }

        Commutator Commutator(string name, Transform parent, Vector3 position, ActivationType type, ActivableBase target)
        {
            // Each switch gets its own data asset with activation damage base 3, the blast effect
            // for on and off, green when on and red when off, and it starts activated.
            var data = Asset<CommutatorData>(name).Set("activationDamagesBase", 3).Set("FXOn", blastFXData).Set("FXOff", blastFXData);
            data.activationType = type;
            data.startActivated = true;
            data.deactivationSpeed = 1f;
            data.waitAfterAnimation = 0.3f;
            data.onColor = Color.green;
            data.offColor = Color.red;
            data.glowColorMultiplier = 2f;
            data.moveSound = Sound(name + " move");
            // The switch slides in its socket between data.offPosition and data.onPosition; shots land on its collider.
            GameObject socket = Node(name + "Socket", parent);
            socket.transform.localPosition = position;
            // The head on the mob layer carries the 0.5 collider, the Commutator and its light and
            // glow sprites, while the socket holds the single on-link; there are no off-links.
            GameObject head = Layer(Make(name, socket.transform), MobLayer);
            var collider = head.Add<CircleCollider2D>();
            collider.radius = 0.5f;
            collider.isTrigger = true;
            var commutator = head.Add<Commutator>();
            commutator.Set("data", data).Set("activableBases", new[] { target }).Set("commutatorTransform", head.transform).Set("commutatorCollider", collider)
                .Set("lightSprite", Node<SpriteRenderer>("Light", head.transform)).Set("glowSprite", Node<SpriteRenderer>("Glow", head.transform))
                .Set("linksOn", new[] { Node("LinkOn", socket.transform) }).Set("linksOff", new GameObject[0]);
            head.SetActive(true);
            return commutator;
        }

        /// <summary>Pickups: a ship's weapon, then a weapon cycling through the unlocked ships (the shield and the random
        /// weapon are the drop manager's drops).</summary>
        void AddPickups(LevelBuild build)
        {
            LevelBlock block = build.Block();
            build.CheckPoint(block, -6f);
            // The weapon item spawner at (2, 0) triggers at 6, and the cycling one at (-2, 6)
            // triggers at 4 with the shared cycling item from MakeMobPrefabs.
            var weapon = Node<WeaponSpawner>("WeaponSpawner", block.layer1).Set("triggerPosition", 6f).Set("data", weaponItemData);
            weapon.transform.localPosition = new Vector3(2f, 0f, 0f);
            var cycling = Node<WeaponSpawner>("CyclingWeaponSpawner", block.layer1).Set("triggerPosition", 4f).Set("data", cyclingWeaponData);
            cycling.transform.localPosition = new Vector3(-2f, 6f, 0f);
        }
    }
}
