using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Boss05 from Level5's last checkpoint (the boss's block) through the example's set-up.</summary>
    public class Boss05Tests
    {
        [Fact]
        public void Boss05FallsByItsTailsThenItsSegmentsThenItsHeadsToAoe()
        {
            using var launch = new Launch();
            GameHost host = launch.Boot();
            Assert.True(host.BootToMainMenu());
            MainManager.instance.startingCheckPoint = 99;
            Assert.True(host.StartLevel(1, Difficulty.Normal, 5));
            SaveManager.instance.preferences.godMode = true;
            var boss = (Boss05)host.BossManager.Get("boss");
            var snakes = new[] { (Boss05Snake)boss.Get("snake1"), (Boss05Snake)boss.Get("snake2") };
            int Life() => (int)boss.Get("currentLife");
            Boss05Part[] Parts(Boss05Snake s) => (Boss05Part[])s.Get("parts");
            Assert.True(host.RunUntil(() => boss.gameObject.activeSelf, 20f));

            // Phase 0: only the tails take shots; each breaks loose at half life and is destroyed.
            Assert.True(host.RunUntil(() => snakes.All(s => ((Boss05Part)s.Get("tail")).vulnerable), 10f));
            int life = Life();
            Parts(snakes[0])[1].Hit(5, HitType.Shot, Owner.player0);
            Assert.Equal(life, Life());
            foreach (Boss05Snake s in snakes)
            {
                var tail = (Boss05Part)s.Get("tail");
                tail.Hit(tail.GetCurrentLife() / 2 + 1, HitType.Shot, Owner.player0);
                Assert.True(tail.detached && tail.isActive);
                tail.Hit(tail.GetCurrentLife(), HitType.Shot, Owner.player0);
            }
            Assert.True(host.RunUntil(() => boss.startingPhase == 1, 5f));

            // Phase 1: the segments from the tail's end up, one vulnerable at a time, each passing it on as it breaks loose.
            foreach (Boss05Snake s in snakes)
                for (int i = Parts(s).Length - 2; i > 0; i--)
                {
                    Boss05Part part = Parts(s)[i];
                    Assert.True(host.RunUntil(() => part.vulnerable && part.isActive && part.gameObject.activeInHierarchy, 20f));
                    Assert.False(Parts(s)[i - 1].vulnerable);
                    part.Hit(part.GetCurrentLife(), HitType.Shot, Owner.player0);
                    Assert.True(part.detached);
                }
            Assert.True(host.RunUntil(() => boss.startingPhase == 2, 5f));

            // Phase 2: the heads refuse shots and take the level's mines' blasts (AoE); the level ends.
            var heads = snakes.Select(s => (Boss05Head)Parts(s)[0]).ToArray();
            Assert.True(host.RunUntil(() => heads.All(h => h.vulnerable), 30f));
            life = Life();
            heads[0].Hit(5, HitType.Shot, Owner.player0);
            Assert.Equal(life, Life());
            // A head's laser hurts the ship it overlaps (well away from the head): the team dies and the retry starts at phase 2.
            var laser = (Transform)heads[0].Get("laserTransform");
            Assert.True(host.RunUntil(() => laser.gameObject.activeInHierarchy && laser.localScale.x >= 1f, 20f));
            SaveManager.instance.preferences.godMode = false;
            PlayerManager ship = host.Ship();
            Assert.True(host.RunUntil(() => { ship.trsf.position = laser.position + laser.up * 5f; return !boss.gameObject.activeSelf; }, 10f));
            SaveManager.instance.preferences.godMode = true;
            Assert.Equal(2, boss.startingPhase);
            Assert.True(host.RunUntil(() => heads.All(h => h.vulnerable && h.gameObject.activeInHierarchy), 30f));
            life = Life();
            DestructibleAOE mine = null;
            Assert.True(host.RunUntil(() => (mine = Object.FindObjectsOfType<DestructibleAOE>().FirstOrDefault(m => m.name == "Mine")) != null, 30f));
            mine.transform.position = heads[0].transform.position;
            mine.Hit(10, HitType.Shot, Owner.player0);
            Assert.True(host.RunUntil(() => Life() < life, 2f));
            foreach (Boss05Head head in heads) head.Hit(head.GetCurrentLife(), HitType.Aoe, Owner.player0);
            Assert.True(host.RunUntil(() => host.EndMenuOpen, 60f));
            Assert.Contains("level ended (GameManager.EndLevel)", host.Events);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
