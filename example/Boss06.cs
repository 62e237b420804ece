/*
 * Builds Boss06's three phases, its end cinematic and a placeholder filler used throughout. Each
 * phase is built from its own components plus parts mirrored per layer (one set at the origin, one
 * at Layer2Offset), then passed through Part for life, destruction data and drop. After that,
 * every BossPartHit collider under phases 0 and 1 is pointed at its phase and the phase object is
 * activated. Nested types that are not public are created and filled through reflection. After
 * BossFight04To06 returns the manager, its music list is replaced with two entries, and the
 * cinematic is stored on the level last.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using static Example.Wiring;

namespace Example
{
    /// <summary>Boss06 on Level6 and its end cinematic: each phase's parts mirrored on both layers ("On" at x 0,
    /// "Off" at the layer-2 offset), in the fewest objects the scripts need; the many sounds, shakes, curves, effects and
    /// timings nothing here looks at are plain placeholders (Placeholders).</summary>
    public partial class GameHost
    {
        void AddBoss06(LevelBuild build)
        {
            var boss = Make<Boss06>("Boss06", build.Root);
            Transform t = boss.transform;
            // Creates a named node under parent at a local position and returns its transform.
            Transform Child(string name, Transform parent, Vector3 at) { Transform c = Node(name, parent).transform; c.localPosition = at; return c; }
            // A core's collider passes its hits to its phase (BossPartHit), set once the phase is made.
            Collider2D Box(Transform parent, string name, Vector3 at, float size)
            {
                GameObject body = BossBody(name, parent, at, new Vector2(size, size));
                body.Add<BossPartHit>();
                return body.GetComponent<BoxCollider2D>();
            }
            // Each call makes its own Mesh and its own Material from the BigLaser shader, so no
            // two lasers share mesh or material. Unlike Boss05's filter, this one leaves
            // useTriggers at its default and masks only the player layer.
            Boss06BigLaser Laser(string name, Transform parent)
            {
                GameObject go = Node(name, parent);
                GameObject mesh = Node("Mesh", go.transform);
                mesh.Add<MeshFilter>().mesh = new Mesh();
                var renderer = mesh.Add<MeshRenderer>();
                renderer.sharedMaterial = new Material(Shader.Find("BigLaser"));
                var filter = new ContactFilter2D();
                filter.SetLayerMask(Mask(PlayerLayer));
                return Placeholders(go.Add<Boss06BigLaser>().Set("laserRenderer", renderer).Set("polygonCollider2D", go.Add<PolygonCollider2D>())
                    .Set("loadFX", new ParticleSystem[0]).Set("shootFX", new ParticleSystem[0]).Set("contactFilter", filter).Set("distance", 15f)
                    .Set("widthMultiplier1", 0.5f).Set("widthMultiplier2", 1f).Set("activateColliderTime", 0.5f).Set("stopColliderTime", 0.5f));
            }
            // Two spawn points at x -2 and 2, y 2, form a single group.
            Boss06MobSpawner MobSpawner(string name, Transform parent)
            {
                var spawner = Node<Boss06MobSpawner>(name, parent);
                Transform[] at = { Child("Spawn0", spawner.transform, new Vector3(-2f, 2f, 0f)), Child("Spawn1", spawner.transform, new Vector3(2f, 2f, 0f)) };
                // TransformGroup is a non-public nested type, so it is created through Activator;
                // the field needs an array of that exact element type, which Array.CreateInstance
                // provides where an object array would not be assignable.
                var group = Activator.CreateInstance(typeof(Boss06MobSpawner).GetNestedType("TransformGroup", BindingFlags.NonPublic)).Set("transforms", at);
                var groups = Array.CreateInstance(group.GetType(), 1);
                groups.SetValue(group, 0);
                // The mobs come from MineData(), which caches its result in mineData, so every
                // spawner here shares the same pooled Mine data as Boss01.
                return Placeholders(spawner.Set("mobs", MineData()).Set("transformGroups", groups).Set("durationBetwweenSpawns", 0.3f));
            }
            // Overwrites any life, destruction data, damaged effects and spawn duration set
            // earlier: a destruction worth 5000 with 3 explosions named after the part, no damaged
            // effects, a drop and a 0.5 s spawn; Placeholders then fills what is left.
            void Part(BossPartBase part, int life) => Placeholders(part.Set("life", life).Set("bossDestructionDatas", new[] { BossDestruction(part.name + "Destruction", 5000, 3) })
                .Set("damagedFxs", new ParticleSystem[0]).Set("collectableDropData", BossDrop()).Set("spawnDuration", 0.5f));

            // Phase 0: a core behind shields on each layer, with turrets, a big laser each and one escort.
            var phase0 = Make<Boss06Phase0>("Phase0", t);
            var turret = Asset<MobData>("Boss06Turret").Set("startLifeBase", 4).Set("destroyFX", destroyFXData);
            turret.spawnAnimationDuration = 0.2f;
            turret.activationDelayBase = 0.3f;
            turret.deathAnimationDuration = 0.3f;
            // The shields start at x -1 and 1 and the top shield at y 1, the same values given
            // below as their closed positions, so each set of parts begins closed.
            Boss06Phase0Parts Parts0(string name, Vector3 at)
            {
                var parts = Node<Boss06Phase0Parts>(name, phase0.transform);
                parts.transform.localPosition = at;
                parts.root = Child("Root", parts.transform, Vector3.zero);
                parts.shieldL = Child("ShieldL", parts.root, new Vector3(-1f, 0f, 0f));
                parts.shieldR = Child("ShieldR", parts.root, new Vector3(1f, 0f, 0f));
                parts.topShields = new[] { Child("TopShield", parts.root, new Vector3(0f, 1f, 0f)) };
                // The 2 by 2 core is the only collider and its sprite the only renderer listed for
                // these parts.
                Collider2D core = Box(parts.root, "Core", Vector3.zero, 2f);
                parts.coreDestructionTransform = core.transform;
                parts.spriteRenderers = new[] { core.GetComponent<SpriteRenderer>() };
                parts.damagedFXs = new ParticleSystem[0];
                parts.colliders = new[] { core };
                parts.bigLaser = Laser("BigLaser", parts.root);
                // MakeMob does not return the mob, so the turrets are found again under root by
                // name; the names here must match the Find calls below.
                MakeMob("TurretL", parts.root, new Vector3(-3f, 0f, 0f), turret);
                MakeMob("TurretR", parts.root, new Vector3(3f, 0f, 0f), turret);
                return parts.Set("defenseTurretL", parts.root.Find("TurretL").GetComponent<Mob>()).Set("defenseTurretR", parts.root.Find("TurretR").GetComponent<Mob>());
            }
            // Two mirrored sets: the On set at the origin with switchStat true, the Off set at the
            // layer-2 offset with switchStat false.
            Boss06Phase0Parts on0 = Parts0("PartsOn", Vector3.zero), off0 = Parts0("PartsOff", Layer2Offset).Set("switchStat", false);
            on0.Set("switchStat", true);
            // BossPart gives the side kick a 1.5 square body with life 8; the Part call below then
            // swaps its 500-point destruction and smoke effect for the 5000-point, three-explosion
            // data and an empty effect list, and its 0.3 s spawn for 0.5 s.
            var sideKick = BossPart<Boss06Phase0SideKick>("SideKick", phase0.transform, new Vector3(4f, 5f, 0f), 8, new Vector2(1.5f, 1.5f));
            Transform spawnAt = Child("MobSpawn", sideKick.transform, new Vector3(0f, -1f, 0f));
            sideKick.bossWeaponManager = sideKick.gameObject.Add<BossWeaponManager>();
            // Its only weapon, index 0, has one cannon at the spawn point's origin, pointing
            // straight down.
            sideKick.bossWeaponManager.weapons = new[] { BossWeapon("Spawn", spawnAt, 1f, (0f, 0f, 0f)) };
            Part(sideKick.Set("eyeSprite", Node<SpriteRenderer>("Eye", sideKick.transform)).Set("spawnTransform", spawnAt).Set("bigLaser", Laser("BigLaser", sideKick.transform))
                .Set("mobSpawnRandomPosition", 1f), 8);
            // The root rises from y 12 when closed to y 4 when opened; the shields spread from 1
            // to 2 units out and the top shield from 1 to 2 units up.
            var animation0 = phase0.gameObject.Add<Boss06Phase0Animation>().Set("partsOn", on0).Set("partsOff", off0).Set("rootClosedPosition", new Vector3(0f, 12f, 0f))
                .Set("rootOpenedPosition", new Vector3(0f, 4f, 0f)).Set("shieldLOpenedPosition", new Vector3(-2f, 0f, 0f)).Set("shieldROpenedPosition", new Vector3(2f, 0f, 0f))
                .Set("shieldLClosedPosition", new Vector3(-1f, 0f, 0f)).Set("shieldRClosedPosition", new Vector3(1f, 0f, 0f)).Set("topShieldOpenedPosition", new Vector3(0f, 2f, 0f))
                .Set("topShieldClosedPosition", new Vector3(0f, 1f, 0f));
            Placeholders(animation0);
            phase0.sideKicks = new[] { sideKick };
            Part(phase0.Set("boss06Phase0Animation", animation0).Set("partsOn", on0).Set("partsOff", off0).Set("waitBeforeBigLaser", 0.5f).Set("mobSpawnBeforeSideKicksBigLaser", 2)
                .Set("mobSpawnFrequencies", new Vector4(1f, 0.8f, 0.6f, 0.5f)), 30);
            // Passing true also collects inactive children; the cores' hit relays were made before
            // the phase existed, so their bossPart is set only here.
            foreach (BossPartHit hit in phase0.GetComponentsInChildren<BossPartHit>(true)) hit.Set("bossPart", phase0);
            phase0.gameObject.SetActive(true);

            // Phase 1: two halves (four pieces a side, mirrored) with a hit box for the dive, laser ramps and mob spawners.
            var phase1 = Make<Boss06Phase1>("Phase1", t);
            // The mirrored halves hold four pieces per side, at x -1 and 1, stacked at y 0 to 3
            // above the 2 by 2 core.
            Boss06Phase1Parts Parts1(string name, Vector3 at)
            {
                var parts = Node<Boss06Phase1Parts>(name, phase1.transform);
                parts.transform.localPosition = at;
                parts.root = Child("Root", parts.transform, Vector3.zero);
                Collider2D core = Box(parts.root, "Core", Vector3.zero, 2f);
                parts.partsL = Enumerable.Range(0, 4).Select(i => Child("L" + i, parts.root, new Vector3(-1f, i, 0f))).ToArray();
                parts.partsR = Enumerable.Range(0, 4).Select(i => Child("R" + i, parts.root, new Vector3(1f, i, 0f))).ToArray();
                parts.coreDestructionTransform = core.transform;
                parts.spriteRenderers = new[] { core.GetComponent<SpriteRenderer>() };
                parts.damagedFXs = new ParticleSystem[0];
                parts.colliders = new[] { core };
                return Placeholders(parts.Set("movementDistance", 2f).Set("chargeDistance", 4f).Set("followSpeedIcrease", 1f));
            }
            Boss06Phase1Parts on1 = Parts1("PartsOn", Vector3.zero), off1 = Parts1("PartsOff", Layer2Offset);
            // Each group has two vertical ramps at x -4 and 4 and two horizontal ones at x -5 and
            // 5.
            Boss06Phase1LaserGroup LaserGroup(string name, Vector3 at)
            {
                var group = Node<Boss06Phase1LaserGroup>(name, phase1.transform);
                group.transform.localPosition = at;
                Boss06Phase1LaserRamp Ramp(string n, float x)
                {
                    var ramp = Node<Boss06Phase1LaserRamp>(n, group.transform);
                    Transform root = Child("Root", ramp.transform, Vector3.zero), cannon = Child("Cannon", root, Vector3.zero);
                    // Each ramp has its own big laser under its cannon and fires mob bullets from
                    // it; its spawn start and end points are at its x, at y 12 and y 6.
                    return Placeholders(ramp.Set("root", root).Set("cannon", cannon).Set("bigLaser", Laser("BigLaser", cannon)).Set("particleProjectile", mobBullet)
                        .Set("projectilesTransform", cannon).Set("moveRangeMin", -3f).Set("moveRangeMax", 3f).Set("spawnStartPosition", new Vector3(x, 12f, 0f))
                        .Set("spawnEndPosition", new Vector3(x, 6f, 0f)).Set("projectilesBurstBase", 2));
                }
                return Placeholders(group.Set("lasersV", new[] { Ramp("V0", -4f), Ramp("V1", 4f) }).Set("lasersH", new[] { Ramp("H0", -5f), Ramp("H1", 5f) })
                    .Set("baseDuration", new Vector2(3f, 2f)).Set("maxDifficultyIcreaseCount", 3));
            }
            // Gives four positions, one per piece index, at x -spread and y 0 to 3.
            Vector3[] Key(float spread) => Enumerable.Range(0, 4).Select(i => new Vector3(-spread, i, 0f)).ToArray();
            Type animKey = typeof(Boss06Phase1Animation).GetNestedType("AnimKey", BindingFlags.Public | BindingFlags.NonPublic);
            Type animParams = typeof(Boss06Phase1Animation).GetNestedType("AnimParams", BindingFlags.Public | BindingFlags.NonPublic);
            // Three keys with spreads 0.5, 1 and 2 for indexes 0, 1 and 2.
            Array keys = Array.CreateInstance(animKey, 3);
            for (int i = 0; i < 3; i++) keys.SetValue(Activator.CreateInstance(animKey).Set("positions", Key(i == 0 ? 0.5f : i == 1 ? 1f : 2f)), i);
            // key1 and key2 index into keys, so spawn runs from key 0 to 1, open mouth from 1 to 2
            // and close mouth from 2 back to 1. shakeKeys gets an empty array of its field's
            // element type; GetField without binding flags finds only public fields, so that field
            // must be public.
            object Params(int from, int to) => Activator.CreateInstance(animParams).Set("key1", from).Set("key2", to).Set("stepDuration", 0.3f).Set("waitBetweenSteps", 0.1f)
                .Set("curve", Linear()).Set("order", new[] { 0, 1, 2, 3 }).Set("shakeKeys", Array.CreateInstance(animParams.GetField("shakeKeys").FieldType.GetElementType(), 0));
            var animation1 = phase1.gameObject.Add<Boss06Phase1Animation>().Set("partsOn", on1).Set("partsOff", off1).Set("keys", keys).Set("spawnAnimParams", Params(0, 1))
                .Set("openMouthAnimParams", Params(1, 2)).Set("closeMouthAnimParams", Params(2, 1)).Set("spawnShakeAmount", 0.1f).Set("spawnShakeAmount2", 0.1f).Set("openMouthShakeAmount", 0.1f);
            Placeholders(animation1);
            GameObject weapons1 = Node("Weapons", phase1.transform);
            phase1.bossWeaponManager = weapons1.Add<BossWeaponManager>();
            // Eight weapons firing down at rate 0.8 from y -1, even indexes at x -2 and odd ones
            // at x 2.
            phase1.bossWeaponManager.weapons = Enumerable.Range(0, 8).Select(i => BossWeapon("Weapon" + i, weapons1.transform, 0.8f, (i % 2 == 0 ? -2f : 2f, -1f, 0f))).ToArray();
            // Both mob spawners sit at phase 1's origin, not at the layer offset; their spawn
            // points are local to it.
            Part(phase1.Set("boss06Phase1Animation", animation1).Set("laserGroupOn", LaserGroup("LasersOn", Vector3.zero)).Set("laserGroupOff", LaserGroup("LasersOff", Layer2Offset))
                .Set("mobSpawnerOn", MobSpawner("MobsOn", phase1.transform)).Set("mobSpawnerOff", MobSpawner("MobsOff", phase1.transform)).Set("partsOn", on1).Set("partsOff", off1)
                .Set("startingPosition1", new Vector3(0f, 12f, 0f)).Set("startingPosition2", new Vector3(0f, 4f, 0f)).Set("bigShootFrequency", 1f), 30);
            foreach (BossPartHit hit in phase1.GetComponentsInChildren<BossPartHit>(true)) hit.Set("bossPart", phase1);
            phase1.gameObject.SetActive(true);

            // Phase 2: a core teleporting between the cells of a grid on each layer and firing grid patterns.
            var grids = Node<Boss06Phase2GridSingleton>("Grids", t);
            // Cells are made from this one prefab under Prefabs at scale 1.8, hitting only the
            // player layer.
            var cellPrefab = Make<Boss06Phase2GridCell>("GridCell", Prefabs).Set("hitLayerMask", (LayerMask)Mask(PlayerLayer)).Set("scaleDecreaseDuration", 0.3f);
            cellPrefab.transform.localScale = new Vector3(1.8f, 1.8f, 1f);
            Boss06Phase2GridManager Grid(string name, Vector3 at) { var g = Node<Boss06Phase2GridManager>(name, grids.transform).Set("gridCell", cellPrefab); g.transform.localPosition = at; return g; }
            Boss06Phase2GridManager gridOn = Grid("GridOn", Vector3.zero), gridOff = Grid("GridOff", Layer2Offset);
            grids.Set("gridManagerOn", gridOn).Set("gridManagerOff", gridOff);
            // Builds the manager's int2 cell coordinate from x and y.
            Boss06Phase2GridManager.int2 Cell(int x, int y) => new Boss06Phase2GridManager.int2 { x = x, y = y };
            // Each pattern spreads along the four orthogonal directions, lights its centre cell
            // and reaches maxDistance cells; the four phase patterns below get reaches 2 to 5 (2 +
            // i).
            Boss06GridPatternData Pattern(string name, int reach)
            {
                var data = Asset<Boss06GridPatternData>(name);
                data.pattern = new Boss06Phase2GridManager.Pattern { directions = new[] { Cell(1, 0), Cell(-1, 0), Cell(0, 1), Cell(0, -1) }, energy = 0.5f, scaleIncreaseDuration = 0.2f,
                    delay = 0.1f, maxDistance = reach, activateCenterCell = true };
                return data;
            }
            GameObject phase2Object = Make("Phase2", t);
            GameObject core2 = Layer(phase2Object, MobLayer);
            core2.transform.localPosition = new Vector3(0f, 5f, 0f);
            var coreBox = core2.Add<BoxCollider2D>();
            coreBox.size = new Vector2(1.6f, 1.6f);
            coreBox.isTrigger = true;
            // The phase component sits on the core beside its 1.6 trigger box; phase2Object holds
            // it, and the boss receives both.
            var phase2 = core2.Add<Boss06Phase2>();
            Transform stunCannon = Child("StunCannon", core2.transform, Vector3.zero);
            BaseWeapon stunWeapon = BossWeapon("StunWeapon", stunCannon, 0.3f, (0f, -1f, 0f));
            // A stunned core fires its stun weapon (weapon 0).
            phase2.bossWeaponManager = core2.Add<BossWeaponManager>();
            phase2.bossWeaponManager.weapons = new[] { stunWeapon };
            // Phase 2's collider is its own box, not a relay, so it needs no BossPartHit pass; its
            // mob spawners hang from the boss root. Teleports pick among three cells, and the
            // three secondary ratios are 0.75, 0.5 and 0.25.
            Part(phase2.Set("spriteRenderers", new[] { core2.Add<SpriteRenderer>() }).Set("colliders2D", new Collider2D[] { coreBox }).Set("gridManagerOn", gridOn).Set("gridManagerOff", gridOff)
                .Set("mobSpawnerOn", MobSpawner("MobsOn", t)).Set("mobSpawnerOff", MobSpawner("MobsOff", t))
                .Set("patternDatas", Enumerable.Range(0, 4).Select(i => Pattern("Boss06Pattern" + i, 2 + i)).ToArray())
                .Set("teleportRandomCells", new[] { Cell(3, 6), Cell(1, 5), Cell(5, 5) }).Set("stunWeapon", stunWeapon)
                .Set("stunCannonTransfrom", stunCannon).Set("teleportDelayBase", 2f).Set("teleportDelayIncrease", 1f).Set("stunDuration", 1f).Set("chargedPatternDuration", 0.5f)
                .Set("secondaryPatternLifeRatio1", 0.75f).Set("secondaryPatternLifeRatio2", 0.5f).Set("secondaryPatternLifeRatio3", 0.25f)
                .Set("teleportHitLayerMask", (LayerMask)Mask(PlayerLayer)).Set("destructionScale", new Vector3(2f, 2f, 1f)).Set("stunSoundVolumeIncrease", 0.1f)
                .Set("stunSoundVolumeDecrease", 0.5f), 30);

            boss.Set("phase0", phase0).Set("phase1", phase1).Set("phase2", phase2).Set("phase2GameObject", phase2Object).Set("startPosition", new Vector3(0f, 12f, 0f))
                .Set("waitBeforeSpawn", 0.5f).Set("waitDestruction", 1f);
            phase2Object.SetActive(true);
            // The manager returned here is the one whose music is replaced below.
            BossManagerBase manager = BossFight04To06(build, boss, 0f);
            // Phase 2 changes to the boss's second music (BossManagerBase.ChangeMusic(1)).
            var musics = (DynamicMusicPlayer.DynamicMusic[])manager.Get("dynamicMusics");
            manager.Set("dynamicMusics", new[] { musics[0], new DynamicMusicPlayer.DynamicMusic { primaryMusic = Clip("Boss06 phase 2 music", 120f), secondaryMusic = Clip("Boss06 phase 2 music 2", 120f) } });

            // The end cinematic: the ships merge into a new boss that fires a grid pattern and knocks the old one away.
            var cinematic = Make<Boss06EndLevelCinematic>("Boss06EndLevelCinematic", build.Root);
            Transform newBoss = Child("NewBoss", cinematic.transform, Vector3.zero);
            // The cinematic reuses phase 2's component and the core's own sprite renderer, and
            // gets its own pattern with reach 4.
            Placeholders(cinematic.Set("boss06Phase2", phase2).Set("bossSprite", core2.GetComponent<SpriteRenderer>()).Set("patternData", Pattern("Boss06EndPattern", 4))
                .Set("newBossSprite", Node<SpriteRenderer>("NewBossSprite", newBoss)).Set("newBossTransform", newBoss)
                .Set("opaqueBackgrounds", new[] { Node<SpriteRenderer>("Opaque", cinematic.transform) }).Set("transparentBackgrounds", new[] { Node<SpriteRenderer>("Transparent", cinematic.transform) })
                .Set("newBossSpawnGradient", Fade(0f, 1f)).Set("shipsCenterPosition", new Vector2(0f, -2f)).Set("shipsDistances", 1.5f).Set("bossInitialSpeed", 2f)
                .Set("bossTargetSpeed", 10f).Set("bossSpeedDamping", 1f).Set("bossInitialRotation", 30f).Set("bossTargetRotation", 90f).Set("bossRotationDamping", 1f)
                .Set("bossMoveChangeLevelSpeed", 2f).Set("endCinematicDuration", 2f).Set("music", Clip("boss06 end music", 30f)));
            cinematic.gameObject.SetActive(true);
            // Set here, so AddLevelEnd leaves this level's cinematic alone.
            build.Level.endLevelCinematic = cinematic;
        }

        /// <summary>What an editor's unset fields would hold once filled with plain assets: a sound, a shake, a linear curve, an
        /// effect or an object under the component for each null one; a duration, wait, delay or speed left at 0 gets 0.3 s.</summary>
        T Placeholders<T>(T c) where T : Component
        {
            // Walks from the runtime type up to, but not including, MonoBehaviour; DeclaredOnly
            // makes each field come up once, on the class that declares it.
            for (Type type = c.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Only public fields and fields marked SerializeField, the ones Unity
                    // serializes, are considered.
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    object v = f.GetValue(c);
                    Type ft = f.FieldType;
                    string n = f.Name;
                    // A float is set only when it is exactly 0 and its name contains one of these
                    // case-sensitive pieces: durationBetwweenSpawns matches through duration and
                    // bossTargetSpeed through Speed, while a field named speed matches none.
                    // Nonzero values are kept.
                    if (ft == typeof(float) && (float)v == 0f && new[] { "Duration", "Wait", "wait", "Delay", "Frequency", "Speed", "duration" }.Any(n.Contains)) f.SetValue(c, 0.3f);
                    else if (ft == typeof(AnimationCurve) && (v == null || ((AnimationCurve)v).length == 0)) f.SetValue(c, Linear());
                    else if (v != null && !(v is UnityEngine.Object o && o == null)) continue;
                    else if (ft == typeof(SoundData)) f.SetValue(c, Sound(c.name + " " + n));
                    else if (ft == typeof(StackableShakeData)) f.SetValue(c, Shake(c.name + n));
                    else if (ft == typeof(Gradient)) f.SetValue(c, Fade(1f, 1f));
                    else if (ft == typeof(ParticleSystemController)) f.SetValue(c, Fx(n, c.transform));
                    else if (ft == typeof(ParticleSystem)) f.SetValue(c, Node<ParticleSystem>(n, c.transform));
                    else if (ft == typeof(SpriteRenderer)) f.SetValue(c, Node<SpriteRenderer>(n, c.transform));
                    else if (ft == typeof(GameObject)) f.SetValue(c, Node(n, c.transform));
                    else if (ft == typeof(Transform)) f.SetValue(c, Node(n, c.transform).transform);
                }
            // Returns the same component, so calls can wrap Set chains.
            return c;
        }
    }
}
