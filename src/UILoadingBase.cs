/*
 * Drives a loading screen that lives in its own scene. It fades in, stops sounds, unloads every
 * other scene and shows the loading elements. It then loads the current scene additively while
 * tinting the bar by progress, activates the scene, hides the elements, fades out and unloads the
 * loading scene itself. The steps run as coroutines on MainManager, not on this object, whose
 * loading scene is unloaded near the end. Subclasses override Awake, DisplayElementsCoroutine,
 * HideElementsCoroutine or ActivateSceneCoroutine to change what happens between loading and
 * activation. The three static durations are shared by every loading screen.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UILoadingBase : MonoBehaviour
{
    [SerializeField] protected string loadingSceneName;
    [SerializeField] protected AudioClip loadingMusic;
    [SerializeField] protected Image loadingBar;
    [SerializeField] protected CanvasGroup mainCanvasGroup;
    [SerializeField] protected CanvasGroup elementsCanvasGroup;
    [SerializeField] protected float displayElementsDuration;
    [SerializeField] protected float hideElementsDuration;
    public static float fadeInDuration;
    public static float waitBeforeFadeOut;
    public static float fadeOutDuration;

    protected virtual void Awake()
    {
        elementsCanvasGroup.alpha = 0;
        // The bar starts cyan (red 0); loading progress raises red to 1, turning it white.
        loadingBar.color = new Color(0, 1, 1, 1);
    }

    protected void Start()
    {
        MainManager.instance.StartCoroutine(LoadSceneCoroutine());
    }

    protected IEnumerator LoadSceneCoroutine()
    {
        yield return MainManager.instance.StartCoroutine(FadeInCoroutine());

        SoundPlayer.instance.StopAllSounds();

        yield return MainManager.instance.StartCoroutine(UnloadCurrentScenesCoroutine());
        yield return MainManager.instance.StartCoroutine(DisplayElementsCoroutine());

        AsyncOperation asyncOperation = SceneManager.LoadSceneAsync(MainManager.GetCurrentSceneName(), LoadSceneMode.Additive);
        // With activation held back, Unity stops reporting progress at 0.9, which is why the loop
        // below waits for 0.9 rather than 1.
        asyncOperation.allowSceneActivation = false;

        loadingBar.color = new Color(0, 1, 1, 1);
        while (asyncOperation.progress < 0.9f)
        {
            // Rescales 0–0.9 to 0–1, e.g. progress 0.45 gives red 0.5.
            float t = Mathf.Clamp01(asyncOperation.progress / 0.9f);
            loadingBar.color = new Color(t, 1, 1, 1);
            yield return null;
        }

        loadingBar.color = new Color(1, 1, 1, 1);

        yield return MainManager.instance.StartCoroutine(ActivateSceneCoroutine(asyncOperation, 1f));

        yield return MainManager.instance.StartCoroutine(UnloadLoadingCoroutine());

        // GameManager may not exist in the loaded scene, hence the null check.
        if (GameManager.instance != null)
        {
            GameManager.instance.loadingSceneUnloaded = true;
        }

        Resources.UnloadUnusedAssets();
    }

    protected IEnumerator UnloadCurrentScenesCoroutine()
    {
        // The loading scene is made active first, so an active scene remains while all the others
        // unload.
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(loadingSceneName));

        int sceneCount = SceneManager.sceneCount;
        // The scene list is copied before unloading, because sceneCount and the GetSceneAt indices
        // change as scenes go.
        Scene[] scenes = new Scene[sceneCount];
        for (int sceneIndex = 0; sceneIndex < sceneCount; ++sceneIndex)
        {
            scenes[sceneIndex] = SceneManager.GetSceneAt(sceneIndex);
        }

        for (int i = 0; i < sceneCount; ++i)
        {
            Scene currentScene = scenes[i];

            if (currentScene.name != loadingSceneName)
            {
                // Scenes unload one at a time, each awaited before the next.
                AsyncOperation asyncOperation = SceneManager.UnloadSceneAsync(currentScene);
                while (!asyncOperation.isDone)
                {
                    yield return null;
                }
            }
        }
    }

    protected IEnumerator UnloadLoadingCoroutine()
    {
        AsyncOperation asyncOperation = SceneManager.UnloadSceneAsync(loadingSceneName);
        // Null when a newer loading screen has already unloaded this one.
        while (asyncOperation != null && !asyncOperation.isDone)
        {
            yield return null;
        }
    }

    protected virtual IEnumerator ActivateSceneCoroutine(AsyncOperation asyncOperation, float waitDuration)
    {
        // Activation is released at once; the optional wait then gives the new scene time before
        // the elements hide.
        asyncOperation.allowSceneActivation = true;

        if (waitDuration > 0f)
            yield return new WaitForSecondsRealtime(waitDuration);

        yield return MainManager.instance.StartCoroutine(HideElementsCoroutine());

        // Raised after the elements are hidden but before the screen fades out.
        LoadFinishedEventHandler.InvokeOnLoadingFinished();

        if (waitBeforeFadeOut > 0)
            yield return new WaitForSecondsRealtime(waitBeforeFadeOut);

        yield return MainManager.instance.StartCoroutine(FadeOutCoroutine());

        // Runs after the fade-out; it activates the scene whose name MainManager gave for the
        // load.
        SceneManager.SetActiveScene(SceneManager.GetSceneByName(MainManager.GetCurrentSceneName()));
    }

    protected IEnumerator FadeInCoroutine()
    {
        if (loadingMusic != null)
        {
            MainManager.instance.soundManager.ChangeMusic(loadingMusic, null, 0.5f, 0.25f);
        }

        // t advances by unscaled frame time over the duration, so a zero timeScale cannot stall
        // the fade; the final assignment pins alpha to exactly 1.
        for (float t = 0; t < 1; t += Time.unscaledDeltaTime / fadeInDuration)
        {
            mainCanvasGroup.alpha = t;
            yield return null;
        }

        mainCanvasGroup.alpha = 1;
    }

    protected IEnumerator FadeOutCoroutine()
    {
        for (float t = 1; t > 0; t -= Time.unscaledDeltaTime / fadeOutDuration)
        {
            mainCanvasGroup.alpha = t;
            yield return null;
        }

        mainCanvasGroup.alpha = 0;
    }

    protected virtual IEnumerator DisplayElementsCoroutine()
    {
        for (float t = 0f; t <= 1f; t += Time.unscaledDeltaTime / displayElementsDuration)
        {
            elementsCanvasGroup.alpha = t;
            yield return null;
        }

        elementsCanvasGroup.alpha = 1;
    }

    protected virtual IEnumerator HideElementsCoroutine()
    {
        for (float t = 1f; t >= 0; t -= Time.unscaledDeltaTime / hideElementsDuration)
        {
            elementsCanvasGroup.alpha = t;
            yield return null;
        }

        elementsCanvasGroup.alpha = 0;
    }
}
