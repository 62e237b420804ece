/*
 * Builds the main menu scene in code: a canvas with a MainMenuManager whose menus list is filled
 * in index order, each menu built by its own method and wired to the manager's navigation calls,
 * then the title, background, camera and music handed to the manager through Set. The index
 * constants must match the order in which menus are appended, because buttons and menus navigate
 * by these numbers. Menu objects are created inactive; only the home menu is activated with the
 * manager, the rest wait to be opened. The helpers Menu, Listen, At and Arrow keep the wiring
 * short.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Example.Wiring;

namespace Example
{
    public partial class GameHost
    {
        /// <summary>
        /// Positions in the manager's menus list; home through ship selection are appended in this
        /// order, and OptionsMenuIndex is 5 because the first menu MakeOptionsMenus appends lands
        /// right after the five before it.
        /// </summary>
        public const int HomeMenuIndex = 0, PlayersCountMenuIndex = 1, DifficultyMenuIndex = 2, LevelSelectionMenuIndex = 3, ShipSelectionMenuIndex = 4, OptionsMenuIndex = 5;
        /// <summary>
        /// Button i of the players count menu sets i + 1 players, so "3 Players" sets 3.
        /// </summary>
        public static readonly string[] PlayersButtons = { "1 Player", "2 Players", "3 Players", "4 Players" };
        /// <summary>The players count menu's secret direction code.</summary>
        public static readonly UIInputDirection[] CheatCode = { UIInputDirection.up, UIInputDirection.up, UIInputDirection.down, UIInputDirection.down, UIInputDirection.left, UIInputDirection.right, UIInputDirection.left, UIInputDirection.right };

        /// <summary>The leaderboard's menus, added to the main menu's list (setting the manager's playersCountLeaderboardMenuIndex
        /// and leaderboardMenuIndex); until then the Leaderboard entry goes to menu 0.</summary>
        partial void MakeLeaderboardMenus(MainMenuManager manager, List<MenuBase> menus);

        /// <summary>"MainMenu": the main menu manager and its menus: home (play, leaderboard, options, quit), players count,
        /// difficulty and mode, level selection, ship selection, options.</summary>
        void MakeMainMenuScene()
        {
            // The scene's root; it is activated last, after every child is wired.
            GameObject root = Make("MainMenu");
            GameObject canvas = Make("Canvas", root.transform, true);
            canvas.Add<Canvas>();
            var manager = Make("MainMenuManager", canvas.transform, true).Add<MainMenuManager>();
            // The manager is watched under its own label, like each menu.
            manager.gameObject.Add<MenuWatcher>().Init(this, "main menu manager");
            var menus = new List<MenuBase>();

            var home = Menu<MenuBase>("HomeMenu", manager.transform, "main menu");
            var play = Button("Play", home.transform, manager.Play);
            var leaderboard = Button("Leaderboard", home.transform, manager.OpenLeaderboard);
            // The options entry jumps by index, so it depends on OptionsMenuIndex matching the
            // list order.
            var optionsEntry = Button("Options", home.transform, () => manager.GoToMenuWithAnimation(OptionsMenuIndex));
            var quit = Button("Quit", home.transform, manager.Quit);
            // Home's navigation covers the four entries in order, starting on Play.
            home.Set("selectables", new Selectable[] { play, leaderboard, optionsEntry, quit }).Set("firstObjectSelected", play.gameObject);
            // The title animates in and out with the home menu's open and close events.
            Listen(home, "openEvent", manager.OpenTitle);
            Listen(home, "closeEvent", manager.CloseTitle);
            menus.Add(home);
            menus.Add(MakePlayersCountMenu(manager));
            menus.Add(MakeDifficultyMenu(manager));
            menus.Add(MakeLevelSelectionMenu(manager));
            menus.Add(MakeShipSelectionMenu(manager));

            // Options and leaderboard menus are appended after the five fixed ones, so their
            // indexes follow 4.
            MakeOptionsMenus(manager, menus);
            MakeLeaderboardMenus(manager, menus);

            var title = Image("Title", canvas.transform);
            var camera = Make<Camera>("MainMenuCamera", root.transform);
            // The camera carries a border post-process that MainMenuCamera receives, which the
            // manager in turn receives.
            var border = camera.gameObject.Add<UnityStandardAssets.ImageEffects.PostProcessBorder>();
            var menuCamera = camera.gameObject.Add<MainMenuCamera>().Set("cam", camera).Set("postProcessBorder", border);
            // The whole list is handed over at once; the title slides from (0, 300) to (0, 100)
            // over 0.3 s on a linear curve, and the background darkens by 0.5 over 0.3 s.
            manager.Set("menus", menus.ToArray()).Set("doAnimations", true).Set("mainMenuPostProcessBorderCamera", menuCamera)
                .Set("playersCountSelectionMenuIndex", PlayersCountMenuIndex).Set("difficultySelectionMenuIndex", DifficultyMenuIndex)
                .Set("titleRectTransform", title.rectTransform).Set("titleStartPosition", new Vector2(0f, 300f)).Set("titleEndPosition", new Vector2(0f, 100f))
                .Set("titleAnimationDuration", 0.3f).Set("titleAnimationCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f))
                .Set("titleOpenSound", Sound("title open")).Set("titleCloseSound", Sound("title close")).Set("backgroundImage", Image("Background", canvas.transform))
                .Set("darkenBackgroundAmout", 0.5f).Set("darkenBackgroundDuration", 0.3f).Set("front", Make("Front", canvas.transform, true)).Set("background", Make("BackgroundRoot", canvas.transform, true))
                .Set("menuMusic", Clip("menu music", 60f)).Set("levelSelectionMusic", Clip("level selection music", 60f)).Set("cheeseMusic", Clip("cheese music", 30f));
            // Only the home menu is activated here; every other menu object stays inactive until
            // opened.
            Activate(home, manager);
            Activate(camera);
            Activate(canvas);
            root.SetActive(true);
        }

        /// <summary>A menu object (inactive until opened) that slides in and out with a MenuAnimator, watched by the host.</summary>
        T Menu<T>(string name, Transform parent, string label) where T : MenuBase
        {
            // Made with the third argument true, which per the summary leaves the object inactive
            // until opened.
            GameObject go = Make(name, parent, true);
            // The menu slides horizontally from x = 800 to 0 in 0.2 s; the out curve runs 1 to 0,
            // reversing the in curve. The cast requires the object's transform to be a
            // RectTransform.
            var art = new MenuAnimator.AnimatedRectTransform
            {
                rectTransform = (RectTransform)go.transform, startPosition = new Vector2(800f, 0f), endPosition = Vector2.zero, animationDuration = 0.2f,
                inCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f), outCurve = AnimationCurve.Linear(0f, 1f, 1f, 0f), inPitch = 1f, outPitch = 1f
            };
            // The animator is added before the menu so the menu can be handed it through Set.
            var animator = go.Add<MenuAnimator>().Set("animatedRectTransforms", new[] { art });
            var menu = go.Add<T>().Set("menuAnimator", animator);
            go.Add<MenuWatcher>().Init(this, label);
            return menu;
        }

        /// <summary>
        /// Fetches a menu's event field through Get and subscribes; the cast throws if the field is
        /// not a UnityEvent.
        /// </summary>
        static void Listen(MenuBase menu, string menuEvent, UnityAction action) => ((UnityEvent)menu.Get(menuEvent)).AddListener(action);

        /// <summary>
        /// Sets the anchored position and returns the same component, so it can wrap a Button or
        /// Slider creation inline; the cast requires a RectTransform.
        /// </summary>
        static T At<T>(T c, float x, float y) where T : Component { ((RectTransform)c.transform).anchoredPosition = new Vector2(x, y); return c; }

        /// <summary>A left or right arrow that the UI directions press (never a navigation target).</summary>
        static Button Arrow(string name, Transform parent, UIInputDirection direction, UnityAction onClick)
        {
            // Directional navigation is switched off so moving the selection never lands on the
            // arrow, and a DirectionButton links it to the given direction.
            var b = Button(name, parent, onClick);
            b.navigation = new Navigation { mode = Navigation.Mode.None };
            b.gameObject.Add<DirectionButton>().Set("uiInputDirection", direction);
            return b;
        }

        MenuBase MakePlayersCountMenu(MainMenuManager manager)
        {
            // Slot 1 in the menus list, matching PlayersCountMenuIndex.
            var menu = Menu<PlayersCountSelection>("PlayersCountMenu", manager.transform, "players count");
            // Select's index i is a fresh variable per element, so each lambda keeps its own
            // count: button 0 calls SetPlayersCount(1).
            var buttons = PlayersButtons.Select((n, i) => Button(n, menu.transform, () => menu.SetPlayersCount(i + 1))).ToArray();
            var back = Button("Back", menu.transform, () => manager.GoToMenuWithAnimation(HomeMenuIndex));
            back.gameObject.Add<BackButton>();

            // The cheat code object holds one glyph per entry of CheatCode, eight in all.
            var cheat = Make("CheatCode", menu.transform, true).Add<UICheatCode>();
            var glyphs = CheatCode.Select((d, i) =>
            {
                // Each glyph gets its own image, handed over as both image and transform along
                // with the glyph's root transform.
                var glyph = Make("Glyph" + i, cheat.transform, true).Add<UICheatCodeGlyph>();
                var image = Image("GlyphImage", glyph.transform);
                return glyph.Set("image", image).Set("imageTranform", image.transform).Set("rootTranform", glyph.transform);
            }).ToArray();
            // The code can be used once, with a 0.5 s delay before cheatEvent fires; four glyph
            // sprites are named Up, Down, Right and Left in that order.
            cheat.Set("oneUsageAllowed", true).Set("secretCodeInputs", CheatCode).Set("secretCodeSuccessSound", Sound("secret code"))
                .Set("glyphSprites", new[] { "Up", "Down", "Right", "Left" }.Select(n => Blank("Glyph" + n)).ToArray()).Set("glyphs", glyphs)
                .Set("glyphAnimationScale", new Vector3(2f, 2f, 1f)).Set("glyphAppearSound", Sound("glyph appear")).Set("eventInvokeDelay", 0.5f);
            ((UnityEvent)cheat.Get("cheatEvent")).AddListener(menu.OnCheatCodeUsed);

            // Each count button gets its own CanvasGroup; navigation runs through the four
            // buttons, then Back, starting on "1 Player".
            menu.Set("buttons", buttons).Set("canvasGroups", buttons.Select(b => b.gameObject.Add<CanvasGroup>()).ToArray())
                .Set("selectables", buttons.Append(back).Cast<Selectable>().ToArray()).Set("firstObjectSelected", buttons[0].gameObject)
                .Set("difficultySelectionMenuIndex", DifficultyMenuIndex).Set("mainMenuManager", manager).Set("uiCheatCode", cheat)
                .Set("experimentalModeUnlockSound", Sound("experimental mode"));
            // The cheat object and its glyphs are activated here while the menu itself stays
            // inactive.
            Activate(cheat);
            Activate(glyphs);
            return menu;
        }

        MenuBase MakeDifficultyMenu(MainMenuManager manager)
        {
            // Slot 2, matching DifficultyMenuIndex.
            var menu = Menu<DifficultySelection>("DifficultyMenu", manager.transform, "difficulty");
            // The mode row: the arrows come first, so they are awake when the row's selector wakes.
            var left = At(Arrow("ModeLeft", menu.transform, UIInputDirection.left, menu.ChangeGameMode), -100f, 0f);
            // The two arrows sit 100 units either side of the mode button, and both simply call
            // ChangeGameMode.
            var right = At(Arrow("ModeRight", menu.transform, UIInputDirection.right, menu.ChangeGameMode), 100f, 0f);
            // The mode button is centered between the arrows and also toggles the mode when
            // pressed.
            var mode = At(Button("GameMode", menu.transform, menu.ChangeGameMode), 0f, 0f);
            var modeImage = mode.gameObject.Add<Image>();
            // The selector colors the mode row grey, or white when highlighted, fading in 0.1 s,
            // and is given both arrows' DirectionButtons.
            mode.gameObject.Add<HorizontalSelector>().Set("selectable", mode).Set("graphic", modeImage)
                .Set("directionButtons", new[] { left.GetComponent<DirectionButton>(), right.GetComponent<DirectionButton>() })
                .Set("normalColor", Color.grey).Set("highlightedColor", Color.white).Set("changeColorDuration", 0.1f);

            // DifficultyInfo shows the text for whichever difficulty button is selected.
            var info = Make<DifficultyInfo>("DifficultyInfo", menu.transform).Set("infoText", Text("InfoText", menu.transform));
            GameObject layout = Make("DifficultyLayout", menu.transform, true);
            At(layout.transform, 0f, -60f);
            // One button per name of the Difficulty enum, in the order Enum.GetNames returns them;
            // button i passes i both to Play and to the info text.
            var difficulties = Enum.GetNames(typeof(Difficulty)).Select((n, i) =>
            {
                var b = Button(n, layout.transform, () => menu.Play(i));
                ((UnityEvent)b.gameObject.Add<SelectEvent>().Get("selectEvent")).AddListener(() => info.SetText(i));
                return b;
            }).ToArray();
            // Back sits at y = -280, below the difficulty layout at y = -60.
            var back = At(Button("Back", menu.transform, menu.Back), 0f, -280f);
            back.gameObject.Add<BackButton>();
            GameObject locked = Make("InfiniteModeLocked", menu.transform, true), infos = Make("InfiniteModeInfos", menu.transform, true);

            // Mode text keys are indexed story then infinite; navigation runs mode row,
            // difficulties, Back, yet starts on the first difficulty rather than the mode row.
            menu.Set("levelSelectionMenuIndex", LevelSelectionMenuIndex).Set("playersCountSelectionMenuIndex", PlayersCountMenuIndex)
                .Set("shipSelectionMenuIndex", ShipSelectionMenuIndex).Set("mainMenuManager", manager)
                .Set("gameModeSelectionText", Text("GameModeText", mode.transform)).Set("gameModeTextKeys", new[] { "story mode", "infinite mode" })
                .Set("difficultyInfo", info).Set("difficultyLayout", layout).Set("infiniteModeLocked", locked).Set("infiniteModeInfos", infos)
                .Set("selectables", difficulties.Prepend(mode).Append(back).Cast<Selectable>().ToArray()).Set("firstObjectSelected", difficulties[0].gameObject);
            // Info and layout are activated while the menu stays inactive.
            Activate(info);
            Activate(layout);
            return menu;
        }

        MenuBase MakeLevelSelectionMenu(MainMenuManager manager)
        {
            // Slot 3, matching LevelSelectionMenuIndex.
            var menu = Menu<LevelSelection>("LevelSelectionMenu", manager.transform, "level selection");
            var door = Make("Door", menu.transform, true).Add<LevelSelectionDoor>();
            // Each door part and its end position share an index: the lock moves to (0, 200), the
            // bars to y = ±150, the sides to x = ±200.
            string[] parts = { "LevelDisplayLock", "LevelDisplayBarre_Top", "LevelDisplayBarre_Bottom", "LevelDisplaySide_Left", "LevelDisplaySide_Right" };
            Vector2[] ends = { new Vector2(0f, 200f), new Vector2(0f, 150f), new Vector2(0f, -150f), new Vector2(-200f, 0f), new Vector2(200f, 0f) };
            // Each part is wired under its own name and its end position under that name plus
            // "_EndPos".
            for (int i = 0; i < parts.Length; i++)
                door.Set(parts[i], Image(parts[i], door.transform).rectTransform).Set(parts[i] + "_EndPos", ends[i]);
            // The door opens and closes on linear curves at speed 8.
            door.Set("openCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f)).Set("closeCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f)).Set("speed", 8f)
                .Set("openSound", Sound("door open")).Set("closeSound", Sound("door close"));

            // The level arrows step the level down or up by one, 200 units either side of center.
            At(Arrow("LevelLeft", menu.transform, UIInputDirection.left, () => menu.IncrementLevel(-1)), -200f, 0f);
            At(Arrow("LevelRight", menu.transform, UIInputDirection.right, () => menu.IncrementLevel(1)), 200f, 0f);
            // Launch moves on to ship selection by index.
            var launch = At(Button("Launch", menu.transform, () => manager.GoToMenuWithAnimation(ShipSelectionMenuIndex)), 0f, 0f);
            // The checkpoint slider takes whole values from 0 to 9, matching --checkpoint 9 for
            // the boss.
            var checkPoint = At(Make<Slider>("CheckPoint", menu.transform), 0f, -40f);
            ((RectTransform)checkPoint.transform).sizeDelta = new Vector2(160f, 20f);
            checkPoint.minValue = 0f;
            checkPoint.maxValue = 9f;
            checkPoint.wholeNumbers = true;
            // The slider takes the left and right directions for itself.
            checkPoint.gameObject.tag = "BlockDirectionButton";
            // The new value is ignored; the menu is only told that the slider changed.
            checkPoint.onValueChanged.AddListener(v => menu.SetCheckPoint());
            // Back restarts the menu music before returning to the difficulty menu.
            var back = At(Button("Back", menu.transform, () => { manager.PlayMenuMusic(); manager.GoToMenuWithAnimation(DifficultyMenuIndex); }), 0f, -80f);
            back.gameObject.Add<BackButton>();
            // Opening this menu darkens the shared background and closing it brightens it again.
            Listen(menu, "openEvent", manager.DarkenBackGround);
            Listen(menu, "closeEvent", manager.BrightenBackGround);

            // One level sprite and one number sprite per entry of LevelScenes, in the same order,
            // so index i pairs level i with "Number" + i.
            menu.Set("levelSprites", LevelScenes.Select(s => Blank(s)).ToArray()).Set("levelNumberSprites", LevelScenes.Select((s, i) => Blank("Number" + i)).ToArray())
                .Set("levelImage", Image("LevelImage", menu.transform)).Set("levelNumberImage", Image("LevelNumberImage", menu.transform))
                .Set("levelText", Text("LevelText", menu.transform)).Set("levelSelectionDoor", door).Set("infosText", Text("InfosText", menu.transform))
                .Set("scoreText", Text("ScoreText", menu.transform)).Set("killsText", Text("KillsText", menu.transform)).Set("deathsText", Text("DeathsText", menu.transform))
                .Set("scoreDifficultyText", Text("ScoreDifficultyText", menu.transform)).Set("launchMissionButton", launch)
                .Set("goToCheckPointSlider", checkPoint).Set("goToCheckPointText", Text("CheckPointText", menu.transform))
                .Set("selectables", new Selectable[] { launch, checkPoint, back }).Set("firstObjectSelected", launch.gameObject);
            // The door and slider are activated while the menu stays inactive.
            Activate(door, checkPoint);
            return menu;
        }

        MenuBase MakeShipSelectionMenu(MainMenuManager manager)
        {
            // Slot 4, matching ShipSelectionMenuIndex.
            var menu = Menu<ShipSelection>("ShipSelectionMenu", manager.transform, "ship selection");
            // Not a BackButton: the blocks answer cancel, and only while no player is ready.
            var back = At(Button("Back", menu.transform, () => manager.GoToMenuWithAnimation(LevelSelectionMenuIndex)), 0f, -400f);
            // The same sound objects are shared by all four blocks; voices has one entry per ship,
            // from 0 to ShipsCount - 1.
            SoundData open = Sound("block open"), submit = Sound("ship submit"), cancel = Sound("ship cancel"), goRight = Sound("ship right"), goLeft = Sound("ship left");
            SoundData[] voices = Enumerable.Range(0, ShipsCount).Select(i => Sound("voice " + i)).ToArray();
            // Four blocks, one per possible player, at x = -450, -150, 150 and 450 (300 apart).
            var blocks = Enumerable.Range(0, 4).Select(i =>
            {
                var block = At(Make("Block" + i, menu.transform, true).Add<ShipSelectionBlock>(), -450f + 300f * i, 0f);
                // Opened is 250 by 300 with the ship list, lock and buttons; closed is 250 by 100
                // with the ship image and the ready text.
                GameObject opened = Make("Opened", block.transform, true), closed = Make("Closed", block.transform, true);
                ((RectTransform)opened.transform).sizeDelta = new Vector2(250f, 300f);
                ((RectTransform)closed.transform).sizeDelta = new Vector2(250f, 100f);
                GameObject ships = Make("Ships", opened.transform, true), ready = Make("Ready", closed.transform, true);
                var lockGroup = Make<CanvasGroup>("Lock", opened.transform);
                // The block's buttons are taken off directional navigation, like the arrows.
                Button Unnavigable(Button b) { b.navigation = new Navigation { mode = Navigation.Mode.None }; return b; }
                var select = Unnavigable(Button("Select", opened.transform, block.Select));
                var arrowRight = Unnavigable(Button("Right", opened.transform, block.Right));
                var arrowLeft = Unnavigable(Button("Left", opened.transform, block.Left));
                block.Set("playerName", Text("PlayerName", block.transform)).Set("controllerName", Text("ControllerName", block.transform))
                    .Set("shipImage", Image("Ship", closed.transform)).Set("shipsParent", ships.transform).Set("scrollDuration", 0.2f).Set("shipsSpacing", 150f).Set("alphaDistance", 300f)
                    .Set("gameObjectOpened", opened).Set("gameObjectClosed", closed).Set("canvasGroupOpened", opened.Add<CanvasGroup>()).Set("canvasGroupClosed", closed.Add<CanvasGroup>())
                    .Set("rectTransformOpended", opened.transform).Set("rectTransformClosed", closed.transform).Set("readyTextGameobject", ready)
                    .Set("openCloseDuration", 0.2f).Set("lockCanvasGroup", lockGroup).Set("selectText", Text("SelectText", select.transform)).Set("selectButton", select)
                    .Set("graphicRaycaster", block.gameObject.Add<GraphicRaycaster>()).Set("arrowButtonRight", arrowRight).Set("arrowButtonLeft", arrowLeft)
                    .Set("arrowRight", Image("RightImage", arrowRight.transform)).Set("arrowLeft", Image("LeftImage", arrowLeft.transform))
                    .Set("openSound", open).Set("submitSound", submit).Set("cancelSound", cancel).Set("goRightSound", goRight).Set("goLeftlSound", goLeft).Set("voiceSounds", voices);
                // Children are activated before the block itself.
                Activate(opened, closed, ships, ready, lockGroup.gameObject, block.gameObject);
                return block;
            }).ToArray();
            // Back is the menu's only navigable selectable; the blocks are reached through their
            // own buttons.
            menu.Set("shipSelectionBlocks", blocks).Set("backButton", back).Set("selectables", new Selectable[] { back });
            return menu;
        }
    }
}
