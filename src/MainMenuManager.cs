/*
 * Drives the main menu screen: it moves between submenus, slides the title in and out, tints the
 * background image darker or back to white, and switches the background music. When the static
 * loading-finished event fires it opens menu 0, starts the menu music and notifies MainManager.
 * Title and background fades each run in a coroutine tracked by a busy flag and a state flag, so a
 * request only starts from the opposite state and the title coroutines wait for a running one. The
 * cheese track is timed by a stored coroutine that every music switch cancels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuManager : MenuControllerBase
{
    [SerializeField] private MainMenuCamera mainMenuPostProcessBorderCamera;

    [SerializeField] private RectTransform titleRectTransform;
    [SerializeField] private Vector2 titleStartPosition;
    [SerializeField] private Vector2 titleEndPosition;
    [SerializeField] private float titleAnimationDuration;
    [SerializeField] private AnimationCurve titleAnimationCurve;

    [SerializeField] private SoundData titleOpenSound;
    [SerializeField] private SoundData titleCloseSound;

    [SerializeField] private Image backgroundImage;
    [SerializeField] private float darkenBackgroundAmout;
    [SerializeField] private float darkenBackgroundDuration;

    [SerializeField] private GameObject front;
    [SerializeField] private GameObject background;

    [SerializeField] int difficultySelectionMenuIndex;
    [SerializeField] int playersCountSelectionMenuIndex;
    [SerializeField] int playersCountLeaderboardMenuIndex;
    [SerializeField] int leaderboardMenuIndex;

    [SerializeField] AudioClip menuMusic;
    [SerializeField] AudioClip levelSelectionMusic;
    [SerializeField] AudioClip cheeseMusic;

    /// <summary>
    /// Busy flags are public so other code can wait for an animation; the private flags below
    /// record the resting state.
    /// </summary>
    [HideInInspector] public bool titleAnimation;
    [HideInInspector] public bool darkenAnimation;
    bool titleIsOpened;
    bool isDark;

    Coroutine playCheeseMusicCoroutine;

    /// <summary>
    /// The handler is registered on a static event, so OnDestroy removes it to keep a destroyed
    /// menu from being called later.
    /// </summary>
    private void Awake()
    {
        LoadFinishedEventHandler.OnLoadingFinished += OnLoadingFinished;
    }

    private void OnDestroy()
    {
        LoadFinishedEventHandler.OnLoadingFinished -= OnLoadingFinished;
    }

    void OnLoadingFinished()
    {
        GoToMenu(0, true);

        PlayMenuMusic();

        MainManager.instance.EnterMenu(true);
    }

    void Start()
    {
        Initialize();

        // Global shader value, seen by every material that reads _Silhouette.
        Shader.SetGlobalFloat("_Silhouette", 1);

        titleAnimation = false;
        darkenAnimation = false;
        titleIsOpened = false;
        isDark = false;

        // The title starts at its start position; OpenTitle activates it and slides it in.
        titleRectTransform.anchoredPosition = titleStartPosition;
    }

    public void Play()
    {
        GoToMenuWithAnimation(playersCountSelectionMenuIndex);
    }

    public void OpenLeaderboard()
    {
        GoToMenuWithAnimation(playersCountLeaderboardMenuIndex);
    }

    public void Quit()
    {
        SaveManager.instance.Save();
        Application.Quit();
    }

    public void OpenTitle()
    {
        if (!titleIsOpened)
        {
            StartCoroutine(OpenTitleCoroutine());
        }
    }

    public void CloseTitle()
    {
        if (titleIsOpened)
        {
            StartCoroutine(CloseTitleCoroutine());
        }
    }

    public void DarkenBackGround()
    {
        if (!isDark)
        {
            StartCoroutine(DarkenBackGroundCoroutine());
        }
    }

    public void BrightenBackGround()
    {
        if (isDark)
        {
            StartCoroutine(BrightenBackGroundCoroutine());
        }
    }    

    public void EnableFrontElements(bool enable)
    {
        front.SetActive(enable);
        background.SetActive(enable);
    }

    public void PlayMenuMusic()
    {
        // Cancels a pending return from the cheese track so its timer cannot switch the music back
        // later.
        if(playCheeseMusicCoroutine != null)
        {
            StopCoroutine(playCheeseMusicCoroutine);
        }

        MainManager.instance.soundManager.ChangeMusic(menuMusic, null, 2f, 2f);
    }

    public void PlayLevelSelectionMusic()
    {
        if(playCheeseMusicCoroutine != null)
        {
            StopCoroutine(playCheeseMusicCoroutine);
        }

        MainManager.instance.soundManager.ChangeMusic(levelSelectionMusic, null, 0.5f, 0.5f);
    }

    public void PlayCheeseMusic()
    {
        if (playCheeseMusicCoroutine != null)
        {
            StopCoroutine(playCheeseMusicCoroutine);
        }

        MainManager.instance.soundManager.ChangeMusic(cheeseMusic, null, 1f, 0.5f);

        // Handle kept so the next music change can stop this timer.
        playCheeseMusicCoroutine = StartCoroutine(PlayCheeseMusicCoroutine());
    }

    IEnumerator OpenTitleCoroutine()
    {
        // Waits for a running open or close, so the two title coroutines never move the transform
        // at the same time.
        while (titleAnimation)
        {
            yield return null;
        }

        titleAnimation = true;
        SoundPlayer.instance.PlaySound(titleOpenSound);
        titleRectTransform.gameObject.SetActive(true);

        float p = 0;
        while (p < 1f)
        {
            float s = titleAnimationCurve.Evaluate(p);
            titleRectTransform.anchoredPosition = Vector2.LerpUnclamped(titleStartPosition, titleEndPosition, s);
            yield return null;
            // Progress is normalized by titleAnimationDuration in unscaled time: with a duration
            // of 0.5 s, p reaches 1 after about 0.5 s whatever Time.timeScale is.
            p += Time.unscaledDeltaTime / titleAnimationDuration;
        }
        titleRectTransform.anchoredPosition = titleEndPosition;

        titleAnimation = false;
        titleIsOpened = true;
    }

    IEnumerator CloseTitleCoroutine()
    {
        while (titleAnimation)
        {
            yield return null;
        }

        titleAnimation = true;
        SoundPlayer.instance.PlaySound(titleCloseSound);

        // Runs the same curve backwards from 1 to 0 so closing mirrors the opening motion; the
        // title is then snapped to its start and deactivated.
        float p = 1;
        while (p > 0f)
        {
            float s = titleAnimationCurve.Evaluate(p);
            titleRectTransform.anchoredPosition = Vector2.LerpUnclamped(titleStartPosition, titleEndPosition, s);
            yield return null;
            p -= Time.unscaledDeltaTime / titleAnimationDuration;
        }
        titleRectTransform.anchoredPosition = titleStartPosition;
        titleRectTransform.gameObject.SetActive(false);

        titleAnimation = false;
        titleIsOpened = false;
    }

    IEnumerator DarkenBackGroundCoroutine()
    {
        darkenAnimation = true;

        // An Image color tints its sprite, so white shows it unchanged and a grey of
        // darkenBackgroundAmout on each channel darkens it while alpha stays 1.
        Color StartColor = new Color(1, 1, 1, 1);
        Color EndColor = new Color(darkenBackgroundAmout, darkenBackgroundAmout, darkenBackgroundAmout, 1);

        float p = 0f;
        while (p < 1)
        {
            // Smoothstep easing: p 0.25 gives 0.15625 and p 0.5 gives 0.5, so the fade starts and
            // ends slowly.
            float s = p * p * (3f - 2f * p);
            backgroundImage.color = Color.Lerp(StartColor, EndColor, s);
            yield return null;
            p+= Time.unscaledDeltaTime / darkenBackgroundDuration;
        }
        backgroundImage.color = EndColor;

        darkenAnimation = false;
        isDark = true;
    }

    IEnumerator BrightenBackGroundCoroutine()
    {
        // Waits for a fade in progress so the brighten fade starts from the fully dark color.
        while (darkenAnimation)
        {
            yield return null;
        }

        darkenAnimation = true;

        Color StartColor = new Color(darkenBackgroundAmout, darkenBackgroundAmout, darkenBackgroundAmout, 1);
        Color EndColor = new Color(1, 1, 1, 1);

        float p = 0;
        while (p < 1)
        {
            float s = p * p * (3f - 2f * p);
            backgroundImage.color = Color.Lerp(StartColor, EndColor, s);
            yield return null;
            p+= Time.unscaledDeltaTime / darkenBackgroundDuration;
        }
        backgroundImage.color = EndColor;

        darkenAnimation = false;
        isDark = false;
    }

    IEnumerator PlayCheeseMusicCoroutine()
    {
        // Scaled time, unlike the unscaled animations above, so this 85 s wait stretches while
        // Time.timeScale is below 1 and stalls at 0.
        yield return new WaitForSeconds(85);

        // When the timer runs out, the menu music comes back.
        PlayMenuMusic();

        playCheeseMusicCoroutine = null;
    }
}
