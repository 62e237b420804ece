/*
 * Singleton that loads one JSON file per text category (Generic, UI, Tuto) for the current
 * language from streaming assets, then serves lookups by category and key. The language index
 * picks a name from languageNames, so 0 to 3 mean English, French, German and Spanish. A value of
 * -1 means the language is detected from Steam or from the system. Each load that changes the
 * language rebuilds every table and raises OnLanguageChanged so text handlers refresh.
 * SaveManager's load event triggers a reload from the saved preferences.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class LocalizationManager : MonoBehaviour
{
    public static LocalizationManager instance;

    public delegate void LanguageChanged();
    public static event LanguageChanged OnLanguageChanged;

    private Dictionary<LocalizedTextType, Dictionary<string, string>> localizedText;
    /// <summary>
    /// Set to -1 in Awake, so the first load never matches it and always builds the tables.
    /// </summary>
    private int currentLanguage;

    private string[] languageNames = { "English", "French", "German", "Spanish" };

    /// <summary>
    /// Each position is cast to LocalizedTextType when loading, so this order must match that
    /// enum's values.
    /// </summary>
    private string[] textTypeNames = { "Generic", "UI", "Tuto" };

    private void Awake()
    {
        // Only the first instance assigns itself and loads text here; any later instance skips
        // both.
        if (instance == null)
        {
            instance = this;

            int lang = SaveManager.instance.preferences.language;
            currentLanguage = -1;
            LoadLocalizedText(lang);
        }
    }

    private void OnEnable()
    {
        SaveManager.OnLoad += OnLoad;
    }

    private void OnDisable()
    {
        SaveManager.OnLoad -= OnLoad;
    }

    private void OnLoad()
    {
        LoadLocalizedText(SaveManager.instance.preferences.language);
    }

    public string GetCurrentLanguageName()
    {
        return languageNames[currentLanguage];
    }

    public string GetLocalizedText(string key, LocalizedTextType localizedTextType)
    {
        string result = null;

        // A missing category file or missing key gives null rather than throwing.
        if (localizedText.ContainsKey(localizedTextType) && localizedText[localizedTextType].ContainsKey(key))
        {
            result = localizedText[localizedTextType][key];
        }

        return result;
    }

    private Dictionary<string, string> LoadLocalizationDataFromJson(string data)
    {
        Dictionary<string, string> items = new Dictionary<string, string>();

        LocalizationData locdata = JsonUtility.FromJson<LocalizationData>(data);

        for (int i = 0; i < locdata.items.Length; i++)
        {
            items.Add(locdata.items[i].key, locdata.items[i].value);
        }

        return items;
    }

    private int GetSystemLanguage()
    {
        if (SteamManager.Initialized)
        {
            return SteamLanguage.GetSteamLanguage();
        }
        else
        {
            switch (Application.systemLanguage)
            {
                case SystemLanguage.French: return 1;
                case SystemLanguage.German: return 2;
                case SystemLanguage.Spanish: return 3;
                default: return 0;
            }
        }
    }

    public void LoadLocalizedText(int language)
    {
        if (language == -1)
        {
            // The detected language is written into preferences but not saved here.
            language = GetSystemLanguage();
            SaveManager.instance.preferences.language = language;
        }

        // With the same language, the tables are kept and no change event fires.
        if (currentLanguage == language)
        {
            return;
        }

        currentLanguage = language;

        // The table is replaced, not cleared, so a category whose file is missing stays empty for
        // the new language.
        localizedText = new Dictionary<LocalizedTextType, Dictionary<string, string>>();

        for (int i = 0; i < textTypeNames.Length; i++)
        {
            string filePath = System.IO.Path.Combine(Application.streamingAssetsPath, textTypeNames[i] + languageNames[currentLanguage] + ".json");

            if (File.Exists(filePath))
            {
                string dataAsJson = File.ReadAllText(filePath);

                localizedText.Add((LocalizedTextType)i, LoadLocalizationDataFromJson(dataAsJson));
            }
            else
            {
                Debug.LogWarning("Cannot find localization file : " + filePath);
            }
        }

        if (OnLanguageChanged != null)
        {
            OnLanguageChanged();
        }
    }
}
