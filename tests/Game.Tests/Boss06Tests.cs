using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Boss06 from Level6's last checkpoint through the example's set-up: its phases with the hits each accepts, a team
    /// death and the retry, then the end cinematic (the ships merge into a new boss) to the end-of-level UI.</summary>
    public class Boss06Tests
    {
        [Fact]
        public void Boss06FallsPhaseByPhaseThenTheCinematicOpensTheEndScreen()
        {
            using var launch = new Launch();
            GameHost host = launch.Boot();
            Assert.True(host.BootToMainMenu());
            MainManager.instance.startingCheckPoint = 99;
            Assert.True(host.StartLevel(1, Difficulty.Normal, 6));
            var boss = (Boss06)host.BossManager.Get("boss");
            var phases = new[] { (BossPartBase)boss.Get("phase0"), (BossPartBase)boss.Get("phase1"), (BossPartBase)boss.Get("phase2") };
            Assert.True(host.RunUntil(() => boss.gameObject.activeSelf, 20f));
            Assert.Contains("boss Boss06 started at its trigger: phase 0, gauge 100%", host.Events);

            void Kill(int p, HitType type)
            {
                BossPartBase phase = phases[p];
                Assert.True(host.RunUntil(() => phase.vulnerable && phase.isActive, 90f));
                phase.Hit(phase.GetCurrentLife(), type, Owner.player0);
                Assert.False(phase.isActive);
            }

            // Phase 0: the escort falls, the core opens and takes shots. Phase 1: the halves open and take shots; a team death
            // there resets the boss and the retry starts at phase 1.
            var sideKick = ((Boss06Phase0)phases[0]).sideKicks[0];
            Assert.True(host.RunUntil(() => sideKick.vulnerable, 20f));
            sideKick.Hit(sideKick.GetCurrentLife(), HitType.Shot, Owner.player0);
            Kill(0, HitType.Shot);
            Assert.True(host.RunUntil(() => boss.startingPhase == 1 && phases[1].isActive && !phases[1].spawning, 30f));
            host.Ship().Hit(1, HitType.InstaKill, Owner.none);
            Assert.True(host.RunUntil(() => !boss.gameObject.activeSelf, 5f));
            Assert.True(host.RunUntil(() => boss.gameObject.activeSelf, 30f));
            Assert.Equal(1, boss.startingPhase);
            // A charge cut short by the phase's death takes its hit box with it.
            var parts = (Boss06Phase1Parts)phases[1].Get("partsOn");
            parts.Charge();
            Kill(1, HitType.Shot);
            Assert.False(((GameObject)parts.Get("hitBox")).activeSelf);

            // Phase 2: the core refuses shots; overclock hits lower the gauge and stun it, until the boss is destroyed.
            BossPartBase core = phases[2];
            Assert.True(host.RunUntil(() => core.vulnerable && core.isActive, 60f));
            int life = core.GetCurrentLife();
            core.Hit(5, HitType.Shot, Owner.player0);
            Assert.Equal(life, core.GetCurrentLife());
            core.Hit(5, HitType.OverClock, Owner.player0);
            Assert.Equal(life - 5, core.GetCurrentLife());
            Assert.NotNull(core.Get("stunCoroutine"));
            Kill(2, HitType.OverClock);

            // The cinematic: the ships merge into the new boss, which fires its grid pattern; then the end-of-level UI opens.
            var cinematic = Object.FindObjectOfType<Boss06EndLevelCinematic>();
            var newBoss = (SpriteRenderer)cinematic.Get("newBossSprite");
            Assert.True(host.RunUntil(() => newBoss.enabled && !host.Ship().gameObject.activeSelf, 60f));
            Assert.True(host.RunUntil(() => Object.FindObjectsOfType<Boss06Phase2GridCell>().Any(), 30f));
            Assert.True(host.RunUntil(() => host.EndMenuOpen || host.EndUI.transform.Find("PressAnyButton").gameObject.activeSelf, 60f));
            Assert.Contains("level ended (GameManager.EndLevel)", host.Events);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
