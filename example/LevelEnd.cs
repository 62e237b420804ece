/*
 * Builds the end of level screen, each level's end cinematic and the Credits scene from
 * components, then drives a running game through them. Every builder fills fields through chained
 * Set calls. The script side finds those objects again by the names given here ("PressAnyButton",
 * "Score", "RankingGroup", "Menu/NewLoop/NewLoopText"), so a renamed object on one side breaks the
 * other. FinishLevel snapshots progression, ends the level through the boss fight or through the
 * steps a destroyed boss takes, waits for the end screen or the next scene, and prints what
 * changed. FinishRun repeats FinishLevel and the Next choice until the credits lead into a new
 * loop, using RunCredits to fast-forward the credits.
 */
using System;
using System.Linq;
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static Example.Wiring;

namespace Example
{
    /// <summary>The level's end: the end of level screen (EndGameUI and its score blocks), the end cinematic, the "Credits"
    /// scene with its final menu, and the example's script that finishes levels, goes on and loops.</summary>
    public partial class GameHost
    {
        // ---- the end of level screen (in "InGameUI") ----

        /// <summary>EndGameUI: the players' and the total score blocks (prefabs kept in an inactive holder), the record and
        /// ranking lines, "press any button", and its two menus: Next / Restart / Leave, or (infinite mode) Restart / Leave.</summary>
        EndGameUI MakeEndGameUI(Transform parent)
        {
            // Everything the screen owns hangs off this object: the prefab holder, both menus, the
            // score roots and the press-any-button prompt.
            var end = Make("EndGameUI", parent, true).AddComponent<EndGameUI>();
            // The three block prefabs are built here, apart from the visible ScoreBlocks and Total
            // roots, and are handed to EndGameUI only as prefab fields.
            Transform holder = Make("ScoreBlockPrefabs", end.transform, true).transform;
            // Sets the fields every block shares first, then the fields of its own type. The
            // infinite check must come before the plain total check in the else-if chain.
            // EndScreen finds an infinite block among ScoreBlockTotal components, so the infinite
            // block is a ScoreBlockTotal too and would otherwise take the plain total branch.
            T Block<T>(string name) where T : ScoreBlockBase
            {
                var block = Make(name, holder, true).AddComponent<T>();
                var score = Text("Score", block.transform);
                var kills = Text("Kills", block.transform);
                // Every block gets its own transform, Score and Kills texts, the small points size
                // and the four open, close, increment and complete sounds.
                block.Set("trsf", block.transform).Set("scoreText", score).Set("killsText", kills).Set("ptsSize", StringUtilities.PtsSize.small)
                    .Set("openSound", Sound("block open")).Set("closeSound", Sound("block close")).Set("incrementScoreSound", Sound("increment")).Set("completeScoreSound", Sound("complete"));
                // Only the total blocks, infinite included, get the label, best and ranking texts
                // and the NewRecord object. EndScreen reads the "Best" and "Ranking" texts and the
                // "RankingGroup" object by these names.
                if (block is ScoreBlockTotal)
                    block.Set("scoreLabelText", Text("Label", block.transform)).Set("currentBestText", Text("Best", block.transform)).Set("rankingText", Text("Ranking", block.transform))
                        .Set("rankingCanvasGroup", Node<CanvasGroup>("RankingGroup", block.transform)).Set("newRecordFX", Make("NewRecord", block.transform, true));
                // The infinite total shows LevelReached where the story total shows Deaths (field
                // deathText), and EndScreen picks between the two the same way. A player block
                // instead gets deathsText, its ship image and the colored label and frame.
                if (block is ScoreBlockTotalInfinite)
                    block.Set("levelReachedText", Text("LevelReached", block.transform));
                else if (block is ScoreBlockTotal)
                    block.Set("deathText", Text("Deaths", block.transform));
                else
                    block.Set("deathsText", Text("Deaths", block.transform)).Set("playerShipImage", Image("Ship", block.transform))
                        .Set("coloredText", new Graphic[] { Text("PlayerLabel", block.transform) }).Set("coloredGraphics", new Graphic[] { Image("Frame", block.transform) }).Set("bestColor", Color.yellow);
                // Activation comes after every field is set, so anything the block does on
                // becoming active finds its references filled.
                block.gameObject.SetActive(true);
                return block;
            }
            // With next false, the Next slot is null and the Where filter drops it. For example,
            // next=false leaves [Restart, Leave], so buttons[0], the first selected, is Restart.
            // With next=true it is Next.
            MenuBase EndMenu(string name, string label, bool next)
            {
                var menu = Make(name, end.transform, true).AddComponent<MenuBase>();
                var buttons = new[]
                {
                    next ? Button("Next", menu.transform, () => InGameUIManager.instance.GoToNextLevel()) : null,
                    Button("Restart", menu.transform, () => InGameUIManager.instance.RestartLevel()),
                    Button("Leave", menu.transform, () => InGameUIManager.instance.LeaveLevelAtLevelEnd()),
                }.Where(b => b != null).ToArray();
                // The selectables keep the array order, Next, Restart, Leave, which is also the
                // order the menu is navigated in.
                menu.Set("selectables", buttons.Cast<Selectable>().ToArray()).Set("firstObjectSelected", buttons[0].gameObject);
                // IsOpen("EndMenu") and IsOpen("EndMenuNoContinue") in the script refer to the
                // object names given here, not to this label, which is only the watcher's readable
                // name.
                menu.gameObject.Add<MenuWatcher>().Init(this, label);
                return menu;
            }
            // Both end menus hang under the screen itself. The prefab fields receive the blocks
            // built under the holder above. The trailing strings are the texts the screen uses for
            // record and best lines, with the two slash marks as decoration around them.
            end.Set("canvasGroup", end.gameObject.Add<CanvasGroup>()).Set("endMenu", EndMenu("EndMenu", "end menu", true)).Set("endMenuNoContinue", EndMenu("EndMenuNoContinue", "end menu (no continue)", false))
                .Set("scoreBlocksRoot", Node("ScoreBlocks", end.transform, true).transform).Set("scoreBlockTotalRoot", Node("Total", end.transform, true).transform)
                .Set("playersScoreLayout", Node<HorizontalLayoutGroup>("Layout", end.transform)).Set("scoreBlockTotalPrefab", Block<ScoreBlockTotal>("ScoreBlockTotal"))
                .Set("scoreBlockTotalInfinitePrefab", Block<ScoreBlockTotalInfinite>("ScoreBlockTotalInfinite")).Set("scoreBlockPlayerPrefab", Block<ScoreBlockPlayer>("ScoreBlockPlayer"))
                .Set("pressAnyButton", Make("PressAnyButton", end.transform, true)).Set("pressAnyButtonSound", Sound("press any button"))
                .Set("recordString", "new record!").Set("teamRecordString", "new team record!").Set("currentBestString", "current best: ").Set("slashIN", "// ").Set("slashOUT", " //");
            // The caller stores this as InGameUIManager's endGameUI, which is where EndUI later
            // reads it from.
            return end;
        }

        // ---- the end cinematic (in each level) ----

        /// <summary>The level's EndLevelCinematicStandard, unless a boss's part set its own: the ships fly into formation,
        /// load their hyperdrive and leave one after the other, then the end screen opens.</summary>
        partial void AddLevelEnd(LevelBuild build)
        {
            // AddLevelEnd runs after every boss builder in MakeLevelScene, so a cinematic a boss
            // part already set is kept and this standard one is skipped.
            if (build.Level.endLevelCinematic != null) return;
            // The cinematic lives under the level's root, so it belongs to that scene alone.
            var cinematic = Node<EndLevelCinematicStandard>("EndLevelCinematic", build.Root);
            var fx = Make("HyperDriveFX", cinematic.transform);
            var particles = Node<ParticleSystem>("Particles", fx.transform);
            // The hyperdrive effect's single particle system is the only one
            // ParticlesMultiplayerColor tints.
            fx.Add<ParticlesMultiplayerColor>().Set("pSystems", new[] { particles });
            // The ships gather 1.5 units apart around (0, -2) over 1 s on a linear curve, wait 0.5
            // s, then leave over 1 s each, 0.2 s apart. The hyperdrive load sound has its own 1 s
            // length with linear pitch and volume curves.
            cinematic.Set("goToPositionCurve", Linear()).Set("goToPositionDuration", 1f).Set("shipsCenterPosition", new Vector2(0f, -2f)).Set("shipsDistances", 1.5f)
                .Set("waitAtPositionDuration", 0.5f).Set("goAwayCurve", Linear()).Set("goAwayDuration", 1f).Set("waitbetweenShipsGoAway", 0.2f).Set("hyperDriveFX", fx)
                .Set("hyperDriveLoadSound", Sound("hyperdrive load")).Set("hyperDriveLoadSoundPitchCurve", Linear()).Set("hyperDriveLoadSoundVolumeCurve", Linear())
                .Set("hyperDriveLoadSoundDuration", 1f);
            // Setting the field is what makes a later AddLevelEnd call on the same level return
            // early.
            build.Level.endLevelCinematic = cinematic;
        }

        // ---- the credits scene ----

        /// <summary>"Credits": the CreditsManager with its camera, localization, the scrolling credits blocks (jobs, special
        /// thanks), the cinematic (a boss the ships come out of, then leave), the fast-forward control and FinishedGameUI.</summary>
        partial void MakeCreditsScene()
        {
            // Everything in the scene is built under this root, which is activated last, after all
            // the wiring at the end of the method.
            GameObject root = Make("Credits");
            var manager = root.Add<CreditsManager>();

            // The camera rig mirrors a player's camera: two cameras, with the post-process stack
            // and border only on the first. The first camera also parents the replacement camera.
            var camera = Make<GameCamera>("CreditsCamera", root.transform);
            var first = Node<Camera>("FirstCamera", camera.transform);
            var second = Node<Camera>("SecondCamera", camera.transform);
            camera.postProcessStack = first.gameObject.Add<UnityStandardAssets.ImageEffects.PostProcessStack>().Set("postProcessCamera", first).Set("replacementCamera", Node<Camera>("ReplacementCamera", first.transform));
            camera.postProcessBorder = first.gameObject.Add<UnityStandardAssets.ImageEffects.PostProcessBorder>().Set("postProcessCamera", first);
            camera.firstCamera = first;
            camera.secondCamera = second;

            // Localization comes from one manager, while the scrolling blocks below belong to the
            // level manager.
            var localization = Node<CreditsLocalizationManager>("CreditsLocalizationManager", root.transform);
            var level = Make<CreditsLevelManager>("CreditsLevelManager", root.transform);
            Transform blocksParent = Node("Blocks", level.transform).transform;
            // Blocks come from Make, not Node, so this helper leaves them as Make returns them,
            // under the activated Blocks parent.
            Transform CreditsBlock(string name) => Make(name, blocksParent).transform;
            // The array's order is the scroll order handed to levelBlocks below. The loops that
            // follow index it: 0 is Title, 1 is Team, 2 is SpecialThanks.
            var blocks = new[] { CreditsBlock("Title"), CreditsBlock("Team"), CreditsBlock("SpecialThanks"), CreditsBlock("Stars0"), CreditsBlock("Stars1") };
            Text("GameTitle", blocks[0]).text = "a shoot-'em-up";
            // Six team entries, i = 1..6, each a text "Credits Person i" with a Job child text.
            // The handler receives the name copied from the text, plus the job text to fill.
            for (int i = 1; i <= 6; i++)
            {
                var person = Text("Person" + i, blocks[1]);
                person.text = "Credits Person " + i;
                var job = Text("Job", person.transform);
                person.gameObject.Add<CreditsLocalizedTextHandler>().Set("personName", person.text).Set("jobText", job);
            }
            // Four special-thanks entries, each filled through its handler's Name text and
            // activated once wired.
            for (int i = 0; i < 4; i++)
            {
                var thanks = Make("Thanks" + i, blocks[2], true);
                thanks.Add<CreditsSpecialThanksTextHandler>().Set("personNameText", Text("Name", thanks.transform));
                thanks.SetActive(true);
            }
            var background = Node<SpriteRenderer>("BackgroundOpaque", root.transform);
            // The cinematic starts at 104 units of scrolling, the same distance over which the
            // opaque background changes along its linear curve. The 0.5 multipliers and the 0.2
            // offset adjust the background and global colors.
            level.Set("levelParent", blocksParent).Set("levelBlocks", blocks).Set("startCinematicDistance", 104f).Set("backgroundEvolutionDistance", 104f)
                .Set("backgroundEvolutionCurve", Linear()).Set("backgroundOpaque", background).Set("bgOpaqueColorMultiplier", 0.5f).Set("bgOpaqueColorAdd", 0.2f).Set("globalColorMultiplier", 0.5f);

            // The boss sits at (0, 2) with a secondary transform below it carrying the sprite and
            // FX. It waits 1 s, then moves from (0, 12) over 3 s. The ships' part reuses the level
            // cinematic's spacing and timings, then waits 1 s before the final menu.
            var cinematic = Make<CreditsCinematic>("CreditsCinematic", root.transform);
            var boss = Node("Boss", cinematic.transform).transform;
            boss.localPosition = new Vector3(0f, 2f, 0f);
            var bossSecondary = Node("BossSecondary", boss).transform;
            var fx = Make("HyperDriveFX", cinematic.transform);
            fx.Add<ParticlesMultiplayerColor>().Set("pSystems", new[] { Node<ParticleSystem>("Particles", fx.transform) });
            cinematic.Set("bossTransform", boss).Set("bossSecondaryTransform", bossSecondary).Set("bossSpriteRenderer", Node<SpriteRenderer>("BossSprite", bossSecondary))
                .Set("hyperDriveFX", fx).Set("bossFX", Fx("BossFX", bossSecondary))
                .Set("bossWaitBeforeMove", 1f).Set("bossBeginPosition", new Vector3(0f, 12f, 0f)).Set("bossMovementDuration", 3f).Set("bossMovementCurve", Linear())
                .Set("bossRotationSpeedBase", 30f).Set("bossRandomPositionSpeedBase", 0.5f).Set("bossRandomPositionAmplitude", 0.5f).Set("bossStopMovementDuration", 1f).Set("bossBackToCenterDuration", 1f)
                .Set("respawnDuration", 1f).Set("playersRespawnAlphaCurve", Linear()).Set("bossDisappearAlphaCurve", Linear()).Set("waitBeforeMove", 1f).Set("positionDistance", 1.5f)
                .Set("goToPostionDuration", 1f).Set("goToPositionCurve", Linear()).Set("waitHyperDriveLoad", 1f).Set("goAwayDuration", 1f).Set("goAwayCurve", Linear())
                .Set("waitbetweenShipsGoAway", 0.2f).Set("hyperDriveLoadSound", Sound("hyperdrive load")).Set("hyperDriveLoadSoundPitchCurve", Linear())
                .Set("hyperDriveLoadSoundVolumeCurve", Linear()).Set("hyperDriveLoadSoundDuration", 1f).Set("waitbeforeFinalMenu", 1f);

            var glitch = Sound("glitch");
            // The glitch sound gets a pitch pair of 1 and 2 in place of the single value most
            // sounds here keep.
            glitch.pitch = new Vector2(1f, 2f);
            // Time scale rises by 2 and falls by 4, capped at 4. The music volume curve runs
            // linearly from 1 at x=1 to 0.2 at x=4, so x=2.5 gives 1 - 0.8 × 1.5/3 = 0.6. Its x
            // range ends at the same 4 as maxTimeScale.
            var timeScale = Make<CreditsTimeScaleController>("CreditsTimeScaleController", root.transform).Set("acceleration", 2f).Set("deceleration", 4f).Set("maxTimeScale", 4f)
                .Set("musicVolumeCurve", AnimationCurve.Linear(1f, 1f, 4f, 0.2f)).Set("glitchSound", glitch);

            // The final menu lives on its own canvas under the credits root.
            GameObject canvas = Node("Canvas", root.transform, true);
            canvas.Add<Canvas>();
            var finished = Make("FinishedGameUI", canvas.transform, true).AddComponent<FinishedGameUI>();
            Transform menu = Make("Menu", finished.transform, true).transform;
            // RunCredits reads "Menu/NewLoop/NewLoopText" from FinishedGameUI, so the names Menu,
            // NewLoop and NewLoopText here form that path. FinishRun's Choose("NewLoop") also goes
            // by this button.
            var newLoop = Button("NewLoop", menu, () => finished.NewLoop());
            var quit = Button("Quit", menu, () => finished.Quit());
            finished.Set("newLoopText", Text("NewLoopText", newLoop.transform)).Set("menuTransform", menu).Set("menuCanvasGroup", menu.gameObject.Add<CanvasGroup>())
                .Set("thankYouText", Text("ThankYou", finished.transform)).Set("selectables", new Selectable[] { newLoop, quit }).Set("firstObjectSelected", newLoop.gameObject);
            // IsOpen("FinishedGameUI") in RunCredits goes by this object's name.
            finished.gameObject.Add<MenuWatcher>().Init(this, "finished game menu");

            // These are plain public fields set directly, while the two music clips below go
            // through Set.
            manager.gameCamera = camera;
            manager.creditsLocalizationManager = localization;
            manager.levelManager = level;
            manager.creditsCinematic = cinematic;
            manager.creditsTimeScaleController = timeScale;
            manager.finalMenu = finished;
            manager.creditsMusicTiming = 30f;
            manager.Set("creditsMusic", Clip("credits music", 60f)).Set("endLoopMusic", Clip("end loop music", 30f));
            // The manager's five parts are activated together once every field on them is set. The
            // root follows last.
            Activate(camera, level, cinematic, timeScale, finished);
            root.SetActive(true);
        }

        // ---- the script ----

        public EndGameUI EndUI => (EndGameUI)InGameUIManager.instance.Get("endGameUI");
        /// <summary>
        /// The two names are the end menus MakeEndGameUI builds: with Next, and the infinite-mode
        /// one without.
        /// </summary>
        public bool EndMenuOpen => IsOpen("EndMenu") || IsOpen("EndMenuNoContinue");
        /// <summary>
        /// Compares the active scene's name, so it turns true only once the Credits scene is the
        /// active one, not while it is loading.
        /// </summary>
        public bool InCredits => SceneManager.GetActiveScene().name == "Credits";

        /// <summary>For a level without a boss: what a boss does once destroyed (BossBase.DestroyBossCoroutine, then EndBoss):
        /// the level ends, then its end cinematic plays.</summary>
        public void EndLevelAsTheBossDoes()
        {
            // Shields come first and mobs and projectiles are cleared before the flags are raised
            // and EndLevel starts, so the end sequence begins on an emptied screen with spawning
            // already stopped.
            GameManager game = Game;
            game.playersManager.EnableEndGameShields();
            game.DestroyAllMobs();
            game.DestroyAllProjectiles();
            game.stopMobSpawners = true;
            game.levelEnded = true;
            game.EndLevel(false);
        }

        /// <summary>From play, ends the level through its boss (the example's fight, FightBoss; `--boss tester`: the test
        /// boss) or, without one, as a boss would, and waits for what follows: the end screen's menu (story mode), the next level
        /// or the credits (infinite mode). Prints the score, unlocks and what the end screen shows.</summary>
        public bool FinishLevel(float maxSeconds = 120f)
        {
            // (The play watcher comes from the flight or the boss fight, FlyLevel or FightBoss.)
            if (!RunUntil(() => InPlay, 60f)) return false;
            // Everything FinishLevel compares or prints is captured before the level ends. ToArray
            // copies the progression lists, so the later loops compare old values against new.
            int level = MainManager.GetCurrentLevelIndex();
            Difficulty difficulty = MainManager.instance.difficulty;
            bool infinite = MainManager.instance.infiniteModeEnabled;
            int[] unlocked = SaveManager.instance.progression.levels.ToArray();
            bool[] ships = SaveManager.instance.progression.ships.ToArray();
            bool infiniteUnlocked = SaveManager.instance.progression.infiniteModeUnlocked;
            // With no BossManager, the level is ended directly. A failed or timed-out boss fight
            // ends FinishLevel with false.
            if (BossManager == null) EndLevelAsTheBossDoes();
            else if (!FightBoss(maxSeconds)) return false;
            // The team score is the sum of all players' scores. In infinite mode the line also
            // carries the loop count.
            Print($"level {level} ended ({difficulty}{(infinite ? ", infinite loop " + MainManager.instance.infiniteLoopCount : "")}): team score {Game.scoreManager.scores.Sum()}");
            // Infinite mode never stops on a menu, so the method waits for the game to move on
            // instead. The scene name is recorded first, so the wait can tell when MainManager
            // names a different scene that has also become the active one.
            if (infinite)
            {
                string scene = SceneManager.GetActiveScene().name;
                if (!RunUntil(() => MainManager.GetCurrentSceneName() != scene && SceneManager.GetActiveScene().name == MainManager.GetCurrentSceneName(), maxSeconds)) return false;
                // Reaching the Credits counts as done at once. Any other next scene must also
                // reach play within 60 s.
                return InCredits || RunUntil(() => InPlay, 60f);
            }
            // The prompt is found by the name MakeEndGameUI gave it.
            GameObject pressAnyButton = EndUI.transform.Find("PressAnyButton").gameObject;
            // Either a menu opens directly or the press-any-button prompt shows first. Both are
            // waited for together so neither order stalls.
            if (!RunUntil(() => EndMenuOpen || pressAnyButton.activeSelf, maxSeconds)) return false;
            if (pressAnyButton.activeSelf)
            {
                // Prints each player block's "Score" text, in child order, before the prompt is
                // dismissed.
                Print("end screen: the players' blocks, " + string.Join("; ", EndUI.GetComponentsInChildren<ScoreBlockPlayer>().Select(b => b.transform.Find("Score").GetComponent<TextMeshProUGUI>().text)));
                // Return dismisses the prompt, after which the end menu is expected.
                Press("Return");
                if (!RunUntil(() => EndMenuOpen, maxSeconds)) return false;
            }
            // Only indices the snapshot had are compared. For example, a level whose stored value
            // went from 1 to 2 prints it with the value 2 cast to Difficulty.
            for (int i = 0; i < unlocked.Length; i++)
                if (SaveManager.instance.progression.levels[i] > unlocked[i]) Print($"unlocked: level {i} at {(Difficulty)SaveManager.instance.progression.levels[i]}");
            // A ship is reported only when it went from locked to unlocked since the snapshot.
            for (int i = 0; i < ships.Length; i++)
                if (SaveManager.instance.progression.ships[i] && !ships[i]) Print($"unlocked: ship {i}");
            if (SaveManager.instance.progression.infiniteModeUnlocked && !infiniteUnlocked) Print("unlocked: infinite mode");
            Print("end screen: " + EndScreen());
            return true;
        }

        /// <summary>The end screen's texts: the total score block's score, kills, deaths or level reached, record and rank.</summary>
        public string EndScreen()
        {
            // Takes the first ScoreBlockTotal under the end screen. With none, it returns "(no
            // total)".
            var total = EndUI.GetComponentsInChildren<ScoreBlockTotal>().FirstOrDefault();
            if (total == null) return "(no total)";
            // Find is null-checked, so a missing child text comes out as null and prints as an
            // empty value.
            string T(string name) => total.transform.Find(name)?.GetComponent<TextMeshProUGUI>().text;
            // An infinite block shows its level reached in place of deaths. The rank is "-"
            // whenever RankingGroup is inactive.
            return $"score {T("Score")}, kills {T("Kills")}, " + (total is ScoreBlockTotalInfinite ? $"level reached {T("LevelReached")}" : $"deaths {T("Deaths")}") +
                $", \"{T("Best")}\", rank {(total.transform.Find("RankingGroup").gameObject.activeSelf ? T("Ranking") : "-")}";
        }

        /// <summary>Waits for the level the game goes to (MainManager's current scene) to be active and in play.</summary>
        public bool WaitForNextLevel(float maxSeconds = 60f) => RunUntil(() => SceneManager.GetActiveScene().name == MainManager.GetCurrentSceneName(), maxSeconds) && RunUntil(() => InPlay, 60f);

        /// <summary>The credits to their final menu, holding a key to fast-forward once it may.</summary>
        public bool RunCredits(float maxSeconds = 120f)
        {
            // The Credits scene must become active within 30 s.
            if (!RunUntil(() => InCredits, 30f)) return false;
            var control = UnityEngine.Object.FindObjectOfType<CreditsTimeScaleController>();
            // Holds W only once the controller is enabled, within maxSeconds. If it never is, the
            // fast-forward is skipped but the wait for the menu still runs.
            if (RunUntil(() => control.enabled, maxSeconds))
            {
                // Sets Rewired's keyboard element W to 1 for 3 s of run time, prints the time
                // scale reached, then releases it with 0.
                ReInput.SetElementValue(ControllerType.Keyboard, 0, "W", 1f);
                RunSeconds(3f);
                Print($"credits fast-forward: time scale {Time.timeScale:F1}");
                ReInput.SetElementValue(ControllerType.Keyboard, 0, "W", 0f);
            }
            // This wait gets its own maxSeconds, separate from the one spent waiting for the
            // controller.
            bool open = RunUntil(() => IsOpen("FinishedGameUI"), maxSeconds);
            if (open) Print("finished game menu: \"" + UnityEngine.Object.FindObjectOfType<FinishedGameUI>().transform.Find("Menu/NewLoop/NewLoopText").GetComponent<TextMeshProUGUI>().text + "\"");
            return open;
        }

        /// <summary>`--finish`: from the run's level (started at its last checkpoint), finishes each level and goes Next, through
        /// the credits after the last one, then starts the new loop at the next difficulty; true once its first level plays.
        /// Each level's boss fight may take up to 300 s of game time (Boss05's is the longest), or `--fight S`.</summary>
        public bool FinishRun()
        {
            while (true)
            {
                // The boss fight gets `--fight` seconds when that option is positive, otherwise
                // 300.
                if (!FinishLevel(options.Fight > 0f ? options.Fight : 300f)) { Print("the level did not end"); return false; }
                // In infinite mode, FinishLevel already waited for the next level to play, so the
                // loop goes straight on unless that level was the Credits.
                if (MainManager.instance.infiniteModeEnabled && !InCredits) { Print($"next level: {MainManager.GetCurrentSceneName()}"); continue; }
                if (!InCredits)
                {
                    // Story mode: Next leads to either the next level or, after the last one, the
                    // Credits. The wait accepts whichever comes first.
                    Choose("Next");
                    if (!RunUntil(() => InCredits || SceneManager.GetActiveScene().name == MainManager.GetCurrentSceneName(), 60f)) return false;
                    if (!InCredits) { Print($"next level: {MainManager.GetCurrentSceneName()} at {MainManager.instance.difficulty}"); continue; }
                }
                // Infinite mode plays the credits on its own. The run waits up to 120 s for
                // MainManager to name a scene other than Credits, then for that level to play.
                if (MainManager.instance.infiniteModeEnabled)
                {
                    Print("credits (infinite loop)");
                    if (!RunUntil(() => MainManager.GetCurrentSceneName() != "Credits", 120f) || !WaitForNextLevel()) return false;
                    Print($"new loop: {MainManager.GetCurrentSceneName()} at {MainManager.instance.difficulty}, loop {MainManager.instance.infiniteLoopCount}");
                    return true;
                }
                // Story mode: the credits are fast-forwarded to their final menu, NewLoop is
                // chosen, and the run ends true once the new loop's first level plays.
                if (!RunCredits()) return false;
                Choose("NewLoop");
                if (!WaitForNextLevel()) return false;
                Print($"new loop: {MainManager.GetCurrentSceneName()} at {MainManager.instance.difficulty}{(MainManager.instance.infiniteModeEnabled ? ", infinite" : "")}");
                return true;
            }
        }
    }
}
