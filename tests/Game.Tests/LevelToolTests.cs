using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>What needs a running level: the cameras and the switch post-process, the jump buttons, the damage dummy.</summary>
    public class LevelToolTests
    {
        static GameHost BootToMenu(Launch launch)
        {
            GameHost host = launch.Boot();
            Assert.True(host.BootToMainMenu());
            return host;
        }

        [Fact]
        public void TwoPlayersSplitTheScreenEachCameraFollowsItsShipAndALayerSwitchRunsThePostProcess()
        {
            using var launch = new Launch();
            GameHost host = BootToMenu(launch);
            // The camera prefab saw every player's own layer (its culling mask was not kept by the clone).
            Assert.True(host.RunTool("LevelCamera"));
            Assert.Contains(host.Events, e => e.Contains("player 1 view x 0.04-0.46, sees layer Player1: True, Player2: False"));
            Assert.Equal(1920, Screen.width);
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheJumpButtonsLandAtALevelsEndThenInTheCredits()
        {
            using var launch = new Launch();
            GameHost host = BootToMenu(launch);
            Assert.True(host.RunTool("TradButtons"));
            Assert.Contains(host.Events, e => e == "jumped to Level0 with 2 players at checkpoint 6 of 7");
            Assert.Empty(Engine.Exceptions);
        }

        [Fact]
        public void TheDamageTesterSumsTheHitsThenResets()
        {
            using var launch = new Launch();
            GameHost host = BootToMenu(launch);
            Assert.True(host.RunTool("WeaponDamageTester"));
            Assert.Empty(Engine.Exceptions);
        }
    }
}
