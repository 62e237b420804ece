using System.Linq;
using UnityEngine;
using static Example.Wiring;

namespace Example
{
    public partial class GameHost
    {
        /// <summary>"LoadingBase" (to the main menu or the credits) and "LoadingLevel" (to a level, with its title): a
        /// screen that fades in, unloads the other scenes, loads the next one, then fades out and unloads itself.</summary>
        partial void MakeLoadingScene(string scene)
        {
            GameObject root = Make(scene);
            GameObject canvas = Make("Canvas", root.transform, true);
            canvas.Add<Canvas>();
            var main = canvas.Add<CanvasGroup>();
            var elements = Make<CanvasGroup>("Elements", canvas.transform);
            var bar = Image("LoadingBar", elements.transform);
            UILoadingBase loading;
            if (scene == "LoadingLevel")
            {
                loading = root.Add<UILoadingLevel>()
                    .Set("levelTitleSprites", LevelScenes.Select(s => Blank(s + " title")).ToArray())
                    .Set("levelTitleSounds", LevelScenes.Select(s => Sound(s + " title")).ToArray())
                    .Set("levelTitle", Image("LevelTitle", elements.transform)).Set("levelTitleInfos", Text("LevelTitleInfos", elements.transform));
            }
            else
            {
                loading = root.Add<UILoadingBase>();
            }
            loading.Set("loadingSceneName", scene).Set("loadingMusic", Clip("loading music", 30f)).Set("loadingBar", bar)
                .Set("mainCanvasGroup", main).Set("elementsCanvasGroup", elements).Set("displayElementsDuration", 0.3f).Set("hideElementsDuration", 0.3f);
            Activate(elements);
            Activate(canvas);
            root.SetActive(true);
        }
    }
}
