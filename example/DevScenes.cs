/*
 * Builds developer-tool scenes on demand and runs each tool as its user would, reporting pass or
 * fail. OpenDevScene subscribes a sceneLoaded handler, loads the scene and waits while
 * FillDevScene picks a builder by scene name and stores the built root in devRoot. RunTool
 * dispatches by tool name: most cases open the tool's scene, drive it with simulated keys, clicks,
 * field flags and engine steps, print what happened and return a check on the resulting state. The
 * Make helpers only run from the load handler, so they build into the scene that has just loaded;
 * devFill, devRoot and refillLogo carry state between those calls.
 */
using System;
using System.IO;
using System.Linq;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using static Example.Wiring;

namespace Example
{
    /// <summary>The developer tools, the demo-end screens and the UI sounds: what the game's own flow never loads, each
    /// placed in a small scene of its own as the editor's test scene would hold it, and driven as its user would.</summary>
    public partial class GameHost
    {
        /// <summary>
        /// Names RunTool accepts. Most are also the scene OpenDevScene loads, but the two demo-end
        /// tools load "LoadingDemoEnd" and "LoadingDemoSteamEnd", StartDemo loads "Demo", and
        /// SecretSong loads no scene at all.
        /// </summary>
        public static readonly string[] Tools =
        {
            "TestLeaderboard2", "SoundMixTool", "SoundTesterTool", "DynamicMusicTest", "ScreenShooter", "CheckLayerUsage",
            "PerformanceMonitoring", "ForceFrameRate", "DisplayBuildInfos", "UILoadingDemoEnd", "UILoadingDemoSteamEnd",
            "StartDemo", "PostProcess", "UISounds", "SecretSong"
        };

        /// <summary>
        /// The sceneLoaded handler last subscribed; it is kept so the next OpenDevScene can
        /// unsubscribe it before adding its own.
        /// </summary>
        static Action<Scene, LoadSceneMode> devFill;
        /// <summary>
        /// Set by FillDevScene; OpenDevScene clears it before loading and polls it to know that the
        /// fill has run.
        /// </summary>
        GameObject devRoot;
        /// <summary>
        /// Raised by MakeStartDemo so that the next load of the "Logo" scene is rebuilt once by
        /// MakeLogoScene; FillDevScene lowers it again, so later Logo loads are left as they are.
        /// </summary>
        bool refillLogo;

        /// <summary>Loads the named scene and fills it with the tool's objects, as the editor's test scene holds them: alone
        /// with the persistent managers, or over the open scenes (a loading screen); returns its root.</summary>
        public GameObject OpenDevScene(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            // Without this removal every call would add one more handler, and each later scene
            // load would be filled once per handler.
            if (devFill != null) SceneManager.sceneLoaded -= devFill;
            // The handler ignores the load mode and dispatches only on the scene's name. Any scene
            // loaded while it stays subscribed goes through FillDevScene, including ones a tool
            // loads on its own, such as "Logo".
            devFill = (scene, mode) => FillDevScene(scene.name);
            SceneManager.sceneLoaded += devFill;
            // Cleared so that the wait below can only end on the fill of this load, not on an
            // earlier one.
            devRoot = null;
            SceneManager.LoadScene(name, mode);
            // Steps the game until the fill has set a root, giving up after one second. A scene
            // whose fill sets nothing (Logo, or an unknown name) leaves devRoot null, and null is
            // what the method returns.
            RunUntil(() => devRoot != null, 1f);
            // With an additive load the previous scene would stay active; making the new one
            // active sends objects created afterwards into it.
            SceneManager.SetActiveScene(SceneManager.GetSceneByName(name));
            return devRoot;
        }

        void FillDevScene(string scene)
        {
            // Each case builds a tool's objects and stores their root. Cases are keyed by scene
            // name, which for the demo-end screens and StartDemo differs from the tool name.
            switch (scene)
            {
                case "TestLeaderboard2": devRoot = MakeTestLeaderboard(); break;
                case "SoundMixTool": devRoot = MakeSoundMixTool(); break;
                // Three sounds in the order shot, hit, bonus; the SoundTesterTool run below pages
                // through this list.
                case "SoundTesterTool": devRoot = Make<SoundTesterTool>("SoundTesterTool").Set("soundDatas", new[] { Sound("shot"), Sound("hit"), Sound("bonus") }).gameObject; break;
                case "DynamicMusicTest": devRoot = MakeDynamicMusicTest(); break;
                case "ScreenShooter": devRoot = MakeScreenShooter(); break;
                case "CheckLayerUsage": devRoot = MakeCheckLayerUsage(); break;
                case "PerformanceMonitoring": devRoot = MakeFpsDisplay(); break;
                // The 30 set here is the value the ForceFrameRate run reads back from
                // Application.targetFrameRate.
                case "ForceFrameRate": devRoot = Make<ForceFrameRate>("ForceFrameRate").Set("frameRate", 30).gameObject; break;
                case "DisplayBuildInfos": devRoot = MakeBuildInfos(); break;
                case "LoadingDemoEnd": devRoot = MakeDemoEnd(); break;
                case "LoadingDemoSteamEnd": devRoot = MakeDemoSteamEnd(); break;
                case "Demo": devRoot = MakeStartDemo(); break;
                case "PostProcess": devRoot = MakePostProcess(); break;
                case "UISounds": devRoot = MakeUISounds(); break;
                // Returns before the activation below because this case sets no root, and it
                // rebuilds the logo scene only once per StartDemo.
                case "Logo": if (refillLogo) { refillLogo = false; MakeLogoScene(); } return;
                // Any other name is offered to the level-tool builder; a null result means no
                // builder matched, and nothing is activated.
                default: if ((devRoot = MakeLevelToolScene(scene)) == null) return; break;
            }
            // The root is switched on only after its whole tree has been built and its fields set.
            devRoot.SetActive(true);
        }

        /// <summary>Runs a tool from the main menu and prints what it does; false if it did not do its job.</summary>
        public bool RunTool(string name)
        {
            // Tool names that are not listed fall through to RunLevelTool.
            switch (name)
            {
                case "TestLeaderboard2": return RunTestLeaderboard();
                case "SoundMixTool": return RunSoundMixTool();
                case "SoundTesterTool":
                {
                    OpenDevScene(name);
                    // With the list shot, hit, bonus, the check below expects this sequence of two
                    // steps down, one up and Backspace to end with "hit", the second sound,
                    // playing.
                    PressKey(KeyCode.PageDown); PressKey(KeyCode.PageDown); PressKey(KeyCode.PageUp); PressKey(KeyCode.Backspace);
                    Print("sound tester: playing " + string.Join(", ", Playing()));
                    return Playing().Contains("hit");
                }
                case "DynamicMusicTest": return RunDynamicMusicTest();
                case "ScreenShooter": return RunScreenShooter();
                case "CheckLayerUsage":
                {
                    var tool = OpenDevScene(name).GetComponent<CheckLayerUsage>();
                    // Log length before the check, so that only the lines it writes are printed
                    // and searched.
                    int from = UnityEngine.Debug.Lines.Count;
                    tool.check = true;
                    // The raised flag is acted on during the tool's next update, hence one step.
                    Engine.Step(1);
                    foreach (string line in UnityEngine.Debug.Lines.Skip(from)) Print("layer check: " + line);
                    // If the summary line is missing, the empty string makes the EndsWith test
                    // below fail.
                    string unused = UnityEngine.Debug.Lines.Skip(from).FirstOrDefault(l => l.StartsWith("Unused layers in CheckLayerUsage: ")) ?? "";
                    // Passes only when the unused list ends with DevUnused and leaves out DevUsed,
                    // the layer given to the marked child in MakeCheckLayerUsage.
                    return unused.EndsWith("DevUnused") && !unused.Contains("DevUsed");
                }
                case "PerformanceMonitoring":
                {
                    var texts = OpenDevScene(name).GetComponentsInChildren<TextMeshProUGUI>();
                    // Seven seconds give the display several of the one-second samples set up in
                    // MakeFpsDisplay; texts[0] is the first text in the hierarchy, the one created
                    // first.
                    RunSeconds(7f);
                    Print("fps display: " + string.Join(" | ", texts.Select(t => t.text)));
                    return texts[0].text == "FPS = 60";
                }
                case "ForceFrameRate":
                    OpenDevScene(name);
                    Print("target frame rate: " + Application.targetFrameRate);
                    // Compares with the frame rate of 30 given to the tool in FillDevScene.
                    return Application.targetFrameRate == 30;
                case "DisplayBuildInfos":
                {
                    string text = OpenDevScene(name).GetComponentInChildren<TextMeshProUGUI>().text;
                    Print("build infos: " + text);
                    // Compares with the infos string written into the asset in MakeBuildInfos.
                    return text == "v1.0.0 build 42";
                }
                // Both demo-end tools run the same routine; only the flag chooses between the two
                // screens.
                case "UILoadingDemoEnd": return RunDemoEnd(false);
                case "UILoadingDemoSteamEnd": return RunDemoEnd(true);
                case "StartDemo": return RunStartDemo();
                case "PostProcess": return RunPostProcess();
                case "UISounds": return RunUISounds();
                case "SecretSong": return RunSecretSong();
                // Any name not listed above is handed to the level-tool runner.
                default: return RunLevelTool(name);
            }
        }

        // ---- helpers ----

        public void PressKey(KeyCode key)
        {
            // The key is held for two steps so that the tool's update sees it down. The extra step
            // after release means the next press starts from a released key.
            UnityEngine.Input.SetKey(key, true);
            Engine.Step(2);
            UnityEngine.Input.SetKey(key, false);
            Engine.Step(1);
        }

        /// <summary>
        /// Every AudioSource on the sound player's object; Playing reads the clip names of those
        /// that are playing.
        /// </summary>
        AudioSource[] SoundSources => SoundPlayer.instance.GetComponents<AudioSource>();

        /// <summary>The clips the sound player's sources are playing.</summary>
        public string[] Playing() => SoundSources.Where(s => s.isPlaying).Select(s => s.clip.name).ToArray();

        /// <summary>
        /// Read through the private "audioSources" field. Index 0 is the primary layer and index 1
        /// the secondary, as RunDynamicMusicTest checks them.
        /// </summary>
        public AudioSource[] MusicSources => (AudioSource[])MainManager.instance.soundManager.dynamicMusicPlayer.Get("audioSources");

        /// <summary>
        /// For example "track B (1.00)"; several playing sources are joined with " + ", and the
        /// result is empty when none is playing.
        /// </summary>
        public string Music() => string.Join(" + ", MusicSources.Where(s => s.isPlaying).Select(s => $"{s.clip.name} ({s.volume:F2})"));

        /// <summary>
        /// Reads an exposed parameter of the mixer, printed by the runs as decibels.
        /// </summary>
        public float MixerValue(string name) { Mixer.GetFloat(name, out float v); return v; }

        // ---- TestLeaderboard2 ----

        GameObject MakeTestLeaderboard()
        {
            // Two Story entries for one player on board index 0. RunTestLeaderboard expects both
            // back, with the higher-scored entry, whose name matches playerName, first.
            var tool = Make<TestLeaderboard2>("TestLeaderboard2");
            tool.leaderboardManager = LeaderboardManager.instance;
            tool.leaderboardEntries = new[]
            {
                new LeaderboardEntry { playerName = "ada", score = 12000, leaderboardGameMode = LeaderboardGameMode.Story, playersCount = 1, difficulty = Difficulty.Hard, levelReached = -1, leaderboardIndex = 0 },
                new LeaderboardEntry { playerName = "bob", score = 8000, leaderboardGameMode = LeaderboardGameMode.Story, playersCount = 1, difficulty = Difficulty.Normal, levelReached = -1, leaderboardIndex = 0 },
            };
            tool.testEntry = -1;
            // The Story board for index 0 and one player; it is the same board the run reads after
            // sending.
            tool.leaderboardName = LeaderboardUtilities.GetLeaderboardName(LeaderboardGameMode.Story, 0, 1);
            tool.leaderboardGameMode = LeaderboardGameMode.Story;
            tool.pageSize = 10;
            tool.playerName = "ada";
            // Three random scores between 100 and 200, for one player, go to the Infinite board;
            // the run then reads that board back.
            tool.randomScoreMin = 100; tool.randomScoreMax = 200; tool.randomScoresCount = 3; tool.randomScoresPlayersCount = 1;
            tool.randomScoresGameMode = LeaderboardGameMode.Infinite;
            return tool.gameObject;
        }

        /// <summary>Reads the board page as the tool's "get scores" tick shows it.</summary>
        public string[] LeaderboardPage(TestLeaderboard2 tool, string board, LeaderboardGameMode mode)
        {
            // Points the tool at a board, raises its getScores flag, lets 0.2 s run, and formats
            // each entry the manager now holds as "position. name score".
            tool.leaderboardName = board;
            tool.leaderboardGameMode = mode;
            tool.getScores = true;
            RunSeconds(0.2f);
            return LeaderboardManager.instance.GetLeaderboardPageEntries().Select(e => $"{e.position}. {e.playerName} {e.score}").ToArray();
        }

        bool RunTestLeaderboard()
        {
            // The order is: send the entries, read the Story page, log the getPlayer output, send
            // random scores, then read the Infinite page.
            var tool = OpenDevScene("TestLeaderboard2").GetComponent<TestLeaderboard2>();
            tool.sendScore = true;
            RunSeconds(0.5f);
            string[] page = LeaderboardPage(tool, tool.leaderboardName, LeaderboardGameMode.Story);
            Print($"board {tool.leaderboardName}: {string.Join(", ", page)}");
            // Log length before getPlayer, so that only that request's lines are printed.
            int from = UnityEngine.Debug.Lines.Count;
            tool.getPlayer = true;
            RunSeconds(0.2f);
            Print("get player: " + string.Join(", ", UnityEngine.Debug.Lines.Skip(from)));
            tool.sendRandomScores = true;
            RunSeconds(0.5f);
            string infinite = LeaderboardUtilities.GetLeaderboardName(LeaderboardGameMode.Infinite, 0, 1);
            string[] randoms = LeaderboardPage(tool, infinite, LeaderboardGameMode.Infinite);
            Print($"board {infinite}: {string.Join(", ", randoms)}");
            // Passes when the Story page holds exactly the two sent entries, the expected one
            // first, and the Infinite board is not empty.
            return page.Length == 2 && page[0].Contains("ada") && randoms.Length > 0;
        }

        // ---- SoundMixTool ----

        GameObject MakeSoundMixTool()
        {
            // The canvas that holds the tool. Its children Names, PlayButtons, ForcedPitchButtons,
            // VolumeSliders and Volumes are the column roots the run finds by name.
            GameObject canvas = Make("SoundMixCanvas", null, true);
            canvas.Add<Canvas>();
            // Prefabs the tool clones once per sound. They are handed to it below, found again
            // under Prefabs by these same names.
            Button("PlayButton", Prefabs, null);
            Button("PlayForcedPitchButton", Prefabs, null);
            var slider = Make<Slider>("VolumeSlider", Prefabs);
            slider.gameObject.SetActive(true);
            Text("Text", Prefabs);
            // Each column root is an active RectTransform directly under the canvas.
            RectTransform Root(string n) { var go = Make(n, canvas.transform, true); go.SetActive(true); return (RectTransform)go.transform; }
            // The run expects a slider value of 0.37 to give a laser volume of 0.4 with this
            // precision of 10, and NextMusic to move from track A to track B.
            var tool = canvas.Add<SoundMixTool>()
                .Set("soundDatas", new[] { Sound("laser"), Sound("explosion") }).Set("musics", new[] { Clip("track A", 60f), Clip("track B", 60f) })
                .Set("playButtonGameObject", Prefabs.Find("PlayButton").gameObject).Set("playButtonsForcedPitchGameObject", Prefabs.Find("PlayForcedPitchButton").gameObject)
                .Set("volumeSliderGameObject", slider.gameObject).Set("textGameObject", Prefabs.Find("Text").gameObject)
                .Set("namesTextRoot", Root("Names")).Set("playButtonRoot", Root("PlayButtons")).Set("playButtonsForcedPitchRoot", Root("ForcedPitchButtons"))
                .Set("volumeSlidersRoot", Root("VolumeSliders")).Set("volumesTextRoot", Root("Volumes"))
                .Set("sliderPrecision", 10).Set("soundRepeatDelay", 0.25f).Set("forcedPitch", 2f);
            return canvas;
        }

        bool RunSoundMixTool()
        {
            GameObject canvas = OpenDevScene("SoundMixTool");
            var tool = canvas.GetComponent<SoundMixTool>();
            // Children are taken by index in soundDatas order: 0 is laser and 1 is explosion.
            Transform Child(string root, int i) => canvas.transform.Find(root).GetChild(i);
            // Clicking the second play button should play the explosion sound.
            Child("PlayButtons", 1).GetComponent<Button>().onClick.Invoke();
            Engine.Step(1);
            Print("play explosion: playing " + string.Join(", ", Playing()));
            // The first slider belongs to the laser, whose SoundData is read back below to see the
            // rounded volume.
            Child("VolumeSliders", 0).GetComponent<Slider>().value = 0.37f;
            var laser = ((SoundData[])tool.Get("soundDatas"))[0];
            Print($"laser volume slider to 0.37: volume {laser.volume}, text '{Child("Volumes", 0).GetComponent<TextMeshProUGUI>().text}'");
            tool.NextMusic();
            RunSeconds(0.5f);
            Print("next music: " + Music());
            // Holds S for two steps and releases it; the check below expects no sound playing
            // afterwards.
            UnityEngine.Input.SetKey(KeyCode.S, true);
            Engine.Step(2);
            UnityEngine.Input.SetKey(KeyCode.S, false);
            Print("S held: playing " + Playing().Length + " sounds");
            return Mathf.Approximately(laser.volume, 0.4f) && Music().StartsWith("track B") && Playing().Length == 0;
        }

        // ---- DynamicMusicTest and DynamicMusicTrigger ----

        GameObject MakeDynamicMusicTest()
        {
            GameObject root = Make("DynamicMusicTest");
            // The test gets the game's sound manager and three 60-second clips; the run switches
            // layers with D and goes to the boss track with S.
            var test = root.Add<DynamicMusicTest>();
            test.soundManager = MainManager.instance.soundManager;
            test.dynamicClip1 = Clip("calm layer", 60f);
            test.dynamicClip2 = Clip("action layer", 60f);
            test.bossClip = Clip("boss track", 60f);
            // A music trigger of a level: its box crossed by a body goes to the secondary layer.
            var trigger = Make<DynamicMusicTrigger>("DynamicMusicTrigger", root.transform).Set("targetAudioSource", 1).Set("automatic", false);
            // The trigger's box is 10 by 1 and centred at y = 5. Its targetAudioSource of 1 is the
            // secondary layer the run checks after the probe crosses it.
            trigger.transform.position = new Vector3(0f, 5f, 0f);
            var box = trigger.gameObject.Add<BoxCollider2D>();
            box.isTrigger = true;
            box.size = new Vector2(10f, 1f);
            // A body with no gravity stays wherever the run puts it; moving it to (0, 5) puts it
            // into the trigger's box.
            var probe = Make<Rigidbody2D>("Probe", root.transform);
            probe.gravityScale = 0f;
            probe.gameObject.Add<BoxCollider2D>();
            Activate(trigger, probe);
            return root;
        }

        bool RunDynamicMusicTest()
        {
            GameObject root = OpenDevScene("DynamicMusicTest");
            RunSeconds(1f);
            Print("start: " + Music());
            // Two presses of D, then 2.5 s of crossfade. The check requires source 1 above 0.99
            // and source 0 below 0.01 in volume.
            PressKey(KeyCode.D);
            PressKey(KeyCode.D);
            RunSeconds(2.5f);
            Print("D twice, crossfade: " + Music());
            bool secondary = MusicSources[1].volume > 0.99f && MusicSources[0].volume < 0.01f;
            // One more D is expected to return to the primary layer before the trigger is tried.
            PressKey(KeyCode.D);
            RunSeconds(2.5f);
            Print("D, back to the primary: " + Music());
            // Moving the probe into the trigger's box should bring the secondary layer back to
            // full volume.
            root.transform.Find("Probe").position = new Vector3(0f, 5f, 0f);
            RunSeconds(2.5f);
            Print("trigger crossed: " + Music());
            bool triggered = MusicSources[1].volume > 0.99f;
            // S should start the boss track within 1.5 s; the final check reads it by clip name.
            PressKey(KeyCode.S);
            RunSeconds(1.5f);
            Print("S: " + Music());
            return secondary && triggered && Music().StartsWith("boss track");
        }

        // ---- ScreenShooter ----

        GameObject MakeScreenShooter()
        {
            GameObject root = Make("ScreenShooter");
            // A camera and two level blocks, each with a collider on its layer2; the printout
            // counts how many colliders are still enabled after the shots.
            var cam = Make<Camera>("Camera", root.transform);
            foreach (string name in new[] { "Block00", "Block01" })
            {
                var block = Make<LevelBlock>(name, root.transform);
                block.layer1 = Make("Layer1", block.transform).transform;
                block.layer2 = Make("Layer2", block.transform).transform;
                block.layer2.gameObject.Add<BoxCollider2D>();
                block.layer1.position = new Vector3(3f, 12f, 0f);
                Activate(block.layer1.gameObject, block.layer2.gameObject, block.gameObject);
            }
            // Passing true also collects inactive blocks, so both blocks are handed to the tool.
            root.Add<ScreenShooter>().Set("cam", cam).Set("prefix", "dev_").Set("levelBlocks", root.GetComponentsInChildren<LevelBlock>(true));
            Activate(cam);
            return root;
        }

        /// <summary>
        /// The ScreenShots folder under the project's data path, where the tool writes its "dev_"
        /// files.
        /// </summary>
        public static string ScreenShotsFolder => Path.Combine(Application.dataPath, "ScreenShots");

        bool RunScreenShooter()
        {
            // The tool writes into the project's ScreenShots folder, which its user makes first.
            Directory.CreateDirectory(ScreenShotsFolder);
            // Deletes earlier "dev_" shots so that the count below reflects only this run.
            foreach (string f in Directory.GetFiles(ScreenShotsFolder, "dev_*")) File.Delete(f);
            GameObject root = OpenDevScene("ScreenShooter");
            Engine.Step(10);
            string[] shots = Directory.GetFiles(ScreenShotsFolder, "dev_*").Select(Path.GetFileName).OrderBy(f => f).ToArray();
            Print("screenshots: " + string.Join(", ", shots) + $" (colliders left on: {root.GetComponentsInChildren<Collider2D>(true).Count(c => c.enabled)})");
            // Passes only on exactly four files after ten steps.
            return shots.Length == 4;
        }

        // ---- CheckLayerUsage ----

        GameObject MakeCheckLayerUsage()
        {
            // The editor's layer table: the game's layers from 8 up (only empty slots are named here).
            int used = Array.IndexOf(LayerMask.Names, "DevUsed"), unused = Array.IndexOf(LayerMask.Names, "DevUnused");
            // A missing name takes the last empty slot of the layer table. Later calls find the
            // names already there, so no further slots are used.
            if (used < 0) LayerMask.Names[used = Array.FindLastIndex(LayerMask.Names, string.IsNullOrEmpty)] = "DevUsed";
            if (unused < 0) LayerMask.Names[unused = Array.FindLastIndex(LayerMask.Names, string.IsNullOrEmpty)] = "DevUnused";
            var tool = Make<CheckLayerUsage>("CheckLayerUsage");
            // The mask has only the used layer's bit set; for example, layer 30 gives 1 << 30.
            tool.getObjectsWithThisLayer = 1 << used;
            // A single child on the used layer makes DevUsed count as used, while nothing is put
            // on DevUnused.
            GameObject marked = Make("OnDevUsed", tool.transform);
            marked.layer = used;
            marked.SetActive(true);
            return tool.gameObject;
        }

        // ---- PerformanceMonitoring and FpsDisplay ----

        GameObject MakeFpsDisplay()
        {
            // PerformanceMonitoring samples over one second, and FpsDisplay writes into four
            // texts; the first of them is the one the run checks.
            GameObject canvas = Make("FpsCanvas", null, true);
            canvas.Add<Canvas>();
            canvas.Add<PerformanceMonitoring>().Set("sampleDuration", 1f);
            var display = Make<FpsDisplay>("FpsDisplay", canvas.transform);
            display.Set("fpsText", Text("Fps", canvas.transform)).Set("minText", Text("Min", canvas.transform))
                .Set("maxText", Text("Max", canvas.transform)).Set("moyText", Text("Moy", canvas.transform));
            Activate(display);
            return canvas;
        }

        GameObject MakeBuildInfos()
        {
            var text = Make<TextMeshProUGUI>("BuildInfos");
            // The asset's infos string is what DisplayBuildInfos is expected to show in the text
            // on the same object.
            var data = Asset<BuildInfosData>("BuildInfosData");
            data.infos = "v1.0.0 build 42";
            text.gameObject.Add<DisplayBuildInfos>().Set("buildInfosData", data);
            return text.gameObject;
        }

        // ---- demo-end screens ----

        T MakeLoadingScreen<T>(string scene, GameObject root) where T : UILoadingBase
        {
            // Shared builder for both demo-end screens. The canvas is the root's first child,
            // which callers reach again through GetChild(0).
            GameObject canvas = Make("Canvas", root.transform, true);
            canvas.Add<Canvas>();
            var main = canvas.Add<CanvasGroup>();
            var elements = Make<CanvasGroup>("Elements", canvas.transform);
            var bar = Image("LoadingBar", elements.transform);
            // The screen component sits on the root, and its canvas groups, bar and music are
            // wired next.
            var screen = root.Add<T>();
            screen.Set("loadingSceneName", scene).Set("loadingBar", bar).Set("mainCanvasGroup", main).Set("elementsCanvasGroup", elements)
                .Set("displayElementsDuration", 0.3f).Set("hideElementsDuration", 0.3f).Set("loadingMusic", Clip("loading music", 30f));
            Activate(elements);
            canvas.SetActive(true);
            return screen;
        }

        GameObject MakeDemoEnd()
        {
            GameObject root = Make("LoadingDemoEnd");
            var screen = MakeLoadingScreen<UILoadingDemoEnd>("LoadingDemoEnd", root);
            // The prompt is created inactive. GameObject.Find only finds active objects, so
            // RunDemoEnd detects when the screen shows it.
            screen.Set("pressAnyButton", Text("PressAnyButton", root.transform.GetChild(0)).gameObject);
            ((GameObject)screen.Get("pressAnyButton")).SetActive(false);
            return root;
        }

        GameObject MakeDemoSteamEnd()
        {
            GameObject root = Make("LoadingDemoSteamEnd");
            var screen = MakeLoadingScreen<UILoadingDemoSteamEnd>("LoadingDemoSteamEnd", root);
            // The canvas made by MakeLoadingScreen, holding the logo and the menu.
            Transform canvas = root.transform.GetChild(0);
            var logoGroup = Make<CanvasGroup>("GameLogo", canvas);
            var gameLogo = logoGroup.gameObject.Add<GameLogo>();
            var animator = gameLogo.gameObject.Add<Animator>();
            gameLogo.Set("animator", animator).Set("moveSound", Sound("logo move")).Set("gameLogoSound", Sound("game logo"));
            // When the animator's MoveUp trigger is set, the trigger is cleared and, half a second
            // later, the logo's move sound and SetAnimationFinished run.
            OnAnimation("GameLogo.MoveUp", () => animator.IsTriggerSet("MoveUp"), () => { animator.ResetTrigger("MoveUp"); WaitThen(0.5f, () => { gameLogo.MoveSound(); gameLogo.SetAnimationFinished(); Print("game logo moved up"); }); });
            var menu = Make<MenuBase>("DemoEndMenu", canvas);
            var store = Make<OpenSteamStorePage>("StorePage", menu.transform);
            // Store opens the store page; Continue calls the screen's Quit. The run chooses the
            // buttons by these names.
            var buy = Button("Store", menu.transform, store.OpenPage);
            var quit = Button("Continue", menu.transform, screen.Quit);
            menu.Set("selectables", new Selectable[] { buy, quit }).Set("firstObjectSelected", buy.gameObject);
            menu.gameObject.Add<MenuWatcher>().Init(this, "demo end menu");
            // The overlay callback is made only when none exists yet, so at most one is added by
            // this code.
            if (UnityEngine.Object.FindObjectOfType<SteamOverlayCallback>() == null) Make<SteamOverlayCallback>("SteamOverlayCallback", root.transform).gameObject.SetActive(true);
            screen.Set("menu", menu).Set("gameLogo", gameLogo).Set("gameLogoAnimationDuration", 1f).Set("gameLogoCanvasGroup", logoGroup);
            // Initialize runs after the selectables and first selection are set.
            menu.Initialize();
            Activate(store);
            return root;
        }

        /// <summary>The demo's last screen, loaded over the main menu as a level's end would: it leads back to the menu.</summary>
        public void LoadDemoEnd(bool steam)
        {
            // Sets MainManager's private static scene name to "MainMenu" through reflection, as a
            // level's end would leave it before this screen loads.
            typeof(MainManager).GetField("currentSceneName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, "MainMenu");
            // Shortens the static fade timings that the loading screens share.
            UILoadingBase.fadeInDuration = 0.5f;
            UILoadingBase.waitBeforeFadeOut = 0f;
            UILoadingBase.fadeOutDuration = 1f;
            // Loaded additively, so the main menu stays open underneath.
            OpenDevScene(steam ? "LoadingDemoSteamEnd" : "LoadingDemoEnd", LoadSceneMode.Additive);
        }

        bool RunDemoEnd(bool steam)
        {
            LoadDemoEnd(steam);
            if (!steam)
            {
                // The prompt must appear within ten seconds, and after three seconds more the home
                // menu must still be closed, so the screen is waiting for input.
                bool shown = RunUntil(() => GameObject.Find("PressAnyButton") != null, 10f);
                RunSeconds(3f);
                Print($"press any button shown: {shown}; main menu open after 3 s: {IsOpen("HomeMenu")}");
                bool waited = shown && !IsOpen("HomeMenu");
                // After a key press the home menu must open, and the screen must then unload its
                // own scene.
                Press("Space");
                return RunUntil(() => IsOpen("HomeMenu"), 10f) && LoadingScreenGone("LoadingDemoEnd") && waited;
            }
            // The other screen shows its menu; without it within ten seconds the run fails.
            if (!RunUntil(() => IsOpen("DemoEndMenu"), 10f)) return false;
            Choose("Store");
            // Opens and closes the overlay to print the main volume both ways; these values are
            // printed but not checked.
            Steamworks.SteamFriends.HostSetOverlayActive(true);
            RunSeconds(1f);
            Print($"store overlay open: main volume {MixerValue("MainVolume"):F0} dB");
            Steamworks.SteamFriends.HostSetOverlayActive(false);
            RunSeconds(1f);
            Print($"store overlay closed: main volume {MixerValue("MainVolume"):F0} dB");
            Choose("Continue");
            return RunUntil(() => IsOpen("HomeMenu"), 10f) && LoadingScreenGone("LoadingDemoSteamEnd");
        }

        /// <summary>The loading screen's end: it fades out, then unloads its own scene.</summary>
        bool LoadingScreenGone(string scene) => RunUntil(() => !SceneManager.GetSceneByName(scene).isLoaded, 5f);

        GameObject MakeStartDemo()
        {
            GameObject root = Make("Demo");
            // The restart button calls LoadLogoScene, and refillLogo makes that next Logo load
            // rebuild the logo scene.
            var demo = root.Add<StartDemo>();
            GameObject canvas = Make("Canvas", root.transform, true);
            canvas.Add<Canvas>();
            var restart = Button("Restart", canvas.transform, demo.LoadLogoScene);
            canvas.SetActive(true);
            refillLogo = true;
            return root;
        }

        bool RunStartDemo()
        {
            GameObject root = OpenDevScene("Demo");
            RunSeconds(1f);
            Print($"demo started: menu mode {UIInput.instance.Get("inMenus")}, sound volume {MixerValue("SoundVolume"):F0} dB");
            root.GetComponentInChildren<Button>().onClick.Invoke();
            RunUntil(() => SceneManager.GetActiveScene().name == "Logo", 1f);
            Print("restart: scene " + SceneManager.GetActiveScene().name);
            // Passes only if the Logo scene became active and BootToMainMenu then succeeds within
            // 60 s.
            return SceneManager.GetActiveScene().name == "Logo" && BootToMainMenu(60f);
        }

        // ---- post-processing in a plain scene ----

        GameObject MakePostProcess()
        {
            GameObject root = Make("PostProcess");
            // One camera carries the stack, border and pixel effects, with a second camera given
            // to the stack as its replacement camera.
            var cam = Make<Camera>("Camera", root.transform);
            var replacement = Make<Camera>("ReplacementCamera", root.transform);
            cam.gameObject.Add<PostProcessStack>().Set("postProcessCamera", cam).Set("postProcessShader", Shader.Find("Hidden/PostProcessStack"))
                .Set("replacementCamera", replacement).Set("replacementShader", Shader.Find("Hidden/BloomReplacement"));
            cam.gameObject.Add<PostProcessBorder>().Set("postProcessCamera", cam).Set("postProcessShader", Shader.Find("Hidden/PostProcessBorder"));
            cam.gameObject.Add<PixelEffect>().Set("verticalPixelCount", 180);
            GameObject canvas = Make("Canvas", root.transform, true);
            canvas.Add<Canvas>();
            var border = Make<Image>("BlurredBorder", canvas.transform);
            // A new material of its own, so the keyword the run reads is this image's state alone.
            border.material = new Material(Shader.Find("UI/Default")) { name = "border" };
            border.gameObject.Add<UIBorderBlurredImage>().Set("image", border);
            Activate(cam, replacement);
            Activate(border);
            canvas.SetActive(true);
            return root;
        }

        /// <summary>The options' post-process settings as their toggles set them, then the manager's switch.</summary>
        public void SetPostProcess(bool postProcess, bool border)
        {
            // Writes both preferences first, because the manager's switch is applied after them,
            // then steps once so the components update.
            SaveManager.instance.preferences.postProcess = postProcess;
            SaveManager.instance.preferences.borderEffect = border;
            PostProcessManager.instance.SetPostProcess();
            Engine.Step(1);
        }

        bool RunPostProcess()
        {
            GameObject root = OpenDevScene("PostProcess");
            var cam = root.transform.Find("Camera");
            var image = root.GetComponentInChildren<Image>();
            // Reports whether the stack and border components are enabled and whether the image's
            // material has the blurred keyword.
            string State() => $"stack {cam.GetComponent<PostProcessStack>().enabled}, border {cam.GetComponent<PostProcessBorder>().enabled}, border image {(image.material.IsKeywordEnabled("_USE_BLURRED_IMAGE") ? "blurred" : "original")}";
            SetPostProcess(true, true);
            Print("post-process on, border on: " + State());
            bool blurred = image.material.IsKeywordEnabled("_USE_BLURRED_IMAGE");
            SetPostProcess(false, true);
            Print("post-process off: " + State());
            // Passes when the blurred keyword was on with both settings on, and turning
            // post-processing off clears it and disables the stack.
            return blurred && !image.material.IsKeywordEnabled("_USE_BLURRED_IMAGE") && !cam.GetComponent<PostProcessStack>().enabled;
        }

        // ---- UI sounds ----

        GameObject MakeUISounds()
        {
            // Four selectables, each with its sound component. The button starts inactive and is
            // switched on with the others once its ButtonSound is set.
            GameObject canvas = Make("UISounds", null, true);
            canvas.Add<Canvas>();
            var button = Button("SoundButton", canvas.transform, null);
            button.gameObject.SetActive(false);
            button.gameObject.Add<ButtonSound>().Set("button", button).Set("clickSound", Sound("click")).Set("selectSound", Sound("select button"));
            var toggle = Make<Toggle>("SoundToggle", canvas.transform);
            toggle.gameObject.Add<ToggleSound>().Set("toggle", toggle).Set("clickSoundOn", Sound("toggle on")).Set("clickSoundOff", Sound("toggle off")).Set("selectSound", Sound("select toggle"));
            var slider = Make<Slider>("SoundSlider", canvas.transform);
            slider.gameObject.Add<SliderSound>().Set("slider", slider).Set("slideSound", Sound("slide")).Set("slideSoundDelay", 0.2f).Set("selectSound", Sound("select slider"));
            var plain = Make<Selectable>("SoundSelectable", canvas.transform);
            plain.gameObject.Add<SelectableSound>().Set("selectSound", Sound("select plain"));
            // Stacks the four by sibling index, 40 units apart and each 160 by 30; for example,
            // index 2 sits at y = -80.
            foreach (Selectable s in new Selectable[] { button, toggle, slider, plain })
            {
                ((RectTransform)s.transform).anchoredPosition = new Vector2(0f, -40f * s.transform.GetSiblingIndex());
                ((RectTransform)s.transform).sizeDelta = new Vector2(160f, 30f);
            }
            Activate(button, toggle, slider, plain);
            return canvas;
        }

        bool RunUISounds()
        {
            // Clips playing before the test are excluded, so only sounds caused by selection and
            // key presses are counted.
            GameObject canvas = OpenDevScene("UISounds");
            string[] before = Playing();
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(canvas.transform.Find("SoundButton").gameObject);
            Engine.Step(1);
            var heard = new System.Collections.Generic.List<string>(Playing().Except(before));
            // Each press adds only clips not yet heard and not playing at the start, so a clip
            // that keeps playing is counted once.
            foreach (string key in new[] { "Return", "Down Arrow", "Return", "Down Arrow", "Right Arrow", "Right Arrow", "Down Arrow" })
            {
                Press(key);
                heard.AddRange(Playing().Except(heard).Except(before));
            }
            Print("UI sounds heard: " + string.Join(", ", heard));
            // The expected order is selection, then the action, for each of the four selectables
            // in turn.
            return heard.SequenceEqual(new[] { "select button", "click", "select toggle", "toggle on", "select slider", "slide", "select plain" });
        }

        // ---- SecretSong: the cheat code on the main menu ----

        /// <summary>The main menu's secret song: a cheat code of directions whose event plays the cheese music.</summary>
        public SecretSong AddSecretSong()
        {
            // The cheat code sits under the main menu manager, with the song component on the same
            // object.
            var manager = UnityEngine.Object.FindObjectOfType<MainMenuManager>();
            var cheat = Make<UICheatCode>("UICheatCode", manager.transform);
            var song = cheat.gameObject.Add<SecretSong>().Set("mainMenuManager", manager).Set("uiCheatCode", cheat);
            // The same six directions RunSecretSong presses.
            var code = new[] { UIInputDirection.up, UIInputDirection.up, UIInputDirection.down, UIInputDirection.down, UIInputDirection.left, UIInputDirection.right };
            var onCheat = new UnityEngine.Events.UnityEvent();
            onCheat.AddListener(song.OnCheatCodeUsed);
            // No glyphs are shown. The event fires 0.5 s after success and can be used once.
            cheat.Set("secretCodeInputs", code).Set("glyphs", new UICheatCodeGlyph[0]).Set("glyphSprites", new Sprite[0]).Set("cheatEvent", onCheat)
                .Set("secretCodeSuccessSound", Sound("secret code")).Set("glyphAppearSound", Sound("glyph")).Set("eventInvokeDelay", 0.5f).Set("oneUsageAllowed", true);
            cheat.gameObject.SetActive(true);
            return song;
        }

        bool RunSecretSong()
        {
            AddSecretSong();
            // Two seconds of the menu music, printed before the code is entered.
            RunSeconds(2f);
            Print("main menu music: " + Music());
            foreach (string key in new[] { "Up Arrow", "Up Arrow", "Down Arrow", "Down Arrow", "Left Arrow", "Right Arrow" }) Press(key);
            RunSeconds(4f);
            // The achievement state is read back, and the run passes only if it is unlocked and
            // the music now starts with "cheese music".
            Steamworks.SteamUserStats.GetAchievement(SteamAchievement.AchievementsNames.Secret1.ToString(), out bool unlocked);
            Print($"cheat code entered: {Music()}; achievement Secret1 {(unlocked ? "unlocked" : "locked")}");
            return unlocked && Music().StartsWith("cheese music");
        }
    }
}
