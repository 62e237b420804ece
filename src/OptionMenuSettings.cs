/*
 * Settings menu that loads the saved preferences into its controls on Open and writes each change
 * back to SaveManager.instance.preferences. Each change is applied through the post-process,
 * screen-resolution, shake or player managers, and the preferences are saved on Close. The
 * setuping flag is raised while Setup assigns control values, so any handlers fired by those
 * assignments return early. SetResolution only previews a resolution change;
 * OpenResolutionConfirmationPanel applies it and starts a five-second countdown that reverts it
 * unless SaveResolutionChange is called. Cancel input or the cancel button reverts it at once.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class OptionMenuSettings : MenuBase
{
    #region Variables

    [SerializeField]
    private NavigationManager navigationManager;

    [SerializeField]
    private Toggle postProcessToggle;
    [SerializeField]
    private Toggle bloomToggle;
    [SerializeField]
    private Graphic bloomToggleGraphic;
    [SerializeField]
    private Toggle distortionToggle;
    [SerializeField]
    private Graphic distortionToggleGraphic;
    [SerializeField]
    private Toggle chromaticAberrationToggle;
    [SerializeField]
    private Graphic chromaticAberrationToggleGraphic;
    [SerializeField]
    private Toggle borderEffectToggle;
    [SerializeField]
    private Graphic borderEffectToggleGraphic;
    [SerializeField]
    private Toggle fpsCounterToggle;
    [SerializeField]
    private Toggle cameraShakeToggle;
    [SerializeField]
    private Toggle autoFireToggle;

    [SerializeField]
    private TextMeshProUGUI fullScreenModeText;

    [SerializeField]
    private TextMeshProUGUI vsyncText;

    [SerializeField]
    private TextMeshProUGUI resolutionText;

    [SerializeField]
    private Slider resolutionSlider;

    [SerializeField]
    private GameObject confirmResolutionPanel;
    [SerializeField]
    private GameObject confirmResolutionPanelSelectedButton;
    [SerializeField]
    private TextMeshProUGUI confirmResolutionPanelCountDownText;
    [SerializeField]
    private TextMeshProUGUI confirmResolutionPanelResolutionText;

    [SerializeField]
    private GameObject backButton;

    /// <summary>
    /// True only inside Setup; every preference handler returns early while it is set.
    /// </summary>
    private bool setuping;

    /// <summary>
    /// Indexed by preferences.vsync, which SetVsync keeps in the range 0..2.
    /// </summary>
    private string[] vsyncNames = new string[3] { "none", "every v blank", "every second v blank" };
    private FullScreenMode[] fullScreenModes;

    /// <summary>
    /// Non-null while the confirmation countdown runs. OnCancel and OpenResolutionConfirmationPanel
    /// use it as the flag that confirmation is open.
    /// </summary>
    private Coroutine confirmResolutionCoroutine;
    private GameObject lastSelectedObject;
    /// <summary>
    /// The resolution index to restore if the change is cancelled or the countdown ends.
    /// </summary>
    private int previousResolutionIndex;

    [Space]
    [SerializeField]
    private GameObject fpsCounter;

    #endregion

    #region Initialization Methods

    public override void Initialize()
    {
        base.Initialize();

        // fpsCounter is optional; when it is assigned, it starts in the saved state.
        if (fpsCounter != null) fpsCounter.SetActive(SaveManager.instance.preferences.showFPS);

        fullScreenModes = new FullScreenMode[System.Enum.GetValues(typeof(FullScreenMode)).Length];
        for (int i = 0; i < fullScreenModes.Length; i++)
        {
            fullScreenModes[i] = (FullScreenMode)i;
        }

        // This range matches Screen.resolutions, so the slider value cast to int is a valid index.
        // With a single resolution, both ends are 0.
        resolutionSlider.minValue = 0f;
        resolutionSlider.maxValue = Screen.resolutions.Length - 1;
    }

    public override void Open(bool animate)
    {
        // Controls are filled before the base open so the menu appears with current values, and
        // the confirmation panel is always hidden on open.
        Setup();

        confirmResolutionPanel.SetActive(false);
        backButton.SetActive(true);

        base.Open(animate);
    }

    public override void Close(bool animate)
    {
        // Persists every preference edit made in this menu before closing.
        SaveManager.instance.Save();

        base.Close(animate);
    }

    private void OnEnable()
    {
        UIInput.OnCancel += OnCancel;
    }

    private void OnDisable()
    {
        UIInput.OnCancel -= OnCancel;
    }

    private void Setup()
    {
        setuping = true;

        Preferences preferences = SaveManager.instance.preferences;

        // This runs before postProcessToggle.isOn is set, so the dependent toggles'
        // interactability matches the saved flag even though SetPostProcess is suppressed here.
        SetPostProcessTogglesInteractable(preferences.postProcess);

        postProcessToggle.isOn = preferences.postProcess;
        bloomToggle.isOn = preferences.bloom;
        distortionToggle.isOn = preferences.distortion;

        chromaticAberrationToggle.isOn = preferences.chromaticAberration;
        fpsCounterToggle.isOn = preferences.showFPS;
        cameraShakeToggle.isOn = preferences.cameraShake;
        autoFireToggle.isOn = preferences.autoFire;
        borderEffectToggle.isOn = preferences.borderEffect;

        fullScreenModeText.text = ((FullScreenMode)preferences.fullScreenMode).ToString();

        vsyncText.text = vsyncNames[preferences.vsync];

        resolutionText.text = preferences.resolution;
        // The slider and the rollback index both start at the resolution index currently in use.
        resolutionSlider.value = ScreenResolutionManager.screenResolutionIndex;
        previousResolutionIndex = ScreenResolutionManager.screenResolutionIndex;

        confirmResolutionCoroutine = null;

        setuping = false;
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// While post-processing is off, the dependent effect toggles lose both interactivity and
    /// raycast hits. Navigation is rebuilt after the flags change so it sees the new state.
    /// </summary>
    private void SetPostProcessTogglesInteractable(bool b)
    {
        bloomToggle.interactable = b;
        bloomToggleGraphic.raycastTarget = b;
        distortionToggle.interactable = b;
        distortionToggleGraphic.raycastTarget = b;

        chromaticAberrationToggle.interactable = b;
        chromaticAberrationToggleGraphic.raycastTarget = b;
        borderEffectToggle.interactable = b;
        borderEffectToggleGraphic.raycastTarget = b;

        navigationManager.Setup();
    }

    public void SetPostProcess(bool b)
    {
        if (setuping) return;

        SaveManager.instance.preferences.postProcess = b;
        PostProcessManager.instance.SetPostProcess();

        // A manual post-process choice clears checkPerformance.
        if (SaveManager.instance.preferences.checkPerformance)
        {
            SaveManager.instance.preferences.checkPerformance = false;
        }

        SetPostProcessTogglesInteractable(b);
    }

    public void SetBloom(bool b)
    {
        if (setuping) return;

        SaveManager.instance.preferences.bloom = b;
        PostProcessManager.instance.SetPostProcess();
    }

    public void SetDisortion(bool b)
    {
        if (setuping) return;

        SaveManager.instance.preferences.distortion = b;
        PostProcessManager.instance.SetPostProcess();
    }

    public void SetChromaticAberration(bool b)
    {
        if (setuping) return;

        SaveManager.instance.preferences.chromaticAberration = b;
        PostProcessManager.instance.SetPostProcess();
    }

    public void SetBorderEffect(bool b)
    {
        if (setuping) return;

        SaveManager.instance.preferences.borderEffect = b;
        PostProcessManager.instance.SetPostProcess();
    }

    public void ShowFPS(bool b)
    {
        if (setuping) return;

        if (fpsCounter != null) fpsCounter.SetActive(b);
        SaveManager.instance.preferences.showFPS = b;
    }

    public void SetCameraShake(bool b)
    {
        if (setuping) return;

        SaveManager.instance.preferences.cameraShake = b;

        // The shake component may be absent; when it exists, it is reset before being enabled or
        // disabled.
        if (StackableShake.instance != null)
        {
            StackableShake.instance.ResetComponent();
            StackableShake.instance.enabled = b;
        }
    }

    public void AutoFire(bool b)
    {
        if (setuping) return;

        SaveManager.instance.preferences.autoFire = b;

        // Live players are updated only while a game is running, by calling SetAutoFire on each
        // player's weapon manager.
        if (GameManager.instance != null)
        {
            PlayersManager playersManager = GameManager.instance.playersManager;

            for (int i = 0; i < playersManager.players.Length; i++)
            {
                playersManager.players[i].playerWeaponManager.SetAutoFire();
            }
        }
    }

    public void ResetSave()
    {
        SaveManager.instance.ResetSave();
    }

    public void SetWindowMode(int increment)
    {
        if (setuping) return;

        // The stored mode stays in 1..3: shift to 0..2, add the step, wrap with a modulo that also
        // handles negatives, then shift back. For example, stored 1 with -1 gives 0-1 = -1, then
        // ((-1 % 3) + 3) % 3 = 2, so the result is 3. Stored 3 with +1 gives 0 and then 1, so
        // FullScreenMode 0 is never chosen.
        int count = SaveManager.instance.preferences.fullScreenMode - 1;
        count += increment;
        count = ((count % 3) + 3) % 3;
        count += 1;

        fullScreenModeText.text = ((FullScreenMode)count).ToString();
        SaveManager.instance.preferences.fullScreenMode = count;

        ScreenResolutionManager.SetFullScreeMode();
    }

    public void SetVsync(int increment)
    {
        if (setuping) return;

        int count = SaveManager.instance.preferences.vsync;
        count += increment;
        // The same wrap over 0..2: vsync 0 with -1 becomes 2, which is the last vsyncNames entry.
        count = ((count % 3) + 3) % 3;

        vsyncText.text = vsyncNames[count];
        SaveManager.instance.preferences.vsync = count;

        ScreenResolutionManager.SetVSync();
    }

    public void SetResolution()
    {
        if (setuping) return;

        // Only shows the slider's resolution as text; nothing is applied until the confirmation
        // panel opens.
        if (!gameObject.activeInHierarchy) return;

        resolutionText.text = Screen.resolutions[(int)resolutionSlider.value].ToString();
    }

    public void OpenResolutionConfirmationPanel()
    {
        // Ignored while a countdown is already running.
        if (confirmResolutionCoroutine == null)
        {
            backButton.SetActive(false);
            confirmResolutionCoroutine = StartCoroutine(ConfirmResolutionCoroutine());
        }
    }
    public void CancelResolutionChange()
    {
        // Reverts the slider and label to the rollback index, reapplies that resolution, then
        // closes the panel.
        resolutionSlider.value = previousResolutionIndex;
        resolutionText.text = Screen.resolutions[previousResolutionIndex].ToString();
        ApplyResolutionChange();
        StopConfirmResolutionCoroutine();
    }
    public void SaveResolutionChange()
    {
        // The new resolution is already applied. Saving only records its label and stops the
        // countdown so it will not revert.
        SaveManager.instance.preferences.resolution = resolutionText.text;
        StopConfirmResolutionCoroutine();
    }
    private void ApplyResolutionChange()
    {
        ScreenResolutionManager.screenResolutionIndex = (int)resolutionSlider.value;
        ScreenResolutionManager.SetResolution();
    }

    private void StopConfirmResolutionCoroutine()
    {
        // Acts only while a countdown exists, so a second call does nothing. It restores the back
        // button and the selection held before the panel opened.
        if (confirmResolutionCoroutine != null)
        {
            StopCoroutine(confirmResolutionCoroutine);
            confirmResolutionCoroutine = null;

            confirmResolutionPanel.SetActive(false);
            backButton.SetActive(true);
            EventSystem.current.SetSelectedGameObject(lastSelectedObject);
        }
    }

    private IEnumerator ConfirmResolutionCoroutine()
    {
        // Waits one frame before recording the current selection, which
        // StopConfirmResolutionCoroutine later restores.
        yield return null;
        lastSelectedObject = EventSystem.current.currentSelectedGameObject;

        confirmResolutionPanel.SetActive(true);

        // The index in use before applying becomes the rollback target.
        previousResolutionIndex = ScreenResolutionManager.screenResolutionIndex;
        ApplyResolutionChange();

        confirmResolutionPanelResolutionText.text = resolutionText.text;
        EventSystem.current.SetSelectedGameObject(confirmResolutionPanelSelectedButton);

        // Counts down five seconds of unscaled time. The label rounds up, so 4.3 seconds left
        // shows 5, and the last value shown is 1.
        for (float count = 5; count > 0; count -= Time.unscaledDeltaTime)
        {
            confirmResolutionPanelCountDownText.text = Mathf.CeilToInt(count).ToString();
            yield return null;
        }

        // Reaching zero without a save reverts the resolution.
        CancelResolutionChange();
    }

    public void OnCancel()
    {
        // Cancel input matters only during confirmation, where it reverts the change like the
        // cancel button does.
        if (confirmResolutionCoroutine != null)
        {
            CancelResolutionChange();
        }
    }

    #endregion
}
