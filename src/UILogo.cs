/*
 * Runs the startup logo scene. It fades in from black, then starts loading the MainMenu scene
 * additively with activation held back. It plays two logo images and the game logo animation, each
 * skippable by a button press. Next it opens a connection-failure menu if SteamManager is not
 * initialized, exits straight to the loaded scene on a later launch, or opens the intro menu on
 * the first launch. ExitLogoMenu lets the scene activate, fades through black while hiding this
 * scene's root, then unloads the Logo scene.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using TMPro;
using Rewired;

public class UILogo : MonoBehaviour
{
    [SerializeField]
    private IntroMenu introMenu = null;
    [SerializeField]
    private MenuBase connectionFailMenu = null;
    [SerializeField]
    private TextMeshProUGUI connectionFailText = null;

    [SerializeField]
    private CanvasGroup bgFrontCanvasGroup = null;
    [SerializeField]
    private GameObject bgBack = null;

    [SerializeField]
    private Image dark = null;
    [SerializeField]
    private float darkFade;
    /// <summary>
    /// Shared color written into the dark overlay; alpha 1 is fully black, and every fade edits
    /// only its alpha.
    /// </summary>
    private Color darkColor = new Color(0,0,0,1);

    [SerializeField]
    private LogoAnimationParams ankamaLogoAnimationParams;
    [SerializeField]
    private LogoAnimationParams inchLogoAnimationParams;
    /// <summary>
    /// Per-logo timing: fade in along fadeInGradient over fadeInTime, hold up to skippableTime
    /// unless a button is pressed, then fade out along fadeOutGradient over fadeOutTime; the sound
    /// is optional.
    /// </summary>
    [System.Serializable]
    private struct LogoAnimationParams
    {
        public Image image;

        public float fadeInTime;
        public Gradient fadeInGradient;
        public float skippableTime;
        public float fadeOutTime;
        public Gradient fadeOutGradient;

        public SoundData sound;
    }

    [SerializeField]
    private GameLogo gameLogo = null;
    [SerializeField]
    private float gameLogoAnimationDuration;
    [SerializeField]
    private float gameLogoTime;
    [SerializeField]
    private float gameLogoFadeTime;

    [SerializeField]
    private GameObject root;

    [SerializeField]
    private float finalFade1;
    [SerializeField]
    private float finalFade2;

    [SerializeField]
    private SoundData logoBGSound = default;

    /// <summary>
    /// Set when loading starts in DisplayLogosCoroutine; ExitLogoMenu dereferences it, so it must
    /// not run before that point.
    /// </summary>
    private AsyncOperation asyncOperation;

    private void Awake()
    {
        // Root and back background are shown, both logos hidden and the overlay made opaque before
        // the first frame renders.
        root.SetActive(true);

        ankamaLogoAnimationParams.image.gameObject.SetActive(false);
        inchLogoAnimationParams.image.gameObject.SetActive(false);

        bgBack.SetActive(true);
        bgFrontCanvasGroup.gameObject.SetActive(false);

        dark.color = darkColor;

        gameLogo.Initialize();
        introMenu.Initialize();

        StartCoroutine(DisplayLogosCoroutine());
    }

    public void Quit()
    {
        Application.Quit();
    }

    private IEnumerator DisplayLogosCoroutine()
    {
        float value = 0f;
        while (value < 1f)
        {
            // All timing here uses unscaledDeltaTime, so Time.timeScale has no effect; value
            // advances after the yield, so the first frame stays fully black.
            darkColor.a = 1f - value;
            dark.color = darkColor;
            yield return null;
            value += Time.unscaledDeltaTime / darkFade;
        }
        darkColor.a = 0f;
        dark.color = darkColor;

        asyncOperation = SceneManager.LoadSceneAsync("MainMenu", LoadSceneMode.Additive);
        // With allowSceneActivation false, Unity holds the load at progress 0.9 until activation
        // is allowed, so this wait ends once loading is done but the scene is not yet active.
        asyncOperation.allowSceneActivation = false;

        while (asyncOperation.progress < 0.9f)
        {
            yield return null;
        }

        yield return StartCoroutine(DisplayLogoCoroutine(ankamaLogoAnimationParams));

        // The background sound starts only after the first logo has fully faded out.
        SoundPlayer.instance.PlaySound(logoBGSound);
        yield return StartCoroutine(DisplayLogoCoroutine(inchLogoAnimationParams));

        gameLogo.StartAnimation();
        // The realtime wait covers the game logo animation, after which the logo stays until any
        // button press or gameLogoTime seconds.
        yield return new WaitForSecondsRealtime(gameLogoAnimationDuration);

        yield return StartCoroutine(WaitForAnyButton.WaitForAnyButtonCoroutine(gameLogoTime));

        // The SteamManager check comes before the first-launch check; the failure text is
        // localized, logged, and shown in its own menu.
        if(!SteamManager.Initialized)
        {
            connectionFailText.text = LocalizationManager.instance.GetLocalizedText("failed to connect to steam", LocalizedTextType.UI);
            Debug.Log(connectionFailText.text);
            StartCoroutine(OpenMenu(connectionFailMenu));
            yield break;
        }
        else if (!SaveManager.instance.preferences.firstGameLaunch)
        {
            // Later launches skip the intro menu and go straight to the preloaded scene.
            ExitLogoMenu();
            yield break;
        }

        StartCoroutine(OpenMenu(introMenu));
    }

    private IEnumerator DisplayLogoCoroutine(LogoAnimationParams logoAnimationParams)
    {
        // A null sound is skipped and the logo still animates.
        if (logoAnimationParams.sound != null)
        {
            SoundPlayer.instance.PlaySound(logoAnimationParams.sound);
        }

        logoAnimationParams.image.gameObject.SetActive(true);

        float value = 0f;
        while (value < 1f)
        {
            logoAnimationParams.image.color = logoAnimationParams.fadeInGradient.Evaluate(value);
            yield return null;
            value += Time.unscaledDeltaTime / logoAnimationParams.fadeInTime;
        }
        // Each fade ends by applying the gradient at exactly 1, because value can overshoot it.
        logoAnimationParams.image.color = logoAnimationParams.fadeInGradient.Evaluate(1f);

        yield return StartCoroutine(WaitForAnyButton.WaitForAnyButtonCoroutine(logoAnimationParams.skippableTime));

        value = 0f;
        while (value < 1f)
        {
            logoAnimationParams.image.color = logoAnimationParams.fadeOutGradient.Evaluate(value);
            yield return null;
            value += Time.unscaledDeltaTime / logoAnimationParams.fadeOutTime;
        }
        logoAnimationParams.image.color = logoAnimationParams.fadeOutGradient.Evaluate(1f);

        logoAnimationParams.image.gameObject.SetActive(false);
    }

    private IEnumerator OpenMenu(MenuBase menuToOpen)
    {
        gameLogo.MoveUpAnimation();
        // The front background only fades in, over gameLogoFadeTime, after the logo's move-up
        // animation reports it has finished.
        while(!gameLogo.isAnimationFinished())
        {
            yield return null;
        }

        bgFrontCanvasGroup.gameObject.SetActive(true);

        float value = 0f;
        while (value < 1f)
        {
            bgFrontCanvasGroup.alpha = value;
            yield return null;
            value += Time.unscaledDeltaTime / gameLogoFadeTime;
        }
        // The back background hides only once the front one is fully opaque, so no gap shows.
        bgBack.SetActive(false);
        bgFrontCanvasGroup.alpha = 1f;

        MainManager.instance.EnterMenu(enter: true);
        menuToOpen.Open(true);
    }

    public void ExitLogoMenu()
    {
        StartCoroutine(ExitLogoMenuCoroutine());
    }

    private IEnumerator ExitLogoMenuCoroutine()
    {
        // Activation is allowed first, so the main menu scene can finish activating while the
        // screen fades to black over finalFade1.
        asyncOperation.allowSceneActivation = true;

        float value = 0;
        while(value < 1f)
        {
            darkColor.a = value;
            dark.color = darkColor;
            yield return null;
            value += Time.unscaledDeltaTime / finalFade1;
        }
        darkColor.a = 1f;
        dark.color = darkColor;

        root.SetActive(false);
        // The root is hidden and the loading-finished notice is sent while the screen is fully
        // black; the fade back over finalFade2 then reveals the new scene before this one unloads.
        LoadFinishedEventHandler.InvokeOnLoadingFinished();

        value = 0f;
        while (value < 1f)
        {
            darkColor.a = 1f - value;
            dark.color = darkColor;
            yield return null;
            value += Time.unscaledDeltaTime / finalFade2;
        }
        darkColor.a = 0f;
        dark.color = darkColor;

        SceneManager.UnloadSceneAsync("Logo");
    }
}
