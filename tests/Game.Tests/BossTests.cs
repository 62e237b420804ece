/*
 * Covers bosses 00 and 01 and rules every boss shares: reset after a team death, the start phase a
 * trigger sets, and the time bonus. Start boots with an optional Boss option, enables god mode and
 * waits for the boss trigger. TeamDies kills player 1 and checks the reset, the restart and the
 * bonus drain resuming. EndsWithTheTimeBonus lets host.FightBoss finish the boss and checks that
 * the bonus lands in the score. Fields are read and written by string name through Get and Set, so
 * these strings must match the game's field names.
 */
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Bosses 00 and 01 and the shared boss rules, through the example's levels 0 and 1 from the checkpoint before the boss.</summary>
    public class BossTests
    {
        /// <summary>
        /// players and bossOption pass through to StartLevel and Options.Boss. The manager is
        /// returned for tests that read the time-bonus fields.
        /// </summary>
        static (GameHost host, BossManagerBase manager, BossBase boss) Start(Launch launch, int level, int players = 1, string bossOption = null)
        {
            GameHost host = launch.Boot(new Options { Verbose = false, Boss = bossOption });
            Assert.True(host.BootToMainMenu());
            MainManager.instance.startingCheckPoint = 99;
            Assert.True(host.StartLevel(players, Difficulty.Normal, level));
            // The boss's bullets are not what these tests are about: a ship dies only when a test kills it.
            SaveManager.instance.preferences.godMode = true;
            BossManagerBase manager = host.BossManager;
            var boss = (BossBase)manager.Get("boss");
            Assert.False(boss.gameObject.activeSelf);
            Assert.True(host.RunUntil(() => boss.gameObject.activeSelf, 10f));
            Assert.Contains($"boss {boss.name} started at its trigger: phase 0, gauge 100%", host.Events);
            return (host, manager, boss);
        }

        /// <summary>
        /// Reads the boss's currentLife field. The cast requires it to be an int.
        /// </summary>
        static int Life(BossBase boss) => (int)boss.Get("currentLife");

        /// <summary>The team dies: the boss is reset and the level rewinds to the boss's checkpoint, whose trigger starts it again;
        /// the time bonus goes on draining from what was left.</summary>
        static void TeamDies(GameHost host, BossBase boss, int phase)
        {
            SaveManager.instance.preferences.godMode = false;
            host.Ship().Hit(1, HitType.InstaKill, Owner.none);
            Assert.True(host.RunUntil(() => !boss.gameObject.activeSelf, 5f));
            Assert.Contains($"boss {boss.name} reset: the team died; the retry starts at phase {phase}", host.Events);
            // God mode comes back only after the boss has gone inactive, that is, once the death
            // has registered.
            SaveManager.instance.preferences.godMode = true;
            Assert.True(host.RunUntil(() => boss.gameObject.activeSelf, 10f));
            // The bonus is read after the restart and must then fall, showing the countdown is
            // running again.
            float left = (float)host.BossManager.Get("timeBonus");
            Assert.True(host.RunUntil(() => (float)host.BossManager.Get("timeBonus") < left, 10f));
        }

        static void EndsWithTheTimeBonus(GameHost host, BossBase boss)
        {
            // The score taken before the fight lets the bonus be checked as added on top of it.
            long before = GameHost.Game.scoreManager.scores[0];
            Assert.True(host.FightBoss(90f));
            // Single throws unless exactly one destroyed event exists. Split(": ")[1] takes the
            // text after the separator, so "boss Boss00 destroyed; time bonus left: 420" gives
            // "420".
            string left = host.Events.Single(e => e.StartsWith($"boss {boss.name} destroyed; time bonus left: ")).Split(": ")[1];
            Assert.True(long.Parse(left) > 0);
            Assert.Contains($"time bonus: +{left} to player 1", host.Events);
            // The check uses >= because the score can also rise from hits during the fight.
            Assert.True(GameHost.Game.scoreManager.scores[0] >= before + long.Parse(left));
            // Of all the level-ended events, the last must be the GameManager one.
            Assert.Equal("level ended (GameManager.EndLevel)", host.Events.Last(e => e.StartsWith("level ended")));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void Boss00RefusesHitsUntilItsModulesAreOutFallsToShotsRetriesInFullAfterATeamDeathAndEndsTheLevel()
        {
            using var launch = new Launch();
            var (host, _, boss) = Start(launch, 0);
            var module = (Boss00Module)boss.Get("boss00Module1");
            // full is read before any hit, and both a Shot and an OverClock hit must leave it
            // unchanged.
            int full = Life(boss);
            // Sliding in, the modules refuse every hit: the gauge stays full.
            module.Hit(5, HitType.Shot, Owner.player0);
            module.Hit(5, HitType.OverClock, Owner.player0);
            Assert.Equal(full, Life(boss));

            // FightBoss takes a stop condition here: fight until Module1 is inactive, for at most
            // 30 seconds.
            Assert.True(host.FightBoss(30f, () => !module.isActive));
            Assert.Contains("boss part destroyed: Module1", host.Events);
            Assert.True(Life(boss) < full);
            TeamDies(host, boss, 0);
            // The phase-0 death restores the full gauge and the module. The two start events show
            // the trigger fired twice.
            Assert.Equal(full, Life(boss));
            Assert.Equal(2, host.Events.Count(e => e == "boss Boss00 started at its trigger: phase 0, gauge 100%"));
            Assert.True(module.isActive);
            EndsWithTheTimeBonus(host, boss);
        }

        [Fact]
        public void Boss01GoesFromModulesToPadsToCoreRetriesFromThePadsAfterATeamDeathAndEndsTheLevel()
        {
            using var launch = new Launch();
            var (host, _, boss) = Start(launch, 1);
            var pads = (Boss01Pad[])boss.Get("pads");
            Assert.True(host.FightBoss(40f, () => pads.Count(p => !p.isActive) == 1));
            Assert.Contains("boss Boss01: phase 1", host.Events);
            TeamDies(host, boss, 1);
            // The retry starts from the pads, all four back, the modules' share of the gauge gone.
            int lifeAtPhase1 = (int)boss.Get("totalLife") - (int)boss.Get("phase0Life");
            Assert.Equal(lifeAtPhase1, Life(boss));
            Assert.Contains($"boss Boss01 started at its trigger: phase 1, gauge {100 * lifeAtPhase1 / (int)boss.Get("totalLife")}%", host.Events);
            Assert.All(pads, p => Assert.True(p.isActive));
            EndsWithTheTimeBonus(host, boss);
            // Destroyed, it went all the way back to 2 below its begin position (0, 3) before its last spin.
            Assert.Equal(1f, boss.transform.localPosition.y, 2);
        }

        [Fact]
        public void ATriggerStartingTheBossAtANewPhaseResetsTheDeathCount()
        {
            using var launch = new Launch();
            GameHost host = launch.Boot(new Options { Verbose = false });
            Assert.True(host.BootToMainMenu());
            MainManager.instance.startingCheckPoint = 99;
            Assert.True(host.StartLevel(1, Difficulty.Normal, 1));
            // Set returns its target, so the calls chain. The trigger is set to start the boss at
            // phase 1 before time is run.
            Object.FindObjectOfType<BossTrigger>().Set("setPhase", true).Set("phase", 1);
            // deathCount is seeded with 3 so that its reset to 0 shows.
            GameHost.Game.dropManager.Set("deathCount", 3);
            Assert.True(host.RunUntil(() => host.Events.Any(e => e.StartsWith("boss Boss01 started at its trigger: phase 1,")), 10f));
            Assert.Equal(0, (int)GameHost.Game.dropManager.Get("deathCount"));
        }

        [Fact]
        public void TheTimeBonusDrainsOnceForAllPlayersAndIsGivenOnceToEachLivingPlayer()
        {
            using var launch = new Launch();
            // Two players and the "tester" boss option. The destroyed event later names
            // BossDestructionTester.
            var (host, manager, boss) = Start(launch, 0, 2, "tester");
            // The bonus counts down once both players' gauges are shown: at one rate, not one per player's UI.
            float start = (float)manager.Get("timeBonusStart"), duration = (float)manager.Get("timeBonusDuration");
            Assert.True(host.RunUntil(() => (float)manager.Get("timeBonus") < start, 10f));
            float bonus = (float)manager.Get("timeBonus");
            host.RunSeconds(3f);
            // The expected drain over 3 seconds is 3*start/duration, within ±5%. For example,
            // start 1000 and duration 100 give 30, with 28.5 to 31.5 allowed. Twice that rate
            // falls outside the range.
            Assert.InRange(bonus - (float)manager.Get("timeBonus"), 0.95f * 3f * start / duration, 1.05f * 3f * start / duration);

            SaveManager.instance.preferences.godMode = false;
            // Player 2 (index 1) is killed, so only player 1 is alive when the bonus is paid.
            host.Ship(1).Hit(1, HitType.InstaKill, Owner.none);
            Assert.True(host.RunUntil(() => !host.Ship(1).isAlive, 2f));
            // Clone copies the array of longs, so later score changes do not alter before.
            long[] before = (long[])GameHost.Game.scoreManager.scores.Clone();
            // Each part takes a 100-point Shot from player 0, and the test then waits for the
            // level to end.
            foreach (BossPartBase part in (BossPartBase[])boss.Get("parts")) part.Hit(100, HitType.Shot, Owner.player0);
            Assert.True(host.RunUntil(() => host.Events.Contains("level ended (GameManager.EndLevel)"), 10f));
            long given = long.Parse(host.Events.Single(e => e.StartsWith("boss BossDestructionTester destroyed")).Split(": ")[1]);
            // There must be exactly one time-bonus event, and it goes to player 1.
            Assert.Equal(new[] { $"time bonus: +{given} to player 1" }, host.Events.Where(e => e.StartsWith("time bonus")).ToArray());
            Assert.True(GameHost.Game.scoreManager.scores[0] >= before[0] + given);
            // The strict less-than confirms player 2's score did not gain the bonus.
            Assert.True(GameHost.Game.scoreManager.scores[1] < before[1] + given);
            Assert.Empty(Engine.Exceptions);
        }
    }
}
