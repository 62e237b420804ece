/*
 * Options page of debug switches: god mode, always overclocked, a time counter and game speed.
 * Each control writes straight into SaveManager preferences, and some also act on a running game
 * when GameManager exists. Setup runs on Open and on every SaveManager.OnLoad while enabled, so
 * resetting or loading a save refreshes the controls.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class OptionMenuCheat : MenuBase
{
    [SerializeField] private Toggle godModeToggle;
    [SerializeField] private Toggle alwaysOverClockedToggle;
    [SerializeField] private Toggle timeCounterToggle;
    [SerializeField] private Slider gameSpeedSlider;
    [SerializeField] private TextMeshProUGUI gameSpeedValue;
    [SerializeField] private GameObject timeCounter;

    bool setuping;

    public override void Open(bool animate)
    {
        Setup();

        base.Open(animate);
    }

    public override void Close(bool animate)
    {
        SaveManager.instance.Save();

        base.Close(animate);
    }

    private void OnEnable()
    {
        SaveManager.OnLoad += Setup;
    }

    private void OnDisable()
    {
        SaveManager.OnLoad -= Setup;
    }

    void Setup()
    {
        setuping = true;

        Preferences preferences = SaveManager.instance.preferences;

        godModeToggle.isOn = preferences.godMode;
        alwaysOverClockedToggle.isOn = preferences.alwaysOverclocked;
        timeCounterToggle.isOn = preferences.showTimeCounter;
        // Speed is stored as a fraction and shown as a percent: 1 becomes 100 and the label "100
        // %".
        gameSpeedSlider.value = preferences.gameSpeed * 100;
        gameSpeedValue.text = gameSpeedSlider.value.ToString() + " %";

        setuping = false;
    }

    public void GodMode(bool b)
    {
        if (setuping) return;
        SaveManager.instance.preferences.godMode = b;
    }

    public void AlwaysOverClocked(bool b)
    {
        if (setuping) return;
        SaveManager.instance.preferences.alwaysOverclocked = b;
        // Only switching on reaches a running game; switching off changes just the preference.
        if (b && GameManager.instance != null)
        {
            GameManager.instance.playersManager.EnableOverClock();
        }
    }

    public void ShowTimeCounter(bool b)
    {
        if (setuping) return;
        // timeCounter may be unassigned; the preference is stored either way.
        if(timeCounter != null)
            timeCounter.SetActive(b);
        SaveManager.instance.preferences.showTimeCounter = b;
    }

    public void SetGameSpeed()
    {
        if (setuping) return;
        // Rounds to a whole percent: 87.6 becomes 88 and is stored as 0.88, then a running game
        // resets its time scale from it.
        gameSpeedSlider.value = Mathf.Round(gameSpeedSlider.value);
        gameSpeedValue.text = gameSpeedSlider.value.ToString() + " %";
        SaveManager.instance.preferences.gameSpeed = gameSpeedSlider.value / 100;
        if (GameManager.instance != null)
        {
            GameManager.instance.timeManager.SetInitialTimeScale();
        }
    }

    public void ResetSave()
    {
        SaveManager.instance.ResetSave();
    }

    public void UnlockAll()
    {
        SaveManager.instance.UnlockAll();
    }
}
