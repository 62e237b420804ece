using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using static Example.Wiring;

namespace Example
{
    public partial class GameHost
    {
        public static readonly string[] LevelScenes = { "Level0", "Level1", "Level2", "Level3", "Level4", "Level5", "Level6" };

        /// <summary>The data assets that the editor's MainManager holds.</summary>
        void MakeGameData(MainManager main)
        {
            main.levelsData = Asset<LevelsData>("LevelsData");
            main.levelsData.levelsNames = LevelScenes.Select((s, i) => "Level " + i).ToArray();
            main.levelsData.scenesNames = LevelScenes.ToArray();
        }

        /// <summary>"MainMenu": the main menu manager with its first menu (play, leaderboard, options, quit).</summary>
        void MakeMainMenuScene()
        {
            GameObject root = Make("MainMenu");
            GameObject canvas = Make("Canvas", root.transform, true);
            canvas.Add<Canvas>();
            var manager = Make<MainMenuManager>("MainMenuManager", canvas.transform);
            manager.gameObject.Add<MenuWatcher>().Init(this, "main menu manager");

            var home = Make<MenuBase>("HomeMenu", manager.transform);
            var play = Button("Play", home.transform, manager.Play);
            var leaderboard = Button("Leaderboard", home.transform, manager.OpenLeaderboard);
            var quit = Button("Quit", home.transform, manager.Quit);
            home.Set("selectables", new Selectable[] { play, leaderboard, quit }).Set("firstObjectSelected", play.gameObject);
            home.gameObject.Add<MenuWatcher>().Init(this, "main menu");

            var title = Image("Title", canvas.transform);
            var camera = Make<Camera>("MainMenuCamera", root.transform);
            var border = camera.gameObject.Add<UnityStandardAssets.ImageEffects.PostProcessBorder>();
            var menuCamera = camera.gameObject.Add<MainMenuCamera>().Set("cam", camera).Set("postProcessBorder", border);
            manager.Set("menus", new MenuBase[] { home }).Set("mainMenuPostProcessBorderCamera", menuCamera)
                .Set("titleRectTransform", title.rectTransform).Set("titleAnimationDuration", 0.3f).Set("titleAnimationCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f))
                .Set("titleOpenSound", Sound("title open")).Set("titleCloseSound", Sound("title close")).Set("backgroundImage", Image("Background", canvas.transform))
                .Set("darkenBackgroundAmout", 0.5f).Set("darkenBackgroundDuration", 0.3f).Set("front", Make("Front", canvas.transform, true)).Set("background", Make("BackgroundRoot", canvas.transform, true))
                .Set("menuMusic", Clip("menu music", 60f)).Set("levelSelectionMusic", Clip("level selection music", 60f)).Set("cheeseMusic", Clip("cheese music", 30f));
            Activate(home, manager);
            Activate(camera);
            Activate(canvas);
            root.SetActive(true);
        }
    }
}
