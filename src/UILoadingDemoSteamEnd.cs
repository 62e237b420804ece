/*
 * Loading screen that holds the loaded scene back while the game logo plays. It waits for the logo
 * to report its animation finished, hides the bar, enters the menu, opens a menu, and then waits
 * until Quit is called. After Quit, it fades the logo out over a quarter second and runs the base
 * activation with no extra wait. Nothing in this class sets quit except Quit, so activation
 * depends on that call.
 */
using System.Collections;
using UnityEngine;

public class UILoadingDemoSteamEnd : UILoadingBase
{
    [SerializeField] private MenuBase menu;
    [SerializeField] private GameLogo gameLogo;
    [SerializeField] private float gameLogoAnimationDuration;
    [SerializeField] private CanvasGroup gameLogoCanvasGroup;
    private bool quit;

    protected override void Awake()
    {
        base.Awake();
        quit = false;
        gameLogo.Initialize();
    }

    protected override IEnumerator ActivateSceneCoroutine(AsyncOperation asyncOperation, float waitDuration)
    {
        if (waitDuration > 0f)
            yield return new WaitForSecondsRealtime(waitDuration);

        gameLogo.StartAnimation();
        // The logo plays for gameLogoAnimationDuration real seconds before it is told to move up.
        yield return new WaitForSecondsRealtime(gameLogoAnimationDuration);

        gameLogo.MoveUpAnimation();

        while (!gameLogo.isAnimationFinished())
        {
            yield return null;
        }

        loadingBar.gameObject.SetActive(false);

        MainManager.instance.EnterMenu(true);
        menu.Open(true);

        while (!quit)
        {
            yield return null;
        }

        for (float t = 1f; t > 0; t -= Time.unscaledDeltaTime / 0.25f)
        {
            gameLogoCanvasGroup.alpha = t;
            yield return null;
        }

        gameLogoCanvasGroup.alpha = 0;

        yield return StartCoroutine(base.ActivateSceneCoroutine(asyncOperation, 0f));
    }

    public void Quit()
    {
        quit = true;
    }
}
