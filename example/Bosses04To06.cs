using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static Example.Wiring;

namespace Example
{
    /// <summary>The last three bosses: Level4 ends in Boss04 (Boss05 on Level5, Boss06 and its end cinematic on
    /// Level6 are still to be made). Each boss is made as the editor would, in the fewest objects its scripts need; the
    /// level phases its ForceNextBlock calls name are added after the level's own (LevelBuild.Phases).</summary>
    public partial class GameHost
    {
        public const int NeonTargetLayer = 16;

        partial void AddBoss04To06(LevelBuild build)
        {
            if (options.Boss == "tester") return;
            if (build.Index == 4) AddBoss04(build);
            if (build.Index == 5) AddBoss05(build);
            if (build.Index == 6) AddBoss06(build);
        }

        /// <summary>The boss's manager (Bosses.cs) and its block, the level's last; the level goes on scrolling at the boss when
        /// speed > 0 (the block's "BossStop" changer).</summary>
        BossManagerBase BossFight04To06(LevelBuild build, BossBase boss, float speed)
        {
            boss.gameObject.SetActive(true);
            BossManagerBase manager = AddBossManager(build, boss, 1000f, 120f);
            LevelBlock block = AddBossBlock(build, manager);
            block.layer1.Find("BossStop").GetComponent<LevelSpeedChanger>().speed = speed;
            return manager;
        }

        /// <summary>The level phases a boss forces the scrolling into: index 1 on, each a looping phase of two blocks (null
        /// entries stay empty phases).</summary>
        void BossPhases(LevelBuild build, params Action<LevelBlock>[] fills)
        {
            var phases = fills.Select((fill, p) =>
            {
                var phase = Node<LevelPhase>("BossPhase" + (p + 1), build.Level.transform);
                phase.loop = true;
                phase.levelBlocks = fill == null ? new LevelBlock[0] : Enumerable.Range(0, 2).Select(i =>
                {
                    var block = Node<LevelBlock>($"BossBlock{p + 1}_{i}", build.Level.transform);
                    block.layer1 = Node("Layer1", block.transform).transform;
                    block.layer2 = Node("Layer2", block.transform).transform;
                    block.layer2.localPosition = Layer2Offset;
                    fill(block);
                    return block;
                }).ToArray();
                return phase;
            }).ToArray();
            build.Phases.AddRange(phases);
        }

        // ---- Boss04: two mirrored cubes ----

        /// <summary>Boss04: a cube of six faces on each layer (the opposite one mirrors the first), each behind a neon shield;
        /// the arena's blocks hold the commutators that light the neons (Boss04NeonDetector) into the shields; the roll
        /// points of phase 2 make a 2x2 grid.</summary>
        void AddBoss04(LevelBuild build)
        {
            LayerMask.Names[NeonTargetLayer] = "NeonTarget";
            var boss = Make<Boss04>("Boss04", build.Root);
            Transform side1 = Node("Side1", boss.transform).transform, side2 = Node("Side2", boss.transform).transform;
            side2.localPosition = Layer2Offset;
            Vector3[] angles = { new Vector3(0f, 0f, 0f), new Vector3(0f, 90f, 0f), new Vector3(0f, 180f, 0f), new Vector3(0f, 270f, 0f), new Vector3(90f, 0f, 0f), new Vector3(-90f, 0f, 0f) };
            var data = BossDestruction("Boss04Face", 2000);
            var voice = RandomSound("boss04 voice");
            (Transform root, Transform rotation, Boss04Face[] faces, Boss04Shield shield, BossWeaponManager weapons) Side(Transform side)
            {
                Transform root = Node("Root", side).transform;
                Transform rotation = Node("Cube", root).transform;
                var faces = angles.Select((a, i) =>
                {
                    GameObject go = Layer(Node("Face" + i, rotation), MobLayer);
                    go.transform.localRotation = Quaternion.Inverse(Quaternion.Euler(a));
                    go.transform.localPosition = go.transform.localRotation * new Vector3(0f, 0f, -1f);
                    var box = go.Add<BoxCollider2D>();
                    box.size = new Vector2(2f, 2f);
                    box.isTrigger = true;
                    var face = go.Add<Boss04Face>();
                    face.Set("life", 20).Set("spriteRenderers", new[] { go.Add<SpriteRenderer>(), Node<SpriteRenderer>("FaceSprite", go.transform) }).Set("colliders2D", new Collider2D[] { box })
                        .Set("spawnDuration", 0.5f).Set("bossDestructionDatas", new[] { data }).Set("fixBoss04FaceColliderBug", go.Add<FixBoss04FaceColliderBug>().Set("boxCollider2D", box))
                        .Set("destroyFaceGlitchDuration", 0.5f).Set("destroyFaceEndGlitchDuration", 0.3f).Set("voiceRandomSound", voice).Set("voiceDeathRandomSound", voice)
                        .Set("hitInvulnerableSound", Sound("boss04 clang"));
                    face.angle = a;
                    face.spriteID = new Vector2(0.25f * (i % 4), 0.25f * (i / 4));
                    face.weaponIndexs = new[] { 0, 1 };
                    face.inactiveWeaponIndex = 2;
                    return face;
                }).ToArray();
                GameObject shieldObject = Layer(Node("Shield", root), NeonTargetLayer);
                shieldObject.Add<MeshRenderer>();
                var shieldBox = shieldObject.Add<BoxCollider2D>();
                shieldBox.size = new Vector2(4f, 4f);
                shieldBox.isTrigger = true;
                var shield = shieldObject.Add<Boss04Shield>().Set("life", 12).Set("colliders2D", new Collider2D[] { shieldBox }).Set("spawnDuration", 0.5f)
                    .Set("bossDestructionDatas", new[] { BossDestruction("Boss04Shield", 1000) }).Set("hitSound", Sound("boss04 shield hit")).Set("damageColor", Color.red);
                // The weapons by index: 0-12 the face guns (0 aimed, 1 and 2 a fan), 13 the side beam of phase 1.
                var weaponsObject = Node("Weapons", root);
                BaseWeapon aimed = BossWeapon("Aimed", weaponsObject.transform, 0.5f, (0f, -1f, 0f)), beam = BossWeapon("Beam", weaponsObject.transform, 0.2f, (0f, -1f, 0f)),
                    fan = BossWeapon("Fan", weaponsObject.transform, 0.8f, (-0.5f, -1f, -25f), (0f, -1f, 0f), (0.5f, -1f, 25f));
                var weapons = weaponsObject.Add<BossWeaponManager>().Set("lookTransforms", new[] { aimed.transform });
                weapons.weapons = Enumerable.Range(0, 14).Select(i => i == 0 ? aimed : i == 13 ? beam : fan).ToArray();
                return (root, rotation, faces, shield, weapons);
            }
            var (root, rotation, faces, shield, weapons) = Side(side1);
            var (oppositeRoot, oppositeRotation, oppositeFaces, oppositeShield, oppositeWeapons) = Side(side2);
            for (int i = 0; i < faces.Length; i++)
            {
                faces[i].mirrorFace = oppositeFaces[i];
                oppositeFaces[i].mirrorFace = faces[i];
            }

            // Phase 2 rolls on a 2x2 grid of points (the roll points are read in world space: the boss stands at the origin).
            var points = new[] { new Vector3(-2f, 5f, 0f), new Vector3(2f, 5f, 0f), new Vector3(-2f, 2f, 0f), new Vector3(2f, 2f, 0f) }
                .Select((p, i) => { var point = Node<Boss04RollPoint>("RollPoint" + i, boss.transform); point.transform.localPosition = p; return point; }).ToArray();
            for (int i = 0; i < 4; i++)
            {
                points[i].horizontalNeighbourPoints = new[] { points[i ^ 1] };
                points[i].verticalNeighbourPoints = new[] { points[i ^ 2] };
            }

            // The arena (level phase 2): in each block, a commutator per layer lights a neon up into that layer's shield.
            var commutatorData = Asset<CommutatorData>("Boss04Commutator").Set("activationDamagesBase", 3);
            commutatorData.activationType = ActivationType.or;
            commutatorData.waitAfterAnimation = 0.2f;
            commutatorData.deactivationSpeed = 1f;
            commutatorData.onColor = Color.green;
            commutatorData.offColor = Color.red;
            commutatorData.glowColorMultiplier = 1f;
            commutatorData.moveSound = Sound("commutator move");
            var triggers = new List<LevelComponentTrigger>();
            void Arena(LevelBlock block)
            {
                var commutators = new List<LevelComponent>();
                foreach (Transform layer in new[] { block.layer1, block.layer2 })
                {
                    var neon = Node<Boss04NeonDetector>("Neon", layer).Set("boss", boss).Set("layerMask", (LayerMask)Mask(NeonTargetLayer)).Set("rayDistance", 30f);
                    neon.onStat = true;
                    neon.transform.localPosition = new Vector3(-2f, -6f, 0f);
                    GameObject go = Layer(Node("Commutator", layer), MobLayer);
                    go.transform.localPosition = new Vector3(0f, -5f, 0f);
                    var collider = go.Add<CircleCollider2D>();
                    collider.isTrigger = true;
                    commutators.Add(go.Add<Commutator>().Set("data", commutatorData).Set("activableBases", new ActivableBase[] { neon }).Set("commutatorTransform", go.transform)
                        .Set("commutatorCollider", collider).Set("lightSprite", go.Add<SpriteRenderer>()).Set("glowSprite", Node<SpriteRenderer>("Glow", go.transform)));
                }
                triggers.Add(Node<LevelComponentTrigger>("CommutatorTrigger", block.layer1).Set("triggerPosition", 6f).Set("levelComponents", commutators.ToArray()));
            }
            // After the boss's block the level goes on into phase 1 (empty blocks) until phase 0 of the fight forces the arena.
            build.Phase.loop = false;
            BossPhases(build, _ => { }, Arena, null, _ => { }, _ => { });

            boss.Set("root", root).Set("oppositeRoot", oppositeRoot).Set("rotationTransform", rotation).Set("oppositeRotationTransform", oppositeRotation)
                .Set("faces", faces).Set("oppositeFaces", oppositeFaces).Set("shield", shield).Set("oppositeShield", oppositeShield).Set("oppositeBossWeaponManager", oppositeWeapons)
                .Set("commutatorTriggers", triggers.ToArray()).Set("startPosition", new Vector3(0f, 12f, 0f)).Set("waitBeforeSpawn", 1f).Set("waitDestruction", 1f)
                .Set("goToBeginPositionDuration", 2f).Set("beginPosition", points[0].transform.localPosition).Set("faceSpawnWait", 1f)
                .Set("phase0FaceDuration", new Vector2(2f, 3f)).Set("phase0WaitBetweenFaces", 1f).Set("phase0NeonDamages", 5)
                .Set("phase1FaceDuration", new Vector2(2f, 3f)).Set("phase1WaitBetweenFaces", 1f)
                .Set("phase2StartLife", 40).Set("phase2Weapon", 1).Set("phase2FaceDuration", new Vector2(1f, 2f)).Set("phase2StartingRollPoint", points[0]).Set("rollDuration", 1f)
                .Set("finalDestructionDurations", new Vector3(0.5f, 0.5f, 0.5f)).Set("bossDestructionDatas", new[] { BossDestruction("Boss04", 20000, 3) })
                .Set("hitShieldShake", Shake("Boss04ShieldShake")).Set("rollShake", Shake("Boss04RollShake"))
                .Set("rotation01Sound", Sound("boss04 rotation 1")).Set("rotation02Sound", Sound("boss04 rotation 2")).Set("rotation03Sound", Sound("boss04 roll"))
                .Set("rotation03EndSound", Sound("boss04 roll end")).Set("voiceHitRandomSound", RandomSound("boss04 hit")).Set("voiceSadRandomSound", RandomSound("boss04 sad"))
                .Set("faceRotationCurve", Linear()).Set("rollCurve", Linear());
            boss.bossWeaponManager = weapons;
            BossFight04To06(build, boss, 2f);
        }
    }
}
