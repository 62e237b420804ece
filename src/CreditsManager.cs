/*
 * Sets up the credits scene. Awake stores a static instance, disables the level, cinematic and
 * time-scale components, and initializes localization, the camera, the level and the cinematic.
 * Start waits for the loading event, then turns on post-processing and runs the music coroutine.
 * That coroutine starts the scrolling and the boss entry after the fade-in, hands time-scale
 * control to the players eight seconds later, and switches to the end-loop music near the end of
 * the track.
 */
using Rewired;
using System.Collections;
using UnityEngine;

public class CreditsManager : MonoBehaviour
{
    public GameCamera gameCamera;

    public CreditsLocalizationManager creditsLocalizationManager;
    public CreditsLevelManager levelManager;
    public CreditsCinematic creditsCinematic;
    public CreditsTimeScaleController creditsTimeScaleController;
    public MenuBase finalMenu;

    public static CreditsManager instance;

    public float creditsMusicTiming;

    [SerializeField] private AudioClip creditsMusic = default;
    [SerializeField] private AudioClip endLoopMusic = default;

    [SerializeField] private bool launchedFromEditor = false;
    private bool loadingFinished;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            // A duplicate manager only logs a warning and still runs the rest of Awake.
            Debug.LogWarning("There are two CreditsManager in scene WTF?");
        }

        // The components are disabled so their Update and FixedUpdate do nothing until the music
        // has faded in.
        levelManager.enabled = false;
        creditsCinematic.enabled = false;
        creditsTimeScaleController.enabled = false;

        loadingFinished = false;

        creditsLocalizationManager.Initialize();

        gameCamera.Initialize(1f, 0);
        // The level manager reads the cinematic's timing and the music timing through instance, so
        // instance must be set before this call.
        levelManager.Initialize();
        creditsCinematic.Initialize();

        // Both handlers are removed in OnDestroy.
        LoadFinishedEventHandler.OnLoadingFinished += OnLoadFinished;
        ScreenResolutionManager.OnResolutionChange += OnResolutionChange;
    }

    private IEnumerator Start()
    {
        // Polls each frame until OnLoadFinished sets the flag.
        while (!loadingFinished)
        {
            yield return null;
        }

        // enable post process
        gameCamera.EnablePostProcess();

        MainManager.instance.EnterMenu(false);
        StartCoroutine(CreditMusicCoroutine());
    }

    void OnDestroy()
    {
        LoadFinishedEventHandler.OnLoadingFinished -= OnLoadFinished;
        ScreenResolutionManager.OnResolutionChange -= OnResolutionChange;
    }

    private void OnLoadFinished()
    {
        loadingFinished = true;
    }

    private IEnumerator CreditMusicCoroutine()
    {
        float musicFadeIn = 4f;

        MainManager.instance.soundManager.ChangeMusic(creditsMusic, null, musicFadeIn, 0f);

        yield return new WaitForSeconds(musicFadeIn);

        levelManager.enabled = true;
        creditsCinematic.enabled = true;

        creditsCinematic.Enable();

        yield return new WaitForSeconds(8f);

        creditsTimeScaleController.enabled = true;
        creditsTimeScaleController.EnableControl(true);

        // Switches to the end loop 10 seconds before the credits track would end, counting from
        // when the track started. The clip is longer than this in practice, but a clip shorter than
        // 22 seconds would make the wait negative.
        yield return new WaitForSeconds(creditsMusic.length - 10 - musicFadeIn - 8f);
        MainManager.instance.soundManager.ChangeMusic(endLoopMusic, null, 1f, 4f);
    }

    private void OnResolutionChange()
    {
        // The camera is set up again with the same arguments as in Awake.
        gameCamera.Initialize(1f, 0);
    }
}
