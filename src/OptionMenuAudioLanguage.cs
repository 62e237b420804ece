/*
 * Options page for the three volume sliders and the language toggles. Open loads the saved
 * preferences into the controls, and the setter callbacks write changes back into SaveManager
 * preferences and apply them at once. Close saves to disk.
 */
using UnityEngine;
using UnityEngine.UI;

public class OptionMenuAudioLanguage : MenuBase
{
    [Space]
    [SerializeField] SliderController mainVolumeSliderController;
    [SerializeField] SliderController soundVolumeSliderController;
    [SerializeField] SliderController musicVolumeSliderController;

    [Space]
    [SerializeField] Toggle[] languageToggles;

    /// <summary>
    /// True while Setup pushes saved values into the controls, so the change callbacks those writes
    /// trigger return early instead of writing back.
    /// </summary>
    private bool setuping;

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

    void Setup()
    {
        setuping = true;

        Preferences preferences = SaveManager.instance.preferences;

        mainVolumeSliderController.SetValue(preferences.mainVolume);
        soundVolumeSliderController.SetValue(preferences.soundVolume);
        musicVolumeSliderController.SetValue(preferences.musicVolume);

        // All toggles are cleared before the saved one is set; preferences.language must be a
        // valid index into languageToggles.
        for(int i = 0; i < languageToggles.Length; i++)
        {
            languageToggles[i].isOn = false;
        }
        languageToggles[preferences.language].isOn = true;

        setuping = false;
    }

    public void SetMainVolume()
    {
        if (setuping) return;

        // Stores the slider's value and has the sound manager reapply all volumes.
        SaveManager.instance.preferences.mainVolume = mainVolumeSliderController.UpdateValue();
        MainManager.instance.soundManager.SetVolumes();
    }

    public void SetSoundVolume()
    {
        if (setuping) return;

        SaveManager.instance.preferences.soundVolume = soundVolumeSliderController.UpdateValue();
        MainManager.instance.soundManager.SetVolumes();
    }

    public void SetMusicVolume()
    {
        if (setuping) return;

        SaveManager.instance.preferences.musicVolume = musicVolumeSliderController.UpdateValue();
        MainManager.instance.soundManager.SetVolumes();
    }

    public void SetLanguage(int language)
    {
        if (setuping) return;
        SaveManager.instance.preferences.language = language;
        // The localized text is reloaded at once for the chosen index.
        LocalizationManager.instance.LoadLocalizedText(language);
    }
}
