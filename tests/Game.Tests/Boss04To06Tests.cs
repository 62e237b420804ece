using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Bosses 04 to 06 and the final cinematic, each from its level's last checkpoint (the boss's block) through the
    /// example's set-up: its phases with the hits each accepts, a team death and the retry, the level's end.</summary>
    public class Boss04To06Tests
    {
        static GameHost Start(Launch launch, int level)
        {
            GameHost host = launch.Boot();
            Assert.True(host.BootToMainMenu());
            MainManager.instance.startingCheckPoint = 99;
            Assert.True(host.StartLevel(1, Difficulty.Normal, level));
            return host;
        }

        static int Life(BossBase boss) => (int)boss.Get("currentLife");

        [Fact]
        public void Boss04FallsToTheNeonsThenItsMirroredFacesThenItsRollingCube()
        {
            using var launch = new Launch();
            GameHost host = Start(launch, 4);
            var boss = (Boss04)host.BossManager.Get("boss");
            var faces = (Boss04Face[])boss.Get("faces");
            var mirrors = (Boss04Face[])boss.Get("oppositeFaces");
            var shields = new[] { (Boss04Shield)boss.Get("shield"), (Boss04Shield)boss.Get("oppositeShield") };
            Assert.True(host.RunUntil(() => boss.gameObject.activeSelf, 20f));

            // Phase 0: the front face refuses shots; a commutator shot lights its neon into both shields.
            Assert.True(host.RunUntil(() => shields[0].vulnerable, 20f));
            int life = Life(boss);
            faces[boss.currentFace].Hit(5, HitType.Shot, Owner.player0);
            Assert.Equal(life, Life(boss));
            while (shields[0].isActive)
            {
                int shieldLife = shields[0].GetCurrentLife();
                Commutator commutator = null;
                Assert.True(host.RunUntil(() => (commutator = Object.FindObjectsOfType<Commutator>().FirstOrDefault(c => (bool)c.Get("isActivated") && !c.GetCurrentStat())) != null, 30f));
                commutator.Hit(10, HitType.Shot, Owner.player0);
                Assert.True(host.RunUntil(() => shields[0].GetCurrentLife() < shieldLife, 2f));
                Assert.Equal(shields[0].GetCurrentLife(), shields[1].GetCurrentLife());
            }

            // Phase 1: the face in front takes shots, mirrored on its twin; once a face is down both sides fire. A team death then
            // resets the boss (the mirror side stops firing too) and the retry starts at phase 1.
            var oppositeWeapons = (BossWeaponManager)boss.Get("oppositeBossWeaponManager");
            bool died = false;
            while (boss.startingPhase == 1 || !died)
            {
                Assert.True(host.RunUntil(() => faces[boss.currentFace].vulnerable && faces[boss.currentFace].isActive || boss.startingPhase == 2, 30f));
                if (boss.startingPhase == 2) break;
                Boss04Face face = faces[boss.currentFace];
                face.Hit(face.GetCurrentLife(), HitType.Shot, Owner.player0);
                Assert.False(mirrors[System.Array.IndexOf(faces, face)].isActive);
                if (died) continue;
                Assert.True(host.RunUntil(() => oppositeWeapons.weapons.Any(w => w.Get("shootCoroutine") != null), 30f));
                host.Ship().Hit(1, HitType.InstaKill, Owner.none);
                Assert.True(host.RunUntil(() => !boss.gameObject.activeSelf, 5f));
                Assert.All(oppositeWeapons.weapons, w => Assert.False((bool)w.Get("shooting")));
                Assert.True(host.RunUntil(() => boss.gameObject.activeSelf, 30f));
                Assert.False(shields[0].gameObject.activeSelf);
                Assert.Equal(1, boss.startingPhase);
                died = true;
            }
            Assert.Equal(2, boss.startingPhase);

            // Phase 2: the cube rolls from point to point (each roll carries on from its pose, bringing a new face in front), and
            // hits on the front face go to the gauge until the boss is destroyed; the level ends.
            Transform cube = (Transform)boss.Get("rotationTransform");
            Quaternion last = cube.localRotation;
            float largestStep = 0f;
            int rolls = 0, front = boss.currentFace;
            while (Life(boss) > 0)
            {
                Assert.True(host.RunUntil(() =>
                {
                    largestStep = Mathf.Max(largestStep, Quaternion.Angle(last, cube.localRotation));
                    last = cube.localRotation;
                    return faces[boss.currentFace].phase2Vulnerable && boss.currentFace != front;
                }, 20f));
                rolls++;
                front = boss.currentFace;
                Assert.True(faces[front].IsFacing());
                life = Life(boss);
                faces[front].Hit(12, HitType.Shot, Owner.player0);
                Assert.Equal(System.Math.Max(0, life - 12), Life(boss));
            }
            Assert.True(rolls >= 2);
            Assert.InRange(largestStep, 0.5f, 10f);
            Assert.True(host.RunUntil(() => host.EndMenuOpen, 60f));
            Assert.Contains("level ended (GameManager.EndLevel)", host.Events);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
