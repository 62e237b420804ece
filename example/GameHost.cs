/*
 * Stands in for the engine and the game's scene content so that the game can be driven from code.
 * Boot restores the game's static fields, resets the engine to "Logo", and hooks scene loads,
 * scene unloads and frame ends. It then builds the persistent input objects, the manager hierarchy
 * with its data assets, and the logo scene with its intro menus. Each later scene load goes
 * through Fill, which picks a builder by scene name. Callers advance time frame by frame with
 * RunUntil, RunSeconds and Press. At each frame end, queued animation events whose condition holds
 * fire once and are dropped, and each MenuWatcher reports menus opening or closing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Rewired;
using Rewired.Integration.UnityUI;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Example.Wiring;

namespace Example
{
    /// <summary>The host: what the engine and the game's scenes would do. It makes the first scene's objects,
    /// fills each scene the game loads, delivers the animation events, and runs the loop.</summary>
    public partial class GameHost
    {
        /// <summary>
        /// Verbose decides whether Print echoes to the console; together with ShowGameLog it also
        /// decides where the game's own log and exceptions go.
        /// </summary>
        public readonly Options options;
        /// <summary>
        /// Every line passed to Print, in order, whether or not it was echoed; nothing here clears
        /// it.
        /// </summary>
        public readonly List<string> Events = new List<string>();
        /// <summary>
        /// Set by MakePrefabs; MakeManagers looks up its children by name, so MakePrefabs must run
        /// first.
        /// </summary>
        public Transform Prefabs { get; private set; }
        public AudioMixer Mixer { get; private set; }
        /// <summary>
        /// The single group that MakeManagers gives to all three of the sound player's output
        /// groups.
        /// </summary>
        public AudioMixerGroup MixerGroup { get; private set; }
        /// <summary>
        /// Pending entries polled by DeliverAnimationEvents at every frame end; the name is stored
        /// but never read there.
        /// </summary>
        readonly List<(Func<bool> when, Action then, string name)> animationEvents = new List<(Func<bool>, Action, string)>();
        /// <summary>
        /// Static, so it is filled once per process on the first Boot and shared by every later
        /// host.
        /// </summary>
        static Dictionary<FieldInfo, object> initialStatics;

        public GameHost(Options options) { this.options = options; }

        /// <summary>
        /// With Verbose, a line at 1.5 s of unscaled time prints as "[   1.50s] scene loaded:
        /// MainMenu", with the time padded to seven characters and two decimals.
        /// </summary>
        public void Print(string line)
        {
            Events.Add(line);
            if (options.Verbose) Console.WriteLine($"[{Time.unscaledTime,7:F2}s] {line}");
        }

        /// <summary>Starts the game as a fresh process would: empty engine, the game's static state as loaded, the
        /// first scene ("Logo") with the persistent managers and the boot menus.</summary>
        public void Boot()
        {
            // This runs before any object is built, so the managers made below start from the
            // game's initial static values.
            ResetStatics();
            Engine.Reset("Logo");
            UnityEngine.Debug.Echo = options.Verbose && options.ShowGameLog;
            // Game exceptions go to stderr only when Verbose is on and ShowGameLog is off.
            UnityEngine.Debug.Logged += (line, type) => { if (type == LogType.Exception && options.Verbose && !options.ShowGameLog) Console.Error.WriteLine(line); };
            // Every scene the game loads after boot is filled by name through Fill, after the load
            // is printed.
            SceneManager.sceneLoaded += (scene, mode) => { Print($"scene loaded: {scene.name}"); Fill(scene.name); };
            SceneManager.sceneUnloaded += scene => Print($"scene unloaded: {scene.name}");
            Engine.FrameEnded += DeliverAnimationEvents;
            // The order matters: MakeManagers finds the two input objects that MakePrefabs
            // creates, and the logo scene uses the managers' sounds.
            MakePrefabs();
            MakeManagers();
            MakeLogoScene();
        }

        /// <summary>The game's own static fields go back to their initial values (the host's fresh start).</summary>
        static void ResetStatics()
        {
            Assembly game = typeof(MainManager).Assembly;
            // On the first call the current values are the initial ones, so they are only
            // recorded.
            if (initialStatics == null)
            {
                initialStatics = new Dictionary<FieldInfo, object>();
                foreach (Type t in game.GetTypes().Where(t => !t.ContainsGenericParameters))
                {
                    // The class constructor is forced first, so the snapshot holds the values set
                    // by static initialisers rather than default values.
                    System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                    // Constants and readonly fields are skipped, since neither can be written
                    // back.
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsLiteral && !f.IsInitOnly) initialStatics[f] = f.GetValue(null);
                }
                return;
            }
            // Later calls write each recorded value back into its field.
            foreach (var pair in initialStatics) pair.Key.SetValue(null, pair.Value);
        }

        /// <summary>The engine's animation events: when an animator's state would end, the host calls what the
        /// animation clip's event calls.</summary>
        public void OnAnimation(string name, Func<bool> when, Action then) => animationEvents.Add((when, then, name));

        /// <summary>
        /// Entries are taken from a copy of the list, so an action may queue new entries (WaitThen
        /// inside an action, for example); those are first checked at the next frame end.
        /// </summary>
        void DeliverAnimationEvents()
        {
            foreach (var e in animationEvents.ToList())
            {
                bool due;
                try { due = e.when(); }
                catch (Exception) { animationEvents.Remove(e); continue; }
                if (!due) continue;
                // The entry is removed before its action runs, so it fires at most once even if
                // the action throws.
                animationEvents.Remove(e);
                e.then();
            }
        }

        /// <summary>Runs frames until the condition holds; false after maxSeconds of game time.</summary>
        public bool RunUntil(Func<bool> condition, float maxSeconds = 60f) =>
            Engine.StepUntil(() => condition() || Application.HasQuit, Mathf.CeilToInt(maxSeconds / Engine.FrameLength)) && condition();

        /// <summary>
        /// The seconds are rounded up to whole frames: with a frame length of 0.02, 0.05 s runs
        /// ceil(2.5) = 3 frames.
        /// </summary>
        public void RunSeconds(float seconds) => Engine.Step(Mathf.CeilToInt(seconds / Engine.FrameLength));

        /// <summary>A key press as a player's hand would make it: down for a few frames, then up.</summary>
        public void Press(string key, ControllerType type = ControllerType.Keyboard, int id = 0)
        {
            // The key is held for three frames and released for three, so one press costs six
            // frames and the input sees both a down and an up.
            ReInput.SetElementValue(type, id, key, 1f);
            Engine.Step(3);
            ReInput.SetElementValue(type, id, key, 0f);
            Engine.Step(3);
        }

        /// <summary>
        /// Null when there is no current EventSystem or nothing is selected.
        /// </summary>
        public GameObject Selected => EventSystem.current != null ? EventSystem.current.currentSelectedGameObject : null;

        /// <summary>Moves the UI selection to the named object with the arrows, then submits it.</summary>
        public void Choose(string name)
        {
            // The target is first sought by up to 12 presses downward, then up to 12 upward. A
            // target three items below takes three Down presses, and the Up loop is skipped.
            // Either loop stops if the selection is lost.
            for (int i = 0; i < 12 && Selected != null && Selected.name != name; i++) Press("Down Arrow");
            for (int i = 0; i < 12 && Selected != null && Selected.name != name; i++) Press("Up Arrow");
            // The message names the selection where the search stopped, or is empty when nothing
            // is selected.
            if (Selected == null || Selected.name != name) throw new InvalidOperationException($"can't reach '{name}' from '{Selected?.name}'");
            Print($"choose: {name}");
            Press("Return");
        }

        // ---- the first scene ----

        void MakePrefabs()
        {
            // Kept across scene loads with DontDestroyOnLoad, so the input objects outlive the
            // "Logo" scene.
            GameObject prefabs = Make("Prefabs");
            UnityEngine.Object.DontDestroyOnLoad(prefabs);
            Prefabs = prefabs.transform;

            // These two names are the ones MakeManagers passes to Prefabs.Find.
            GameObject inputManager = Make("Rewired Input Manager", Prefabs);
            inputManager.Add<Rewired.InputManager>();
            GameObject eventSystem = Make("Rewired Event System", Prefabs);
            eventSystem.Add<EventSystem>();
            eventSystem.Add<RewiredStandaloneInputModule>();
            // Both objects are activated together, after their components are added.
            Activate(inputManager, eventSystem);
        }

        void MakeManagers()
        {
            Mixer = new AudioMixer { name = "MainMixer" };
            MixerGroup = new AudioMixerGroup { name = "Master", audioMixer = Mixer };

            GameObject root = Make("MainManager");
            var main = root.Add<MainManager>();
            var soundManager = Make<SoundManager>("SoundManager", root.transform);
            var music = soundManager.gameObject.Add<DynamicMusicPlayer>();
            // The music player's private audioSources field is set by name to two sources on the
            // sound manager's own object.
            music.Set("audioSources", new[] { soundManager.gameObject.Add<AudioSource>(), soundManager.gameObject.Add<AudioSource>() });
            soundManager.dynamicMusicPlayer = music;
            soundManager.mainAudioMixer = Mixer;
            main.soundManager = soundManager;
            // Two players are possible and one is set at the start.
            main.maxPlayersCount = 2;
            main.playersCount = 1;
            main.playersColors = Make<PlayersColors>("PlayersColors", root.transform)
                .Set("baseColors", new[] { Color.cyan, Color.magenta, Color.yellow, Color.green })
                .Set("colorBlindColors", new[] { Color.blue, Color.red, Color.white, Color.grey });
            // The levels and the ship data are in place before the remaining managers are created.
            MakeGameData(main);

            Make<SteamManager>("SteamManager", root.transform);
            Make<SaveManager>("SaveManager", root.transform);
            Make<SaveLoader>("SaveLoader", root.transform);
            Make<LocalizationManager>("LocalizationManager", root.transform);
            Make<BigBrother>("BigBrother", root.transform);
            Make<StatsManager>("StatsManager", root.transform);
            // This component type is fetched by name from the game's assembly and added as a Type.
            Make("SteamStatsAndAchievements", root.transform).AddComponent(typeof(MainManager).Assembly.GetType("SteamStatsAndAchievements"));
            Make<SteamAchievementUnlocker>("SteamAchievementUnlocker", root.transform);
            Make<SteamOverlayCallback>("SteamOverlayCallback", root.transform);
            Make<SteamAchievementStats>("SteamAchievementStats", root.transform);
            Make<LeaderboardManager>("LeaderboardManager", root.transform);
            Make<SaveAndLoadScore>("SaveAndLoadScore", root.transform);
            // The instancier receives the two persistent input objects, found by the names given
            // in MakePrefabs.
            Make<RewiredInstancier>("Rewired", root.transform)
                .Set("rewiredInputManager", Prefabs.Find("Rewired Input Manager").gameObject)
                .Set("rewiredEventSystem", Prefabs.Find("Rewired Event System").gameObject);
            Make<RewiredManager>("RewiredManager", root.transform);
            Make<UIInput>("UIInput", root.transform);
            Make<NotificationManager>("NotificationManager", root.transform);
            // Sixteen audio sources, with all three output groups sent to the one Master group.
            Make<SoundPlayer>("SoundPlayer", root.transform)
                .Set("audioSourcesCount", 16).Set("gameSoundPitchedGroup", MixerGroup).Set("gameSoundNotPitchedGroup", MixerGroup).Set("uiSoundGroup", MixerGroup);
            Make<ScreenResolutionManager>("ScreenResolutionManager", root.transform);
            Make<PostProcessManager>("PostProcessManager", root.transform);
            // Each child is switched on first and the root last.
            foreach (Transform child in root.transform) child.gameObject.SetActive(true);
            root.SetActive(true);
        }

        /// <summary>
        /// Makes a new asset on each call, even for a name already used, with a one-second clip of
        /// that name, full volume and a pitch of Vector2.one.
        /// </summary>
        public SoundData Sound(string name) { var s = Asset<SoundData>(name); s.clip = Clip(name, 1f); s.volume = 1f; s.pitch = Vector2.one; s.maxVoicesCount = 2; return s; }

        void MakeLogoScene()
        {
            GameObject root = Make("Logo");
            GameObject canvas = Make("Canvas", root.transform, true);
            canvas.Add<Canvas>();
            var uiLogo = root.Add<UILogo>();
            var bgFront = Make<CanvasGroup>("BgFront", canvas.transform);
            GameObject bgBack = Make("BgBack", canvas.transform, true);
            var dark = Image("Dark", canvas.transform);
            // Builds the private nested parameter type through reflection and sets its fields by
            // name: an image, a 0.5 s fade in, skippable after 1 s, a 0.5 s fade out, and a sound
            // named like the image.
            object LogoParams(string name)
            {
                Type t = typeof(UILogo).GetNestedType("LogoAnimationParams", BindingFlags.NonPublic);
                object p = Activator.CreateInstance(t);
                var image = Image(name, canvas.transform);
                foreach (var (f, v) in new (string, object)[] { ("image", image), ("fadeInTime", 0.5f), ("fadeInGradient", Fade(0f, 1f)), ("skippableTime", 1f), ("fadeOutTime", 0.5f), ("fadeOutGradient", Fade(1f, 0f)), ("sound", Sound(name)) })
                    t.GetField(f).SetValue(p, v);
                return p;
            }

            var gameLogo = Make<GameLogo>("GameLogo", canvas.transform);
            var animator = gameLogo.gameObject.Add<Animator>();
            gameLogo.Set("animator", animator).Set("moveSound", Sound("logo move")).Set("gameLogoSound", Sound("game logo"));
            // The logo's "MoveUp" clip ends its move half a second after the trigger, with an event.
            OnAnimation("GameLogo.MoveUp", () => animator.IsTriggerSet("MoveUp"), () => { animator.ResetTrigger("MoveUp"); WaitThen(0.5f, () => { gameLogo.MoveSound(); gameLogo.SetAnimationFinished(); Print("game logo moved up"); }); });

            IntroMenu intro = MakeIntroMenu(canvas.transform, uiLogo);
            // The connection-fail menu has a single Quit button, which is both its only selectable
            // and its first selection.
            var failMenu = Make<MenuBase>("ConnectionFailMenu", canvas.transform);
            var failText = Text("ConnectionFailText", failMenu.transform);
            var quit = Button("Quit", failMenu.transform, uiLogo.Quit);
            failMenu.Set("firstObjectSelected", quit.gameObject).Set("selectables", new Selectable[] { quit });
            failMenu.gameObject.Add<MenuWatcher>().Init(this, "connection failed menu");

            // Every reference and timing of the logo sequence is set by field name; the two logo
            // parameter sets use the images "Logo1" and "Logo2".
            uiLogo.Set("introMenu", intro).Set("connectionFailMenu", failMenu).Set("connectionFailText", failText)
                .Set("bgFrontCanvasGroup", bgFront).Set("bgBack", bgBack).Set("dark", dark).Set("darkFade", 0.3f)
                .Set("ankamaLogoAnimationParams", LogoParams("Logo1")).Set("inchLogoAnimationParams", LogoParams("Logo2"))
                .Set("gameLogo", gameLogo).Set("gameLogoAnimationDuration", 1f).Set("gameLogoTime", 1f).Set("gameLogoFadeTime", 0.3f)
                .Set("root", canvas).Set("finalFade1", 0.3f).Set("finalFade2", 0.3f).Set("logoBGSound", Sound("logo bg"));
            // The canvas is activated first, then the pieces under it; the scene root is switched
            // on last.
            Activate(canvas);
            Activate(bgFront, dark, gameLogo, intro);
            root.SetActive(true);
        }

        /// <summary>
        /// Builds the intro's four submenus in order: language, controller, difficulty, ready. Each
        /// button's callback captures its own index or code.
        /// </summary>
        IntroMenu MakeIntroMenu(Transform parent, UILogo uiLogo)
        {
            var intro = Make<IntroMenu>("IntroMenu", parent);
            intro.gameObject.Add<MenuWatcher>().Init(this, "intro");

            var language = Make<IntroMenuLanguage>("IntroMenuLanguage", intro.transform);
            // A language's index is its position here: English 0, French 1, German 2, Spanish 3.
            var languageButtons = new[] { "English", "French", "German", "Spanish" }.Select((n, i) => Button(n, language.transform, () => intro.SetLanguage(i))).ToArray();
            language.Set("selectables", languageButtons.Cast<Selectable>().ToArray());
            language.gameObject.Add<MenuWatcher>().Init(this, "intro: language");

            var controller = Make<IntroMenuController>("IntroMenuController", intro.transform);
            // The codes are Gamepad 2, Keyboard 0 and Mouse 1; the Keyboard button is the first
            // selected.
            var controllerButtons = new[] { ("Gamepad", 2), ("Keyboard", 0), ("Mouse", 1) }.Select(c => Button(c.Item1, controller.transform, () => intro.SetController(c.Item2))).ToArray();
            controller.Set("selectables", controllerButtons.Cast<Selectable>().ToArray()).Set("firstObjectSelected", controllerButtons[1].gameObject)
                .Set("controllerInfo1", Text("ControllerInfo1", controller.transform)).Set("controllerInfo2", Text("ControllerInfo2", controller.transform));
            controller.gameObject.Add<MenuWatcher>().Init(this, "intro: controller");

            var difficulty = Make<IntroMenuDifficulty>("IntroMenuDifficulty", intro.transform);
            var info = Make<DifficultyInfo>("DifficultyInfo", difficulty.transform).Set("infoText", Text("InfoText", difficulty.transform));
            // Enum.GetNames lists names sorted by underlying value, so the index passed is each
            // name's position in that order.
            var difficultyButtons = Enum.GetNames(typeof(Difficulty)).Select((n, i) => Button(n, difficulty.transform, () => intro.SetDifficulty(i))).ToArray();
            difficulty.Set("selectables", difficultyButtons.Cast<Selectable>().ToArray()).Set("firstObjectSelected", difficultyButtons[0].gameObject).Set("difficultyInfo", info);
            difficulty.gameObject.Add<MenuWatcher>().Init(this, "intro: difficulty");

            var ready = Make<MenuBase>("IntroMenuReady", intro.transform);
            // The Ready button passes true and NotReady passes false; Ready is selected first.
            var yes = Button("Ready", ready.transform, () => intro.Ready(true));
            var no = Button("NotReady", ready.transform, () => intro.Ready(false));
            ready.Set("selectables", new Selectable[] { yes, no }).Set("firstObjectSelected", yes.gameObject);
            ready.gameObject.Add<MenuWatcher>().Init(this, "intro: ready");

            // The 60-second music clip and the menus array, in the order the submenus were made.
            intro.Set("uiLogo", uiLogo).Set("menuMusic", Clip("intro music", 60f)).Set("menus", new MenuBase[] { language, controller, difficulty, ready });
            Activate(info);
            return intro;
        }

        /// <summary>Runs an action after some unscaled time, as an animation clip's event would.</summary>
        public void WaitThen(float seconds, Action then)
        {
            // The deadline is fixed when WaitThen is called. A call at 2.0 s with 0.5 runs the
            // action at the first frame end where unscaled time is at least 2.5.
            float at = Time.unscaledTime + seconds;
            OnAnimation("timer", () => Time.unscaledTime >= at, then);
        }

        // ---- the scenes the game loads ----

        void Fill(string scene)
        {
            // "Logo" is not listed because Boot builds it, and a name that matches no case and no
            // entry in LevelScenes gets nothing.
            switch (scene)
            {
                case "MainMenu": MakeMainMenuScene(); break;
                case "LoadingBase": case "LoadingLevel": MakeLoadingScene(scene); break;
                case "InGameUI": MakeInGameUIScene(); break;
                case "Credits": MakeCreditsScene(); break;
                default: if (LevelScenes.Contains(scene)) MakeLevelScene(scene); break;
            }
        }

        // Each scene's filling lives in its own file.
        partial void MakeLoadingScene(string scene);
        /// <summary>
        /// A partial method that no part implements is not called, so its scene is loaded without
        /// being filled.
        /// </summary>
        partial void MakeInGameUIScene();
        partial void MakeCreditsScene();
        partial void MakeLevelScene(string scene);
    }

    /// <summary>The host's eye on a menu: prints when it opens and closes (checked at the end of each frame).</summary>
    public class MenuWatcher : MonoBehaviour
    {
        GameHost host;
        string label;
        /// <summary>
        /// Starts false, so a menu already open at the first check prints "opened".
        /// </summary>
        bool wasOpen;

        public void Init(GameHost host, string label)
        {
            this.host = host;
            this.label = label;
            // Check then runs at the end of every frame until it unsubscribes itself.
            Engine.FrameEnded += Check;
        }

        void Check()
        {
            // A destroyed watcher compares false, and a missing MenuBase also ends the watching,
            // so Check removes itself from FrameEnded.
            MenuBase menu = this ? GetComponent<MenuBase>() : null;
            if (menu == null) { Engine.FrameEnded -= Check; return; }
            // A line is printed only when isOpen differs from the last value seen.
            if (menu.isOpen == wasOpen) return;
            wasOpen = menu.isOpen;
            host.Print($"menu {(wasOpen ? "opened" : "closed")}: {label}");
        }
    }
}
