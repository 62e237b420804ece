/*
 * Plays bosses 02 and 03 with a scripted pilot. Start boots the game, starts the level, turns on
 * god mode and waits for the boss trigger to activate the boss. Fight then steers player 1 frame
 * by frame toward a hittable collider while fire is held. DieAndRetry kills the team and checks
 * that the boss resets and restarts at the phase it reached. EndsWithTheTimeBonus fights on to the
 * end and checks the level end and the time bonus. God mode is shared state that DieAndRetry
 * switches off only for the kill.
 */
using System;
using System.Linq;
using Example;
using Rewired;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Bosses 02 and 03 through the example's levels 2 and 3, from the checkpoint before the boss.</summary>
    public class Boss02To03Tests
    {
        /// <summary>
        /// startingCheckPoint must be set before StartLevel. The boss starts inactive, and the
        /// method waits up to 10 seconds for the trigger to activate it.
        /// </summary>
        static (GameHost host, BossBase boss) Start(Launch launch, int level)
        {
            GameHost host = launch.Boot();
            Assert.True(host.BootToMainMenu());
            MainManager.instance.startingCheckPoint = 99;
            // The arguments are player count, difficulty and level index, as in BossTests.Start.
            Assert.True(host.StartLevel(1, Difficulty.Normal, level));
            // The boss's bullets are not what these tests are about: the ship only dies when a test kills it.
            SaveManager.instance.preferences.godMode = true;
            var boss = (BossBase)host.BossManager.Get("boss");
            Assert.False(boss.gameObject.activeSelf);
            Assert.True(host.RunUntil(() => boss.gameObject.activeSelf, 10f));
            Assert.Contains(host.Events, e => e == $"boss {boss.name} started at its trigger: phase 0, gauge 100%");
            return (host, boss);
        }

        /// <summary>
        /// A Boss02Part collider counts whatever its state. BossPartBase and Boss02Core colliders
        /// count only while they are both vulnerable and active.
        /// </summary>
        static bool Hittable(Collider2D c) => c.GetComponent<Boss02Part>() != null
            || (c.GetComponent<BossPartBase>() is BossPartBase p && p.vulnerable && p.isActive) || (c.GetComponent<Boss02Core>() is Boss02Core core && core.vulnerable && core.isActive);

        /// <summary>Player 1 fires, switching to the layer of the lowest part that can be hit and steering under it, until done.</summary>
        static bool Fight(GameHost host, BossBase boss, Func<bool> done, float seconds)
        {
            PlayerManager ship = host.Ship();
            // The loop ends only when done() holds or Time.time passes end, so it depends on
            // Engine.Step moving Time.time forward.
            float end = Time.time + seconds;
            // Both arrows are written together, so a new direction never leaves the opposite key
            // held from an earlier frame.
            void Keys(float left, float right) { ReInput.SetElementValue(ControllerType.Keyboard, 0, "Left Arrow", left); ReInput.SetElementValue(ControllerType.Keyboard, 0, "Right Arrow", right); }
            // W stays held for the whole fight and is released after the loop.
            ReInput.SetElementValue(ControllerType.Keyboard, 0, "W", 1f);
            while (!done() && Time.time < end)
            {
                Engine.Step(1);
                // A collider is on the ship's layer when the switch stat taken from its x position
                // equals the ship's current switchStat.
                bool Here(Collider2D c) => PlayersSwitchManager.GetSwitchStatFromPosition(c.transform.position.x) == ship.switchStat;
                // Colliders on the ship's own layer sort first, then the lowest by y. For example,
                // one at y=5 on this layer beats one at y=2 on another layer. FirstOrDefault gives
                // null when nothing is hittable.
                Collider2D target = boss.GetComponentsInChildren<Collider2D>().Where(c => c.enabled && Hittable(c)).OrderBy(c => Here(c) ? 0 : 1).ThenBy(c => c.transform.position.y).FirstOrDefault();
                // With no target, or a ship not ready, the arrows are released and time keeps
                // stepping while fire stays held.
                if (target == null || !ship.IsAliveAndReady()) { Keys(0f, 0f); continue; }
                if (!Here(target))
                {
                    // X is pressed only while no switch is running, so the layer change is asked
                    // for once and rechecked on later frames.
                    if (!ship.playerSwitcher.IsSwitching()) host.Press("X");
                    continue;
                }
                float dx = target.transform.position.x - ship.trsf.position.x;
                // The 0.2 dead zone keeps the ship from jittering: dx = -0.5 presses Left, while
                // dx = 0.1 presses neither key.
                Keys(dx < -0.2f ? 1f : 0f, dx > 0.2f ? 1f : 0f);
            }
            Keys(0f, 0f);
            ReInput.SetElementValue(ControllerType.Keyboard, 0, "W", 0f);
            // done() is evaluated again, so a timeout returns false.
            return done();
        }

        /// <summary>The team dies mid-fight: the boss resets, and comes back at its trigger from the phase it reached.</summary>
        static void DieAndRetry(GameHost host, BossBase boss, int phase)
        {
            // God mode is off only long enough for the InstaKill to land, then it is back on for
            // the retry.
            SaveManager.instance.preferences.godMode = false;
            host.Ship().Hit(1, HitType.InstaKill, Owner.none);
            SaveManager.instance.preferences.godMode = true;
            Assert.True(host.RunUntil(() => !boss.gameObject.activeSelf, 5f));
            Assert.Contains(host.Events, e => e == $"boss {boss.name} reset: the team died; the retry starts at phase {phase}");
            // The wait here is 20 seconds, against 5 for the reset, because the boss has to come
            // back through its trigger.
            Assert.True(host.RunUntil(() => boss.gameObject.activeSelf, 20f));
            Assert.Contains(host.Events, e => e.StartsWith($"boss {boss.name} started at its trigger: phase {phase},"));
        }

        static void EndsWithTheTimeBonus(GameHost host, BossBase boss, Func<bool> destroyed)
        {
            Assert.True(Fight(host, boss, destroyed, 120f));
            Assert.True(host.RunUntil(() => host.Events.Contains("level ended (GameManager.EndLevel)"), 15f));
            Assert.Contains(host.Events, e => e.StartsWith("time bonus: +") && e.EndsWith(" to player 1"));
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void Boss02PartsThenCoresAreShotDownAndATeamDeathRetriesFromThePhaseReached()
        {
            using var launch = new Launch();
            var (host, boss) = Start(launch, 2);
            // The fight stops as soon as startingPhase reaches 1, with the death then taken in
            // phase 1.
            Assert.True(Fight(host, boss, () => boss.startingPhase == 1, 90f));
            Assert.Contains(host.Events, e => e.StartsWith("boss gauge: "));
            DieAndRetry(host, boss, 1);
            // After the retry the gauge holds exactly the phase 1 and phase 2 lives, so phase 0's
            // share is not restored.
            Assert.Equal((int)boss.Get("phase1Life") + (int)boss.Get("phase2Life"), (int)boss.Get("currentLife"));
            EndsWithTheTimeBonus(host, boss, () => GameHost.Game.levelEnded);
        }

        [Fact]
        public void Boss03CargosRearSectionAndCoreAreShotDownAndATeamDeathRetriesFromThePhaseReached()
        {
            using var launch = new Launch();
            var (host, boss) = Start(launch, 3);
            Assert.True(Fight(host, boss, () => boss.startingPhase == 1, 90f));
            var back = (Boss03CoreBack)boss.Get("coreBack");
            // The rear core must turn vulnerable before the team is killed.
            Assert.True(host.RunUntil(() => back.vulnerable, 20f));
            DieAndRetry(host, boss, 1);
            Assert.Equal((int)boss.Get("phase1Life") + (int)boss.Get("phase2Life"), (int)boss.Get("currentLife"));
            EndsWithTheTimeBonus(host, boss, () => GameHost.Game.levelEnded);
            // The rear section's destruction is logged under the part name CoreBack.
            Assert.Contains(host.Events, e => e == "boss part destroyed: CoreBack");
        }
    }
}
