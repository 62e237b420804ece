using System;
using System.Linq;
using Rewired;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Example.Wiring;

namespace Example
{
    /// <summary>What needs a running level: the jump buttons (TradButtons), the damage dummy (WeaponDamageTester) placed in a
    /// level as a developer would, and the cameras and post-processing of a two-player level (LevelCamera).</summary>
    public partial class GameHost
    {
        public static readonly string[] LevelTools = { "TradButtons", "WeaponDamageTester", "LevelCamera" };

        /// <summary>The jump buttons' scene: end of level 0 with 1 to 4 players, and the credits.</summary>
        GameObject MakeLevelToolScene(string scene)
        {
            if (scene != "TradButtons") return null;
            GameObject root = Make("TradButtons");
            var trad = root.Add<TradButtons>();
            for (int n = 1; n <= 4; n++)
            {
                int players = n;
                Button("EndLevel" + n + "P", root.transform, () => trad.GoToEndLevel(players));
            }
            Button("Credits", root.transform, trad.GoToCredits);
            return root;
        }

        /// <summary>A border image that takes the blurred-border material while the post-process border is on.</summary>
        static Image Blurred(Image image) { image.gameObject.Add<UIBorderBlurredImage>().Set("image", image); return image; }

        void Click(string button) => devRoot.transform.Find(button).GetComponent<Button>().onClick.Invoke();

        public bool RunLevelTool(string name)
        {
            switch (name)
            {
                case "TradButtons": return RunTradButtons();
                case "WeaponDamageTester": return RunWeaponDamageTester();
                case "LevelCamera": return RunLevelCamera();
                default: throw new ArgumentException("unknown tool " + name + " (one of: " + string.Join(", ", Tools.Concat(LevelTools)) + ")");
            }
        }

        /// <summary>Jumps to level 0's end with two players, then (from the tool's scene again) to the credits.</summary>
        bool RunTradButtons()
        {
            OpenDevScene("TradButtons");
            Click("EndLevel2P");
            if (!WaitForPlay()) return false;
            var checkPoints = (CheckPoint[])Game.levelManager.Get("checkPoints");
            Print($"jumped to {SceneManager.GetActiveScene().name} with {Game.playersManager.players.Length} players at checkpoint {CheckPointIndex} of {checkPoints.Length}");
            bool end = CheckPointIndex == checkPoints.Length - 1 && Game.playersManager.players.Length == 2;
            OpenDevScene("TradButtons");
            Click("Credits");
            bool credits = RunUntil(() => InCredits && UnityEngine.Object.FindObjectOfType<CreditsManager>() != null, 30f);
            Print(credits ? $"jumped to the credits ({MainManager.instance.playersCount} player)" : "the credits did not open");
            return end && credits;
        }

        /// <summary>A damage dummy placed above the ship in level 0: the ship fires at it for a second; its display sums the
        /// hits, then goes back to 0 once no hit came for its reset delay.</summary>
        bool RunWeaponDamageTester()
        {
            if (!StartLevel(1, Difficulty.Normal)) return false;
            PlayerManager ship = Ship();
            GameObject go = Layer(Make("WeaponDamageTester"), MobLayer);
            go.transform.position = ship.trsf.position + new Vector3(0f, 4f, 0f);
            go.Add<BoxCollider2D>().size = new Vector2(2f, 1f);
            var display = Make<Text>("Display", go.transform);
            var tester = go.Add<WeaponDamageTester>().Set("resultDisplay", display).Set("resetDelay", 1f).Set("spriteRenderers", new[] { go.Add<SpriteRenderer>() });
            Activate(display);
            go.SetActive(true);
            var counter = go.Add<HitCounter>();
            ReInput.SetElementValue(ControllerType.Keyboard, 0, "W", 1f);
            RunSeconds(1f);
            ReInput.SetElementValue(ControllerType.Keyboard, 0, "W", 0f);
            RunSeconds(0.3f);
            string summed = display.text;
            Print($"damage tester: {counter.Hits} bullets hit it, {tester.totalDamages} damages summed, display '{summed}'");
            RunSeconds(1.5f);
            Print($"damage tester 1.5 s after the last hit: display '{display.text}'");
            return counter.Hits > 0 && summed == counter.Hits.ToString() && display.text == "0";
        }

        string Views() => string.Join("; ", Game.cameraManager.playerCameras.Select((c, i) =>
            $"player {i + 1} view x {c.firstCamera.rect.xMin:F2}-{c.firstCamera.rect.xMax:F2}, sees layer {LayerMask.LayerToName(GameManager.playerLayers[i])}: {(c.firstCamera.cullingMask & 1 << GameManager.playerLayers[i]) != 0}, " +
            $"{LayerMask.LayerToName(GameManager.playerLayers[1 - i])}: {(c.firstCamera.cullingMask & 1 << GameManager.playerLayers[1 - i]) != 0}, camera x {Rig(i).localPosition.x:F2}")) +
            $"; ratio {Shader.GetGlobalFloat("_Ratio"):F2}";

        Transform Rig(int player) => Game.cameraManager.playerCameras[player].GetComponentInChildren<CameraMovement>(true).transform;

        /// <summary>Level 0 with two players: the split views, each culling the other's layer; on a 4:3 window the views get
        /// narrower than the reference and the camera follows its ship; a layer switch runs the switch post-process.</summary>
        bool RunLevelCamera()
        {
            if (!StartLevel(2, Difficulty.Normal)) return false;
            var cameras = Game.cameraManager.playerCameras;
            Print("cameras: " + Views());
            Print($"post-process stack on {cameras[0].postProcessStack.enabled}, blurred border on {cameras[0].postProcessBorder.enabled} (one player only), " +
                $"UI borders around the views: {UnityEngine.Object.FindObjectOfType<UIBorders>().GetComponentsInChildren<UIBorderItem>().Length}");
            bool split = cameras[0].firstCamera.rect.xMax <= 0.5f && cameras[1].firstCamera.rect.xMin >= 0.5f
                && (cameras[0].firstCamera.cullingMask & 1 << GameManager.playerLayers[1]) == 0 && (cameras[1].firstCamera.cullingMask & 1 << GameManager.playerLayers[1]) != 0;
            int width = Screen.width, height = Screen.height;
            Screen.SetResolution(1440, 1080, Screen.fullScreenMode);
            Engine.Step(1);
            Hold("Right Arrow", 1f);
            Print("4:3 window, player 1 moved right: " + Views());
            bool follows = Rig(0).localPosition.x > 0.3f && Rig(0).localPosition.x > Rig(1).localPosition.x + 0.3f;
            Screen.SetResolution(width, height, Screen.fullScreenMode);
            Engine.Step(1);
            SwitchPostProcess effect = cameras[0].switchPostProcess;
            Press("X");
            bool during = RunUntil(() => effect.enabled && effect.switchValue > 0.5f, 1f);
            Print($"layer switch: switch post-process on {effect.enabled}, value {effect.switchValue:F2}");
            RunUntil(() => !Ship().playerSwitcher.IsSwitching(), 3f);
            Print($"switched to layer {(Ship().switchStat ? 1 : 2)}: switch post-process on {effect.enabled}, value {effect.switchValue:F2}");
            return split && follows && during && !effect.enabled;
        }
    }

    /// <summary>The host's probe on the dummy: counts the bullets that met it (the particle collisions it is told of).</summary>
    public class HitCounter : MonoBehaviour
    {
        public int Hits;
        readonly System.Collections.Generic.List<ParticleCollisionEvent> events = new System.Collections.Generic.List<ParticleCollisionEvent>();
        void OnParticleCollision(GameObject other) => Hits += other.GetComponent<ParticleSystem>().GetCollisionEvents(gameObject, events);
    }
}
