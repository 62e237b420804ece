/*
 * Builds Boss05's scene for one level build: the boss component, a path manager with ten linked
 * nodes, two snakes (each a head with a laser, a tail and clones of one shared segment prefab),
 * the tuning values the boss reads, and mine blocks for the level's phases. Nodes are created and
 * linked before they are registered on the manager. Every head, tail and segment comes from the
 * same local Part builder, which gives each an identical six-slot weapon manager, and both heads
 * share one laser contact filter. The boss, its blocks and the mine builder are finally passed to
 * BossPhases and BossFight04To06.
 */
using System.Linq;
using UnityEngine;
using static Example.Wiring;

namespace Example
{
    /// <summary>Boss05 (Level5): two snakes (a head, segments cloned from a prefab, a tail) on Bezier paths between
    /// ten path nodes around the screen. Phase 0 the tails take shots; phase 1 the segments, from the tail's end up, each
    /// detaching at half life and passing vulnerability on; phase 2 the heads take only AoE hits (the mines of level phase
    /// 3, which the boss forces) and their lasers hurt what they overlap.</summary>
    public partial class GameHost
    {
        void AddBoss05(LevelBuild build)
        {
            var boss = Make<Boss05>("Boss05", build.Root);
            Transform t = boss.transform;

            // The path nodes: two on each side and two more at the bottom (left out of the random picks).
            var manager = Node<Boss05PathManager>("PathManager", t);
            // Places a node under the manager at a manager-local position, caches its own
            // transform in trsf and records the current side, returning it so each declaration
            // below can bind a name.
            Boss05PathNode N(string name, float x, float y, Boss05PathNode.PathNodeSide side)
            {
                var node = Node<Boss05PathNode>(name, manager.transform);
                node.transform.localPosition = new Vector3(x, y, 0f);
                node.trsf = node.transform;
                node.pathNodeSide = side;
                return node;
            }
            // S is reassigned before each group of declarations, so a node takes the side that S
            // holds at the moment N is called.
            var S = Boss05PathNode.PathNodeSide.top;
            Boss05PathNode tl = N("TopLeft", -3f, 9f, S), tr = N("TopRight", 3f, 9f, S);
            S = Boss05PathNode.PathNodeSide.bottom;
            // blc and brr sit at x -1 and 5, the bl/br pair shifted two units right.
            Boss05PathNode bl = N("BottomLeft", -3f, -9f, S), br = N("BottomRight", 3f, -9f, S), blc = N("BottomLeftCenter", -1f, -9f, S), brr = N("BottomRightRight", 5f, -9f, S);
            S = Boss05PathNode.PathNodeSide.left;
            Boss05PathNode lt = N("LeftTop", -7f, 4f, S), lb = N("LeftBottom", -7f, -3f, S);
            S = Boss05PathNode.PathNodeSide.right;
            Boss05PathNode rt = N("RightTop", 7f, 4f, S), rb = N("RightBottom", 7f, -3f, S);
            // closeSide is always a one-element array holding just the neighbour; opposite and
            // farSide get equal contents at every call below but separate arrays.
            void Link(Boss05PathNode n, Boss05PathNode neighbour, Boss05PathNode[] opposite, Boss05PathNode[] far)
            {
                n.neighbour = neighbour;
                n.opposite = opposite;
                n.farSide = far;
                n.closeSide = new[] { neighbour };
            }
            // Each list puts the facing node nearest the linked node first: tl at x -3 starts with
            // bl at x -3, and blc at x -1 starts with tl rather than tr. No node lists blc or brr
            // as opposite or far, so those two are reached only as each other's neighbour.
            Link(tl, tr, new[] { bl, br }, new[] { bl, br });
            Link(tr, tl, new[] { br, bl }, new[] { br, bl });
            Link(bl, br, new[] { tl, tr }, new[] { tl, tr });
            Link(br, bl, new[] { tr, tl }, new[] { tr, tl });
            Link(blc, brr, new[] { tl, tr }, new[] { tl, tr });
            Link(brr, blc, new[] { tr, tl }, new[] { tr, tl });
            Link(lt, lb, new[] { rt, rb }, new[] { rt, rb });
            Link(lb, lt, new[] { rb, rt }, new[] { rb, rt });
            Link(rt, rb, new[] { lt, lb }, new[] { lt, lb });
            Link(rb, rt, new[] { lb, lt }, new[] { lb, lt });
            // The manager's fields are filled by name; each Set returns the manager, so the ten
            // calls chain.
            manager.Set("topLeft", tl).Set("topRight", tr).Set("bottomLeft", bl).Set("bottomRight", br).Set("bottomLeftCenter", blc).Set("bottomRightRight", brr)
                .Set("leftTop", lt).Set("leftBottom", lb).Set("rightTop", rt).Set("rightBottom", rb);

            // A part: its weapons by index, 0-3 side guns (phase 0), 4 the vulnerable part's and 5 the aimed gun (phase 1); the
            // head fires 0 (phase 1), 1-2 and 3 (phase 2).
            T Part<T>(string name, Transform parent, int life) where T : Boss05Part
            {
                // The body is a 1 by 1 trigger box at the parent's origin, built by BossPart.
                var part = BossPart<T>(name, parent, Vector3.zero, life, new Vector2(1f, 1f));
                Transform go = part.transform;
                // The side weapon has two cannons at x -0.5 and 0.5, turned -90 and 90 degrees
                // from straight down so they fire outward to each side; the aimed gun fires down
                // from just below the centre.
                BaseWeapon side = BossWeapon("Side", go, 1.5f, (-0.5f, 0f, -90f), (0.5f, 0f, 90f)), aimed = BossWeapon("Aimed", go, 1.5f, (0f, -0.5f, 0f));
                var weapons = go.gameObject.Add<BossWeaponManager>().Set("lookTransforms", new[] { aimed.transform });
                // Only two weapon objects exist, so indexes 0 to 3 all fire the same side weapon
                // and 4 and 5 the same aimed weapon.
                weapons.weapons = new[] { side, side, side, side, aimed, aimed };
                part.bossWeaponManager = weapons;
                return part.Set("detachLifePercent", 0.5f).Set("detachedSpeedMultiplier", 1f).Set("detachedSpeedReduction", 1f).Set("detachRotationSpeed", new Vector2(90f, 180f))
                    .Set("detachDirectionRandom", 20f).Set("bounce", true).Set("bounceDirectionRandom", 10f).Set("bounceSound", Sound("boss05 bounce"));
            }
            // Built once under Prefabs with life 10; both snakes take it as partPrefab, so every
            // cloned segment starts with 10 life, against 12 for a head and 16 for a tail.
            var partPrefab = Part<Boss05Part>("Boss05Segment", Prefabs, 10);
            // useTriggers lets trigger colliders count as overlaps, and the mask limits hits to
            // the player layer; both heads share this one filter value.
            var laserFilter = new ContactFilter2D { useTriggers = true };
            laserFilter.SetLayerMask(Mask(PlayerLayer));
            Boss05Snake Snake(string name)
            {
                var snake = Node<Boss05Snake>(name, t);
                var head = Part<Boss05Head>(name + "Head", snake.transform, 12);
                // The laser is a child of the head, so it moves and turns with it; its box
                // collider is a trigger.
                GameObject laser = Node("Laser", head.transform);
                var laserBox = laser.Add<BoxCollider2D>();
                laserBox.isTrigger = true;
                head.Set("laserTransform", laser.transform).Set("laserRenderer", laser.Add<SpriteRenderer>()).Set("laserCollider", laserBox).Set("laserContactFilter", laserFilter)
                    .Set("laserWidth", 1f).Set("laserAnimationDuration", 0.3f).Set("laserSound", Sound("boss05 laser"));
                // Each snake gets its own tail, while the segment prefab is shared; the new-path
                // sound list has a single entry.
                return snake.Set("head", head).Set("tail", Part<Boss05Part>(name + "Tail", snake.transform, 16)).Set("partPrefab", partPrefab).Set("basePartsCount", 3)
                    .Set("addPartsWithDifficulty", 0).Set("sortingOrderBase", 10).Set("newPathSounds", new[] { Sound("boss05 new path") })
                    .Set("newPath1Shake", Shake("Boss05Path1")).Set("newPath2Shake", Shake("Boss05Path2")).Set("newPath3Shake", Shake("Boss05Path3"));
            }
            boss.Set("snake1", Snake("Snake1")).Set("snake2", Snake("Snake2")).Set("waitBeforeSpawn", 0.5f).Set("waitDestruction", 1f)
                .Set("phase0SpawnWait", 0.5f).Set("phase0SpawnShake", Shake("Boss05Spawn")).Set("phase0SpawnSound", Sound("boss05 spawn"));
            boss.pathManager = manager;
            boss.pathOffset = -0.08f;
            // Chained assignment: both path speeds become 0.15.
            boss.phase0PathSpeed = boss.phase1PathSpeed = 0.15f;
            boss.phase0RandomMiddle = boss.phase2RandomMiddle = new Vector2(2f, 2f);
            boss.phase1RandomMiddle = new Vector2(2f, 4f);
            // Every shoot window in phases 0 and 1 gets the same start, 0.3, and the same end,
            // 0.7.
            boss.phase0PartShootStart = boss.phase0TailShootStart1 = boss.phase1HeadShootStart = boss.phase1PartShootStart = boss.phase1TailShootStart = 0.3f;
            boss.phase0PartShootEnd = boss.phase0TailShootEnd1 = boss.phase1HeadShootEnd = boss.phase1PartShootEnd = boss.phase1TailShootEnd = 0.7f;
            boss.phase0TailLifePercentBeforeShoot = boss.phase1RemainingPartPercentBeforeShoot = boss.phase2HeadLifePercentBeforeShoot = 0.5f;
            boss.waitBeforePhase1 = boss.waitBeforePhase2 = 1f;
            // A constant curve returns 0.15 anywhere in 0 to 1, so phase 2 moves at the same speed
            // as phases 0 and 1.
            boss.phase2PathSpeedCurve = AnimationCurve.Constant(0f, 1f, 0.15f);
            boss.phase2LaserShootStart = boss.phase2ShootStart = 0.3f;
            boss.phase2LaserShootEnd = boss.phase2ShootEnd = 0.7f;

            // After the boss's block the level goes on into phase 1 (empty blocks); phase 2 forces phase 3: mines on both layers
            // that blow up (AoE) when shot.
            var mineData = Asset<DestructibleData>("Boss05Mine").Set("destroyFX", blastFXData);
            mineData.startLife = 2;
            mineData.deathAnimationDuration = 0.3f;
            // Four damage within 2.5 units on both the mob and the player layers, so a mine shot
            // near a head hurts it and also any ship within that range.
            var blast = Asset<AoeDamagesData>("Boss05MineBlast");
            blast.hitType = HitType.Aoe;
            blast.damages = 4;
            blast.range = 2.5f;
            blast.layerMask = Mask(MobLayer, PlayerLayer);
            void Mines(LevelBlock block)
            {
                // Each block gets four mines, one at x -3 and one at x 3 on each of its two
                // layers, all at y 2 in layer-local space.
                foreach (Transform layer in new[] { block.layer1, block.layer2 })
                    foreach (float x in new[] { -3f, 3f })
                    {
                        var mine = Prop<DestructibleAOE>("Mine", layer, new Vector3(x, 2f, 0f), mineData);
                        // The blast node is a child of the mine, and the mine is activated only
                        // after it has been assigned.
                        mine.Set("aoeDamages", Node<AoeDamages>("Blast", mine.transform).Set("data", blast));
                        mine.gameObject.SetActive(true);
                    }
            }
            build.Phase.loop = false;
            BossPhases(build, _ => { }, null, Mines);
            BossFight04To06(build, boss, 2f);
        }
    }
}
