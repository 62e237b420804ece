/*
 * Builds the options menu controller and its pages, then drives them with scripted input to check
 * what each page changes. MakeOptionsMenu creates the controller and adds pages in a fixed order,
 * which sets the indices that the page constants and every GoToMenuWithAnimation call depend on.
 * The small builders (Row, MakeSlider, MakeToggle, Selector, Back) lay rows out at fixed heights
 * under each page. The script half (OpenOptionsPage, LeaveOptions, RunOptions) moves between pages
 * with Choose, Press and RunUntil, then reads SaveManager preferences, the mixer, the screen size
 * and Rewired to judge the result. KeyRowWiring sets up each key row that the keys page
 * instantiates at runtime.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static Example.Wiring;

namespace Example
{
    /// <summary>The options: a controller whose pages are the options' home (its menu 0), audio and language, screen
    /// settings, controls, one key configuration per player and cheats; reached from the main menu and the pause menu.</summary>
    public partial class GameHost
    {
        /// <summary>
        /// These are indices into the pages array built in MakeOptionsMenu: home 0, audio 1,
        /// settings 2, controls 3, then one keys page per player at 4 to 7 (KeysPage + player),
        /// which puts cheats at 8. Changing the add order there means changing these values too.
        /// </summary>
        public const int OptionsHomePage = 0, AudioPage = 1, SettingsPage = 2, ControlsPage = 3, KeysPage = 4, CheatPage = 8;

        /// <summary>Adds the options controller to the main menu's list: the Options entry opens it with
        /// manager.GoToMenuWithAnimation(its index), the index it gets here.</summary>
        partial void MakeOptionsMenus(MainMenuManager manager, List<MenuBase> menus);

        /// <summary>
        /// The controller is appended to menus, so its index is whatever menus.Count was before
        /// this call.
        /// </summary>
        partial void MakeOptionsMenus(MainMenuManager manager, List<MenuBase> menus) => menus.Add(MakeOptionsMenu(manager.transform, manager));

        /// <summary>The options controller ("OptionsMenu", inactive) under parent; closing it reopens parentController.
        /// The caller adds it to parentController's menus and opens it with GoToMenuWithAnimation(that index).</summary>
        public MenuBase MakeOptionsMenu(Transform parent, MenuControllerBase parentController)
        {
            var options = Make("OptionsMenu", parent, true).Add<MenuControllerBase>();
            options.gameObject.Add<MenuWatcher>().Init(this, "options");
            // The order of these adds is what gives each page the index used by the constants
            // above.
            var pages = new List<MenuBase> { MakeOptionsHome(options) };
            pages.Add(MakeAudioPage(options));
            pages.Add(MakeSettingsPage(options, parent));
            pages.Add(MakeControlsPage(options));
            // Four keys pages for players 0 to 3 fill indices 4 to 7, so the cheat page added next
            // lands on 8.
            for (int p = 0; p < 4; p++) pages.Add(MakeKeysPage(options, p));
            pages.Add(MakeCheatPage(options));
            // parentMenuController is where GoToParentMenu goes back to, either the main menu's or
            // the pause menu's controller.
            options.Set("menus", pages.ToArray()).Set("parentMenuController", parentController).Set("doAnimations", true);
            return options;
        }

        MenuBase MakeOptionsHome(MenuControllerBase options)
        {
            var home = Menu<MenuBase>("OptionsHome", options.transform, "options: home");
            // Each lambda captures its own tuple e, so every button opens its own page index and
            // not the last one in the list. Entry order is AudioLanguage, Settings, Controls,
            // Cheats.
            var entries = new[] { ("AudioLanguage", AudioPage), ("Settings", SettingsPage), ("Controls", ControlsPage), ("Cheats", CheatPage) }
                .Select(e => Button(e.Item1, home.transform, () => options.GoToMenuWithAnimation(e.Item2))).ToList();
            // entries[2] is the Controls button. Its localized label is what the audio job reads
            // back through "Controls/Label" to confirm that a language change reached the UI.
            var label = Text("Label", entries[2].transform);
            label.gameObject.Add<LocalizedTextHandler>().Set("localizedTextKey", "controls").Set("localizedTextType", LocalizedTextType.UI).Set("textMeshProUGUI", label);
            // Back is appended after the four entries, so the selectables run top to bottom and
            // end on Back. The first selected object is the AudioLanguage entry.
            entries.Add(Back(home.transform, options.GoToParentMenu));
            return home.Set("selectables", entries.Cast<Selectable>().ToArray()).Set("firstObjectSelected", entries[0].gameObject);
        }

        static Button Back(Transform parent, UnityAction onClick)
        {
            var back = Button("Back", parent, onClick);
            back.gameObject.Add<BackButton>();
            return back;
        }

        /// <summary>
        /// Every row is 160 by 30, centred at x 0. Callers step y by -40, which leaves a 10-unit
        /// gap between rows.
        /// </summary>
        static T Row<T>(T c, float y) where T : Component
        {
            ((RectTransform)c.transform).sizeDelta = new Vector2(160f, 30f);
            return At(c, 0f, y);
        }

        static Slider MakeSlider(string name, Transform parent, float y, float min, float max, UnityAction onChange)
        {
            var slider = Row(Make<Slider>(name, parent), y);
            slider.minValue = min;
            slider.maxValue = max;
            // The slider takes the left and right directions for itself.
            slider.gameObject.tag = "BlockDirectionButton";
            // onChange may be null. The listener drops the slider value and only calls onChange,
            // so the page has to read the value from the slider itself.
            if (onChange != null) slider.onValueChanged.AddListener(v => onChange());
            slider.gameObject.SetActive(true);
            return slider;
        }

        /// <summary>A 0-100 slider showing a value of the range minMax.</summary>
        static SliderController MakeSliderController(string name, Transform parent, float y, Vector2 minMax, UnityAction onChange)
        {
            var slider = MakeSlider(name, parent, y, 0f, 100f, onChange);
            return slider.gameObject.Add<SliderController>().Set("slider", slider).Set("valueMinMax", minMax)
                .Set("valueText", Text("Value", slider.transform)).Set("valueDisplayMultiplier", 1f);
        }

        static Toggle MakeToggle(string name, Transform parent, float y, UnityAction<bool> onChange)
        {
            var toggle = Row(Make<Toggle>(name, parent), y);
            // Unlike the slider, the toggle passes its bool straight to the page's handler.
            toggle.onValueChanged.AddListener(onChange);
            toggle.gameObject.SetActive(true);
            return toggle;
        }

        /// <summary>A row that the left and right arrows step (HorizontalSelector with two DirectionButtons made first).</summary>
        static Button Selector(string name, Transform parent, float y, UnityAction<int> step, out TextMeshProUGUI text)
        {
            // The arrows sit at x -120 and 120, just outside the 160-wide row centred at 0 on the
            // same y. Left steps by -1 and right by +1.
            var left = At(Arrow(name + "Left", parent, UIInputDirection.left, () => step(-1)), -120f, y);
            var right = At(Arrow(name + "Right", parent, UIInputDirection.right, () => step(1)), 120f, y);
            // The row's button has no click action. Changing the value goes only through the two
            // direction buttons handed to the HorizontalSelector.
            var row = Row(Button(name, parent, null), y);
            text = Text(name + "Text", row.transform);
            row.gameObject.Add<HorizontalSelector>().Set("selectable", row).Set("graphic", row.gameObject.Add<Image>())
                .Set("directionButtons", new[] { left.GetComponent<DirectionButton>(), right.GetComponent<DirectionButton>() })
                .Set("normalColor", Color.grey).Set("highlightedColor", Color.white).Set("changeColorDuration", 0.1f);
            return row;
        }

        MenuBase MakeAudioPage(MenuControllerBase options)
        {
            var menu = Menu<OptionMenuAudioLanguage>("OptionMenuAudioLanguage", options.transform, "options: audio and language");
            // The cast on the first tuple fixes the array's element type so the other method
            // groups convert to UnityAction. The three sliders land at y 0, -40 and -80, each
            // mapping 0-100 onto 0-1.
            var sliders = new[] { ("MainVolume", (UnityAction)menu.SetMainVolume), ("SoundVolume", menu.SetSoundVolume), ("MusicVolume", menu.SetMusicVolume) }
                .Select((s, i) => MakeSliderController(s.Item1, menu.transform, -40f * i, new Vector2(0f, 1f), s.Item2)).ToArray();
            // Each toggle's persistent call passes its language index, whichever way the toggle goes.
            var languages = new[] { "English", "French", "German", "Spanish" }.Select((n, i) => MakeToggle(n, menu.transform, -120f - 40f * i, b => menu.SetLanguage(i))).ToArray();
            // Back sits at -300, below the four language toggles at -120, -160, -200 and -240.
            var back = Row(Back(menu.transform, () => options.GoToMenuWithAnimation(OptionsHomePage)), -300f);
            // The navigation order is the three sliders, then the four language toggles, then
            // Back.
            menu.Set("mainVolumeSliderController", sliders[0]).Set("soundVolumeSliderController", sliders[1]).Set("musicVolumeSliderController", sliders[2])
                .Set("languageToggles", languages)
                .Set("selectables", sliders.Select(s => (Selectable)s.GetComponent<Slider>()).Concat(languages).Append(back).ToArray())
                .Set("firstObjectSelected", sliders[0].gameObject);
            return menu;
        }

        MenuBase MakeSettingsPage(MenuControllerBase options, Transform parent)
        {
            // This page builds its own column instead of using the menu's selectables. Rows are
            // positioned from the column's running count.
            var menu = Menu<OptionMenuSettings>("OptionMenuSettings", options.transform, "options: settings");
            // No menu selectables: the NavigationManager links the column while the page opens, so it stays interactable.
            var column = new List<Selectable>();
            // Add places each toggle 40 below the last one (y = -40 × rows so far). When graphic
            // is given, it names a field on the page that receives an Image added to that toggle.
            Toggle Add(string name, UnityAction<bool> onChange, string graphic = null)
            {
                var t = MakeToggle(name, menu.transform, -40f * column.Count, onChange);
                column.Add(t);
                if (graphic != null) menu.Set(graphic, t.gameObject.Add<Image>());
                return t;
            }
            // The call order sets the vertical order: eight toggles at y 0 down to -280, from
            // PostProcess to AutoFire.
            menu.Set("postProcessToggle", Add("PostProcess", menu.SetPostProcess))
                .Set("bloomToggle", Add("Bloom", menu.SetBloom, "bloomToggleGraphic"))
                .Set("distortionToggle", Add("Distortion", menu.SetDisortion, "distortionToggleGraphic"))
                .Set("chromaticAberrationToggle", Add("ChromaticAberration", menu.SetChromaticAberration, "chromaticAberrationToggleGraphic"))
                .Set("borderEffectToggle", Add("BorderEffect", menu.SetBorderEffect, "borderEffectToggleGraphic"))
                .Set("fpsCounterToggle", Add("FpsCounter", menu.ShowFPS)).Set("cameraShakeToggle", Add("CameraShake", menu.SetCameraShake))
                .Set("autoFireToggle", Add("AutoFire", menu.AutoFire));
            // The column continues with WindowMode at -320 and Vsync at -360. Each selector's text
            // is passed out for the page to fill in.
            column.Add(Selector("WindowMode", menu.transform, -40f * column.Count, menu.SetWindowMode, out TextMeshProUGUI windowMode));
            column.Add(Selector("Vsync", menu.transform, -40f * column.Count, menu.SetVsync, out TextMeshProUGUI vsync));
            // Resolution comes next at -400. wholeNumbers makes the slider step in whole units
            // rather than fractions.
            var resolution = MakeSlider("Resolution", menu.transform, -40f * column.Count, 0f, 1f, menu.SetResolution);
            resolution.wholeNumbers = true;
            // The confirmation opens once the slider is let go (half a second after the last step).
            var release = resolution.gameObject.Add<SliderControllerReleaseEvent>().Set("slider", resolution);
            ((UnityEvent)release.Get("releaseEvent")).AddListener(menu.OpenResolutionConfirmationPanel);
            // The slider is added to the column only after its release listener is hooked up, and
            // its y was taken before the add, so the rows below still step correctly.
            column.Add(resolution);
            // ResetSave sits at -440 and Back at -480. Back is also handed to the page as
            // backButton further down.
            column.Add(Row(Button("ResetSave", menu.transform, menu.ResetSave), -40f * column.Count));
            var back = Row(Back(menu.transform, () => options.GoToMenuWithAnimation(OptionsHomePage)), -40f * column.Count);
            column.Add(back);

            // The confirmation panel lives under the page. Confirm sits at x -100 and Cancel at x
            // 100, and Confirm is the button the page selects when the panel opens.
            var panel = Make("ConfirmResolutionPanel", menu.transform, true);
            var confirm = At(Button("ConfirmResolution", panel.transform, menu.SaveResolutionChange), -100f, 0f);
            At(Button("CancelResolution", panel.transform, menu.CancelResolutionChange), 100f, 0f);
            // The FPS counter is made under parent, the menu's owner, rather than under this page.
            // Its four text fields are looked up by name on FpsDisplay.
            var fps = Make<FpsDisplay>("FpsCounter", parent);
            foreach (string f in new[] { "fpsText", "minText", "maxText", "moyText" }) fps.Set(f, Text(f, fps.transform));

            // The NavigationManager receives the whole column in build order. The first selected
            // object is the PostProcess toggle.
            menu.Set("navigationManager", menu.gameObject.Add<NavigationManager>().Set("selectables", column.ToArray()))
                .Set("fullScreenModeText", windowMode).Set("vsyncText", vsync).Set("resolutionText", Text("ResolutionText", resolution.transform))
                .Set("resolutionSlider", resolution).Set("confirmResolutionPanel", panel).Set("confirmResolutionPanelSelectedButton", confirm.gameObject)
                .Set("confirmResolutionPanelCountDownText", Text("CountDown", panel.transform)).Set("confirmResolutionPanelResolutionText", Text("Resolution", panel.transform))
                .Set("backButton", back.gameObject).Set("fpsCounter", fps.gameObject)
                .Set("firstObjectSelected", column[0].gameObject);
            return menu;
        }

        MenuBase MakeControlsPage(MenuControllerBase options)
        {
            var menu = Menu<OptionMenuControls>("OptionMenuControls", options.transform, "options: controls");
            // Player1 to Player4 open pages KeysPage + p, that is 4 to 7. Each lambda captures its
            // own p from the Select.
            var buttons = Enumerable.Range(0, 4).Select(p => Button("Player" + (p + 1), menu.transform, () => options.GoToMenuWithAnimation(KeysPage + p))).ToArray();
            var back = Back(menu.transform, () => options.GoToMenuWithAnimation(OptionsHomePage));
            // Each player button gets its own CanvasGroup and text, in the same order as buttons.
            // Back comes after them in the selectables.
            menu.Set("buttons", buttons).Set("canvasGroups", buttons.Select(b => b.gameObject.Add<CanvasGroup>()).ToArray())
                .Set("buttonTexts", buttons.Select(b => Text("Text", b.transform)).ToArray())
                .Set("selectables", buttons.Append(back).Cast<Selectable>().ToArray()).Set("firstObjectSelected", buttons[0].gameObject);
            return menu;
        }

        /// <summary>The key row prefab that OptionMenuKeysConfig instantiates, one per action (and axis half).</summary>
        KeyRebinderButton KeyRowPrefab()
        {
            // The prefab is made once under Prefabs and reused, so all four keys pages share the
            // same row prefab.
            Transform made = Prefabs.Find("KeyRebinderButton");
            if (made != null) return made.GetComponent<KeyRebinderButton>();
            var button = Make<Button>("KeyRebinderButton", Prefabs);
            ((RectTransform)button.transform).sizeDelta = new Vector2(160f, 20f);
            var row = button.gameObject.Add<KeyRebinderButton>();
            row.button = button;
            // The row's parts are found by field name on KeyRebinderButton: two texts, a glyph
            // image, a canvas group, a raycast image and a cheat-code glyph selectable.
            row.Set("actionText", Text("Action", row.transform)).Set("keyText", Text("Key", row.transform)).Set("glyphImage", Image("Glyph", row.transform))
                .Set("canvasGroup", row.gameObject.Add<CanvasGroup>()).Set("raycastTarget", row.gameObject.Add<Image>())
                .Set("uiCheatCodeGlyphSelectable", row.gameObject.Add<UICheatCodeGlyphSelectable>());
            // KeyRowWiring rides on the prefab, so every copy the page instantiates runs its
            // Awake.
            row.gameObject.Add<KeyRowWiring>();
            // The prefab is left active so that its copies come out active.
            row.gameObject.SetActive(true);
            return row;
        }

        MenuBase MakeKeysPage(MenuControllerBase options, int player)
        {
            var menu = Menu<OptionMenuKeysConfig>("OptionMenuKeysConfigP" + (player + 1), options.transform, $"options: keys of player {player + 1}");
            var title = Text("Title", menu.transform);
            // The controller-type selector is the page's top row at -40. The page updates its text
            // through the out parameter.
            var controllerType = Selector("ControllerType", menu.transform, -40f, menu.ChangeControllerType, out TextMeshProUGUI controllerTypeText);
            var mapping = Make("MappingUI", menu.transform, true);
            // MappingUI is offset to -80, so the rows, detection button and sensitivity slider
            // inside it are placed relative to that offset.
            At(mapping.transform, 0f, -80f);
            var rows = Make("Rows", mapping.transform, true);
            rows.SetActive(true);
            var detect = Row(Button("GamepadDetection", mapping.transform, menu.DetectJoystick), -320f);
            var sensitivity = MakeSliderController("MouseSensitivity", mapping.transform, -320f, new Vector2(0f, 2f), menu.SetMouseSensitivity);
            // Default and Back are children of the page itself, not of MappingUI, so their -440
            // and -480 are not shifted by the -80 offset.
            var defaults = Row(Button("Default", menu.transform, menu.SetDefault), -440f);
            var back = Row(Back(menu.transform, () => options.GoToMenuWithAnimation(ControlsPage)), -480f);

            var rebind = Make("RebindPanel", menu.transform, true);
            var cancelRebind = Button("CancelRebind", rebind.transform, menu.CancelRebind);
            var detection = Make("GamepadDetectionPanel", menu.transform, true);
            var cancelDetection = Button("CancelDetection", detection.transform, menu.CancelJoystickDetection);
            // Glyphs and cheat-code directions in the rows' order: axes give a + and a - row.
            var directions = new List<UIInputDirection>();
            // One entry per row: a non-axis action adds none, moveHorizontal adds right then left,
            // and any other axis adds up then down. For example, shoot, moveHorizontal and
            // moveVertical give none, right, left, up, down, which is five entries and five blank
            // glyph sprites.
            foreach (InputAction action in ReInput.mapping.Actions.Where(a => a.userAssignable))
                if (action.type != InputActionType.Axis) directions.Add(UIInputDirection.none);
                else if (action.name == "moveHorizontal") directions.AddRange(new[] { UIInputDirection.right, UIInputDirection.left });
                else directions.AddRange(new[] { UIInputDirection.up, UIInputDirection.down });

            // The selectables list holds only the fixed controls. The key rows are instantiated
            // later under Rows, so they cannot be listed here.
            menu.Set("player", player).Set("keyRebinderButtonsParent", rows.transform).Set("keyRebinderButtonPrefab", KeyRowPrefab())
                .Set("titleText", title).Set("controllerTypeText", controllerTypeText)
                .Set("rebindPanel", rebind).Set("pressKeyText", Text("PressKey", rebind.transform)).Set("actionText", Text("Action", rebind.transform))
                .Set("gamepadDetectionPanel", detection).Set("pressAnyButtonText", Text("PressAnyButton", detection.transform))
                .Set("gamepadDetectionText", Text("Detection", detection.transform)).Set("gamepadNameText", Text("GamepadName", mapping.transform))
                .Set("gamepadDetectionButton", detect.gameObject).Set("cancelRebindButton", cancelRebind).Set("cancelJoystickDetectionButton", cancelDetection)
                .Set("defaultButton", defaults.gameObject).Set("mappingUI", mapping).Set("backButton", back).Set("mouseSensitivitySliderController", sensitivity)
                .Set("glyphSprites", directions.Select((d, i) => Blank("KeyGlyph" + i)).ToArray()).Set("uiInputDirections", directions.ToArray())
                .Set("selectables", new Selectable[] { controllerType, detect, sensitivity.GetComponent<Slider>(), defaults, back })
                .Set("firstObjectSelected", controllerType.gameObject);
            return menu;
        }

        MenuBase MakeCheatPage(MenuControllerBase options)
        {
            var menu = Menu<OptionMenuCheat>("OptionMenuCheat", options.transform, "options: cheats");
            // The cheat rows go down in 40 steps from 0 to -240. The game-speed slider spans 50 to
            // 150.
            var god = MakeToggle("GodMode", menu.transform, 0f, menu.GodMode);
            var overclocked = MakeToggle("AlwaysOverclocked", menu.transform, -40f, menu.AlwaysOverClocked);
            var timeCounter = MakeToggle("TimeCounter", menu.transform, -80f, menu.ShowTimeCounter);
            var speed = MakeSlider("GameSpeed", menu.transform, -120f, 50f, 150f, menu.SetGameSpeed);
            var reset = Row(Button("ResetSave", menu.transform, menu.ResetSave), -160f);
            var unlock = Row(Button("UnlockAll", menu.transform, menu.UnlockAll), -200f);
            var back = Row(Back(menu.transform, () => options.GoToMenuWithAnimation(OptionsHomePage)), -240f);
            menu.Set("godModeToggle", god).Set("alwaysOverClockedToggle", overclocked).Set("timeCounterToggle", timeCounter)
                .Set("gameSpeedSlider", speed).Set("gameSpeedValue", Text("Value", speed.transform))
                .Set("selectables", new Selectable[] { god, overclocked, timeCounter, speed, reset, unlock, back }).Set("firstObjectSelected", god.gameObject);
            return menu;
        }

        // ---- the example's options script ----

        /// <summary>From the main menu (or the options' home), opens an options page through its entry.</summary>
        public bool OpenOptionsPage(string entry, string page)
        {
            // When starting from the main menu, the Options entry is chosen first, with up to 10
            // seconds for the home page to finish opening.
            if (!IsOpen("OptionsHome"))
            {
                Choose("Options");
                if (!RunUntil(() => IsOpen("OptionsHome"), 10f)) return false;
            }
            // The entry name is a button name on the home page, for example "Settings", and page
            // is the name of the page object expected to open.
            Choose(entry);
            return RunUntil(() => IsOpen(page), 10f);
        }

        /// <summary>Cancels back out of the options to the main menu (each page saves as it closes).</summary>
        public bool LeaveOptions()
        {
            // At most four Escapes. The deepest path, a keys page, needs three to get back to
            // HomeMenu (keys, controls, home).
            for (int i = 0; i < 4 && !IsOpen("HomeMenu"); i++)
            {
                Press("Escape");
                // After each Escape it waits up to 3 seconds until some page that is not a
                // controller is fully open and no menu is still closing, so the next Escape is not
                // lost mid-animation.
                RunUntil(() => UnityEngine.Object.FindObjectsOfType<MenuBase>().Any(m => m.isOpen && !m.isOpening && !(m is MenuControllerBase))
                    && UnityEngine.Object.FindObjectsOfType<MenuBase>().All(m => !m.isClosing), 3f);
            }
            return IsOpen("HomeMenu");
        }

        /// <summary>An options job of the example: audio, screen, keys or cheats; true when it did what it should.</summary>
        public bool RunOptions(string job)
        {
            // This is a local function rather than a variable, so each read fetches the current
            // preferences object.
            Preferences prefs() => SaveManager.instance.preferences;
            switch (job)
            {
                case "audio":
                    if (!OpenOptionsPage("AudioLanguage", "OptionMenuAudioLanguage")) return false;
                    // Two Left Arrow steps on the main-volume slider must bring the saved volume
                    // below 1, which is checked in the return below.
                    MoveTo("MainVolume");
                    Press("Left Arrow");
                    Press("Left Arrow");
                    Mixer.GetFloat("MainVolume", out float db);
                    Print($"main volume: preference {prefs().mainVolume}, mixer MainVolume {db:F2} dB");
                    // German is the third language toggle (index 2), which is why the return
                    // expects language == 2.
                    Choose("German");
                    // The label is fetched while the audio page is open. FindMenuObject also
                    // searches inactive pages, so the home page does not need to be open yet.
                    var label = FindMenuObject("OptionsHome").transform.Find("Controls/Label").GetComponent<TMP_Text>();
                    Press("Escape");
                    RunUntil(() => IsOpen("OptionsHome"), 5f);
                    Print($"language: {LocalizationManager.instance.GetCurrentLanguageName()}; the options' Controls entry reads \"{label.text}\"");
                    return LeaveOptions() && prefs().language == 2 && prefs().mainVolume < 1f;
                case "screen":
                    if (!OpenOptionsPage("Settings", "OptionMenuSettings")) return false;
                    // The panel is found through the page so that its activeSelf can be polled
                    // while it is still hidden.
                    GameObject panel = FindMenuObject("OptionMenuSettings").transform.Find("ConfirmResolutionPanel").gameObject;
                    string before = Screen.width + "x" + Screen.height;
                    MoveTo("Resolution");
                    Press("Left Arrow");
                    // Per the release event, the panel opens about half a second after the last
                    // slider step, so this allows up to 2 seconds.
                    if (!RunUntil(() => panel.activeSelf, 2f)) return false;
                    Print($"resolution {Screen.width}x{Screen.height} applied, waiting for confirmation");
                    // Nobody confirms here. The panel is expected to close on its own within 7
                    // seconds and restore the earlier size, which is then compared with before.
                    RunUntil(() => !panel.activeSelf, 7f);
                    Print($"not confirmed: back to {Screen.width}x{Screen.height}");
                    bool reverted = Screen.width + "x" + Screen.height == before;
                    // The pause separates the second step from the first release before the slider
                    // is moved again.
                    RunSeconds(0.5f);
                    Press("Left Arrow");
                    if (!RunUntil(() => panel.activeSelf, 2f)) return false;
                    Choose("ConfirmResolution");
                    Print($"confirmed: {Screen.width}x{Screen.height}, saved preference \"{prefs().resolution}\"");
                    // The saved preference must begin with the confirmed size written as "width x
                    // height".
                    return reverted && panel.activeSelf == false && LeaveOptions() && prefs().resolution.StartsWith(Screen.width + " x " + Screen.height);
                case "keys":
                    if (!OpenOptionsPage("Controls", "OptionMenuControls")) return false;
                    Choose("Player1");
                    if (!RunUntil(() => IsOpen("OptionMenuKeysConfigP1"), 10f)) return false;
                    var keys = FindMenuObject("OptionMenuKeysConfigP1").transform;
                    // Row names come from KeyRowWiring ("Key " + action name), and each row's key
                    // text sits in its "Key" child.
                    string Bound(string row) => keys.Find("MappingUI/Rows/Key " + row + "/Key").GetComponent<TMP_Text>().text;
                    bool Rebind(string row, string key)
                    {
                        Choose("Key " + row);
                        if (!RunUntil(() => keys.Find("RebindPanel").gameObject.activeSelf, 2f)) return false;
                        Press(key);
                        Print($"rebind {row} to {key}: \"{keys.Find("RebindPanel/PressKey").GetComponent<TMP_Text>().text}\"");
                        return RunUntil(() => !keys.Find("RebindPanel").gameObject.activeSelf, 3f);
                    }
                    // Both rebinds must open and then close the rebind panel. Shoot goes to Q and
                    // switch to P.
                    if (!Rebind("shoot", "Q") || !Rebind("switch", "P")) return false;
                    Press("K"); RunSeconds(1f); // the refused rebinding has ended: a later key binds nothing
                    Print($"player 1 keys: shoot {Bound("shoot")}, switch {Bound("switch")}");
                    if (!LeaveOptions()) return false;
                    // Player 0 is player 1. After leaving the options, the new binding is checked
                    // through Rewired rather than through the menu.
                    Rewired.Player p1 = ReInput.players.GetPlayer(0);
                    ReInput.SetElementValue(ControllerType.Keyboard, 0, "Q", 1f);
                    // Two steps are given so that the injected key state shows up in the player's
                    // input before it is read.
                    Engine.Step(2);
                    bool q = p1.GetButton(ReInput.mapping.GetActionId("shoot"));
                    ReInput.SetElementValue(ControllerType.Keyboard, 0, "Q", 0f);
                    ReInput.SetElementValue(ControllerType.Keyboard, 0, "W", 1f);
                    Engine.Step(2);
                    bool w = p1.GetButton(ReInput.mapping.GetActionId("shoot"));
                    ReInput.SetElementValue(ControllerType.Keyboard, 0, "W", 0f);
                    Engine.Step(2);
                    Print($"player 1 shoots with Q: {q}, with W: {w}");
                    // Shoot must now answer to Q and no longer to W, and switch must still read X,
                    // meaning the attempt to bind it to P did not stick.
                    return q && !w && Bound("switch") == "X";
                case "cheats":
                    if (!OpenOptionsPage("Cheats", "OptionMenuCheat")) return false;
                    // Each Choose clicks once: god mode and always-overclocked are toggled, and
                    // UnlockAll is pressed.
                    Choose("GodMode");
                    Choose("AlwaysOverclocked");
                    Choose("UnlockAll");
                    Progression progression = SaveManager.instance.progression;
                    Print($"god mode: {prefs().godMode}; unlocked: levels {string.Join(",", progression.levels)}, ships {progression.ships.Count(s => s)}, infinite mode {progression.infiniteModeUnlocked}");
                    // Only the first ShipsCount entries of the saved ships list must all be
                    // unlocked.
                    return LeaveOptions() && prefs().godMode && progression.ships.Take(ShipsCount).All(s => s);
                default:
                    throw new ArgumentException("unknown options job " + job);
            }
        }

        /// <summary>A page of the open options controller, open or not.</summary>
        static GameObject FindMenuObject(string name) => UnityEngine.Object.FindObjectsOfType<MenuControllerBase>().First(m => m.name == "OptionsMenu")
            .GetComponentsInChildren<MenuBase>(true).First(m => m.name == name).gameObject;
    }

    /// <summary>What the editor's key row prefab holds beyond the game's scripts: its button's persistent call to Rebind
    /// (kept by Instantiate), its place in the rows' vertical layout, and a name telling its action.</summary>
    public class KeyRowWiring : MonoBehaviour
    {
        void Awake()
        {
            // The row's action and axis range are read from private fields that the keys page is
            // expected to have filled by the time Awake runs on the copy.
            var row = GetComponent<KeyRebinderButton>();
            row.button.onClick.AddListener(row.Rebind);
            // The axis range picks the name suffix: " +" for positive, " -" for negative,
            // otherwise none. For example, the positive half of moveHorizontal becomes "Key
            // moveHorizontal +", while shoot becomes "Key shoot". The next line stacks each row 30
            // units below the one before by sibling index, so the 20-high rows keep a 10-unit gap.
            var range = (AxisRange)row.Get("axisRange");
            name = "Key " + ((InputAction)row.Get("inputAction")).name + (range == AxisRange.Positive ? " +" : range == AxisRange.Negative ? " -" : "");
            ((RectTransform)transform).anchoredPosition = new Vector2(0f, -30f * transform.GetSiblingIndex());
        }
    }
}
