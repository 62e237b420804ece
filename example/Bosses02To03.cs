using System;
using System.Linq;
using UnityEngine;
using static Example.Wiring;

namespace Example
{
    /// <summary>Bosses 02 and 03: Level2 ends in Boss02, Level3 in Boss03, each made as the editor would in the fewest
    /// objects its scripts need, behind the shared boss block (Bosses.cs: AddBossManager, AddBossBlock, BossBody, BossWeapon...).</summary>
    public partial class GameHost
    {
        partial void AddBoss02To03(LevelBuild build)
        {
            if (options.Boss == "tester") return;
            if (build.Index == 2) AddBoss02(build);
            else if (build.Index == 3) AddBoss03(build);
        }

        /// <summary>A weapon manager on the object holding the weapons.</summary>
        static BossWeaponManager Weapons(GameObject go, params BaseWeapon[] weapons)
        {
            var manager = go.Add<BossWeaponManager>();
            manager.weapons = weapons;
            return manager;
        }

        /// <summary>Boss02: two cores (one per layer) at the origin. Phase 0: each core's pattern of a part tethered by a link
        /// that burns the ships it sweeps; phase 1: a pattern of swaying parts while the cores bounce between side positions;
        /// phase 2: the cores, vulnerable, circle with a laser.</summary>
        void AddBoss02(LevelBuild b)
        {
            var boss = Make<Boss02>("Boss02", b.Root);
            Transform t = boss.transform;
            Boss02Core Core(string name, Vector3 position)
            {
                GameObject go = BossBody(name, t, position, new Vector2(1.6f, 1.6f));
                GameObject weapons = Node("Weapons", go.transform);
                GameObject laser = Node("Laser", go.transform);
                laser.transform.localScale = new Vector3(1f, 4f, 1f);
                laser.Add<MeshFilter>().mesh = new Mesh();
                laser.Add<Boss02Laser>().Set("rdr", laser.Add<MeshRenderer>());
                var core = go.Add<Boss02Core>().Set("life", 8).Set("weaponsTransform", weapons.transform).Set("glowSprite", Node<SpriteRenderer>("Glow", go.transform))
                    .Set("circleBurstChargeFX", new[] { Node<ParticleSystem>("BurstCharge", go.transform) }).Set("lasers", new[] { laser.GetComponent<Boss02Laser>() })
                    .Set("lighting", Node<ParticleSystem>("Lighting", go.transform)).Set("electricLoopSound", Sound("boss02 electric loop"))
                    .Set("electricLoopSoundPitchFromValues", new Vector2(0f, 0.01f)).Set("electricLoopSoundPitchToValues", new Vector2(1f, 1.5f))
                    .Set("hitInvulnerableSound", Sound("boss hit invulnerable")).Set("collectableDropData", BossDrop()).Set("bossDestructionDatas", new[] { BossDestruction(name + "Destruction", 3000, 3) });
                // Fires along the weapons mount, which Phase0 points at the target.
                core.bossWeaponManager = Weapons(go, BossWeapon("Weapon", weapons.transform, 1.5f, (0f, 0.9f, 180f)));
                return core;
            }
            // A pattern around a core: one part at the end of a link from the core, starting below it.
            Boss02PartsPattern Pattern(Boss02Core core, string name, bool links)
            {
                var pattern = Node<Boss02PartsPattern>(name, core.transform);
                Transform root = Node("Root", pattern.transform).transform;
                root.localRotation = Quaternion.Euler(0f, 0f, 180f);
                GameObject link = Node("Link", root);
                link.Add<MeshFilter>().mesh = new Mesh();
                GameObject part = BossBody("Part", root, new Vector3(0f, 2.5f, 0f), new Vector2(0.8f, 0.8f));
                part.Add<Boss02Part>().Set("life", 4).Set("accelerationDuration", 1f).Set("rotationVector", new Vector3(0f, 0f, 60f)).Set("partDistances", new Vector2(1f, 2.5f))
                    .Set("sinusVector", new Vector3(0.5f, 2f, 0f)).Set("rootTransform", root).Set("spriteRenderer", part.GetComponent<SpriteRenderer>()).Set("linkTransform", link.transform)
                    .Set("linkRenderer", link.Add<MeshRenderer>()).Set("collectableDropData", BossDrop()).Set("bossDestructionDatas", new[] { BossDestruction("Boss02PartDestruction", 500) })
                    .Set("useLinks", links).Set("useSinus", !links);
                return pattern;
            }
            Type coupleType = typeof(Boss02).GetNestedType("PatternCouple", System.Reflection.BindingFlags.NonPublic);
            Array Couples(string name, Boss02Core first, Boss02Core second, bool links, int bursts)
            {
                object couple = Activator.CreateInstance(coupleType);
                couple.Set("pattern1", Pattern(first, name + "1", links)).Set("pattern2", Pattern(second, name + "2", links)).Set("weaponsToUse", new[] { 0 })
                    .Set("circleBurstPatternCount", bursts).Set("difficulty", Difficulty.Easy);
                Array couples = Array.CreateInstance(coupleType, 1);
                couples.SetValue(couple, 0);
                return couples;
            }
            Transform Position(string name, float x) { Transform p = Node(name, t).transform; p.localPosition = new Vector3(x, 3f, 0f); return p; }

            var start = new Vector3(0f, 12f, 0f);
            Boss02Core core1 = Core("Core1", start), core2 = Core("Core2", start + Layer2Offset);
            boss.bossWeaponManager = Weapons(Node("Weapons", t), core1.bossWeaponManager.weapons.Concat(core2.bossWeaponManager.weapons).ToArray());
            var wave = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));
            boss.Set("core1", core1).Set("core2", core2).Set("startPosition", start).Set("waitBeforeSpawn", 0.5f).Set("waitDestruction", 1f)
                .Set("beginPosition", new Vector3(0f, 3f, 0f)).Set("goToBeginPositionDuration", 1f).Set("lightOnDuration", 0.5f)
                .Set("patternCouplesPhase0", Couples("Phase0Pattern", core1, core2, true, 1)).Set("phase0Sprite", Blank("Boss02Phase0"))
                .Set("patternCouplesPhase1", Couples("Phase1Pattern", core1, core2, false, 0)).Set("moveSpeedPhase1", 0.5f).Set("moveWaitPhase1", 1.5f)
                .Set("leftPositionsPhase1", new[] { Position("Left", -2.5f) }).Set("rightPositionsPhase1", new[] { Position("Right", 2.5f) }).Set("phase1Sprite", Blank("Boss02Phase1"))
                .Set("rotationSpeedPhase2", 60f).Set("rotationAccelerationPhase2", 1f).Set("evolutionSpeedPhase2", 1f).Set("randomAmplitudePhase2", new Vector2(0.5f, 1f))
                .Set("amplitudeAccelerationPhase2", 1f).Set("randomMovingDelayPhase2", new Vector2(1f, 2f)).Set("randomStaticDelayPhase2", new Vector2(1f, 2f))
                .Set("phase2Sprite", Blank("Boss02Phase2")).Set("finalCoreDestructionDuration", 1f)
                .Set("hitWallFX", destroyFXData).Set("grabPartsShake", Shake("GrabPartsShake")).Set("circleBurstShake", Shake("CircleBurstShake")).Set("hitWallShake", Shake("HitWallShake"))
                .Set("spawnSound", Sound("boss02 spawn")).Set("transitionSound", Sound("boss02 transition")).Set("electricAttackSound", Sound("electric attack"))
                .Set("electricChargeSound", Sound("electric charge")).Set("grab01Sound", Sound("grab 1")).Set("grab02Sound", Sound("grab 2")).Set("electricLoopSound", Sound("electric loop"))
                .Set("rotatingSound", Sound("rotating")).Set("impactSound", Sound("impact"))
                .Set("projectileParts_01", mobBullet).Set("projectileParts_02", mobBullet).Set("circleBurst", mobBullet)
                .Set("smoothCurve", Linear()).Set("easeInCurve", Linear()).Set("waveCurve", wave);
            boss.gameObject.SetActive(true);
            AddBossBlock(b, AddBossManager(b, boss));
        }

        /// <summary>Boss03: a core rising from below with its rear section and two cargo groups hanging under it. Phase 0: the
        /// level stops while the cargos (one a group, so always the vulnerable one) are shot down, lowest first; then the core drops
        /// back and the scrolling goes on to phase 2's blocks. Phase 1: the rear section, vulnerable, fires four cannons while the
        /// boss sets the level's speed to hover (the core steers by the blocks' nav points); phase 2 (the blocks of phase 4): the
        /// core. Then phase 6's blocks.</summary>
        void AddBoss03(LevelBuild b)
        {
            var boss = Make<Boss03>("Boss03", b.Root);
            Transform t = boss.transform;
            ReactorEffectSprite Reactor(Transform parent) => Node<ReactorEffectSprite>("Reactor", parent).Set("refVelocity", 6f).Set("changeSpeed", 5f)
                .Set("lenght", new Vector2(0.5f, 1.5f)).Set("spriteRenderers", new[] { Node<SpriteRenderer>("Flame", parent) });

            var start = new Vector3(0f, 4f, 0f);
            var core = BossPart<Boss03Core>("Core", t, start, 10, new Vector2(2f, 2f)).Set("acceleration", 2f);
            core.reactor = Reactor(core.transform);
            core.bossWeaponManager = Weapons(core.gameObject, BossWeapon("CoreWeapon", core.transform, 1f, (0f, -1f, 0f)));
            var back = BossPart<Boss03CoreBack>("CoreBack", core.transform, new Vector3(0f, -1.8f, 0f), 8, new Vector2(2f, 1.2f));
            back.reactor = Reactor(back.transform);
            // Phase 1 fires weapons 0 to 3.
            back.bossWeaponManager = Weapons(back.gameObject, new[] { -25f, -8f, 8f, 25f }.Select((a, i) => BossWeapon("RearWeapon" + i, back.transform, 1.5f, (a / 25f, -0.6f, a))).ToArray());

            Transform cargos = Node("Cargos", t).transform;
            cargos.localPosition = start + new Vector3(0f, -3.5f, 0f);
            var groups = Enumerable.Range(0, 2).Select(i =>
            {
                var group = Node<Boss03CargoGroup>("CargoGroup" + i, cargos);
                var cargo = BossPart<Boss03Cargo>("Cargo", group.transform, Vector3.zero, 4, new Vector2(1.5f, 1f));
                Transform door = Node("Door", cargo.transform).transform;
                cargo.Set("door", door).Set("doorPositionClosed", new Vector3(0f, -0.5f, 0f)).Set("doorPositionOpen", new Vector3(0f, -1f, 0f))
                    .Set("doorVulnerable", Node("DoorVulnerable", cargo.transform)).Set("openDoorSound", Sound("door open")).Set("closeDoorSound", Sound("door close"));
                cargo.bossWeaponManager = Weapons(cargo.gameObject, BossWeapon("CargoWeapon", cargo.transform, 1.5f, (0f, -0.6f, 0f)));
                // A lone cargo is always the vulnerable one: its mob spawn never runs.
                return group.Set("cargos", new[] { cargo }).Set("mobToSpawn", new[] { new Boss03CargoMobToSpawn { spawnPositions = new Vector3[0], spawnFrequency = 2f } })
                    .Set("cargoVulnerableFeedBack", destroyFXData).Set("difficulty", Difficulty.Easy);
            }).ToArray();

            boss.Set("core", core).Set("coreBack", back).Set("cargosGameObject", cargos.gameObject).Set("cargoGroups", groups)
                .Set("startPosition", start).Set("waitBeforeSpawn", 0.5f).Set("waitDestruction", 2f)
                .Set("beginPositionPhase0", 2f).Set("phase0LevelSpeed", 0f).Set("phase0CatchingLevelSpeed", 3f).Set("spawnShake", Shake("Boss03SpawnShake"))
                .Set("phase1StartPosition", new Vector3(0f, 4f, 0f)).Set("phase1CoreSpeed", 3f).Set("phase2StartPosition", new Vector3(0f, 3f, 0f)).Set("phase2CoreSpeed", 3f)
                .Set("engine01Sound", Sound("engine 1")).Set("engine02Sound", Sound("engine 2")).Set("engine03Sound", Sound("engine 3"));
            boss.gameObject.SetActive(true);
            AddBossBlock(b, AddBossManager(b, boss));
            // Two blocks of approach, so the level's first blocks don't come back before the boss sends the scrolling on.
            b.Block();
            b.Block();
            // The blocks of the boss's phases 1 and 2 (level phases 2 and 4) steer the core by two nav points; phase 6 follows.
            void Arena(LevelBlock block)
            {
                var trigger = Node<Boss03NavPointTrigger>("NavPointTrigger", block.layer1).Set("triggerPosition", 6f).Set("boss03Core", core);
                trigger.transform.localPosition = new Vector3(0f, 6f, 0f);
                trigger.Set("navPoints", new[] { (2.5f, 0f), (-2.5f, 8f) }.Select((p, i) =>
                {
                    var point = Node<Boss03NavPoint>("NavPoint" + i, block.layer1);
                    point.transform.localPosition = new Vector3(p.Item1, p.Item2, 0f);
                    point.switchStat = true;
                    return point;
                }).ToArray());
            }
            BossPhases(b, null, Arena, null, Arena, null, _ => { });
        }
    }
}
