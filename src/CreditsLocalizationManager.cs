/*
 * Loads the credits JSON for the current language from streaming assets. It puts the file into a
 * job-name lookup and a special-thanks array, then answers lookups by key or by index. Initialize
 * must run before either getter, because both fields stay null until a file has been parsed. If
 * the file is missing, they also stay null.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class CreditsLocalizationManager : MonoBehaviour
{
    private Dictionary<string, string> localizedJobsNames;
    private string[] specialThanks;
    /// <summary>
    /// Prefix of the credits file name; the language name and ".json" are appended to it.
    /// </summary>
    private string credits = "Credits";

    public void Initialize()
    {
        LoadCreditsLocalizationData();
    }

    public string GetLocalizedJobName(string key)
    {
        if (localizedJobsNames.ContainsKey(key))
        {
            return localizedJobsNames[key];
        }

        return null;
    }

    public string GetSpecialThanksName(int index)
    {
        if (index >= 0 && index <= specialThanks.Length - 1)
        {
            return specialThanks[index];
        }

        return null;
    }

    private void LoadCreditsLocalizationDataFromJson(string data)
    {
        CreditsLocalizationData locdata = JsonUtility.FromJson<CreditsLocalizationData>(data);

        localizedJobsNames = new Dictionary<string, string>();

        for (int i = 0; i < locdata.items.Length; i++)
        {
            // Dictionary.Add throws on a repeated key, so a file with a duplicate key stops
            // loading at that item.
            localizedJobsNames.Add(locdata.items[i].key, locdata.items[i].value);
        }

        specialThanks = locdata.specialThanks;
    }

    private void LoadCreditsLocalizationData()
    {
        // With the current language English, the path ends in "CreditsEnglish.json".
        string filePath = System.IO.Path.Combine(Application.streamingAssetsPath, credits + LocalizationManager.instance.GetCurrentLanguageName() + ".json");

        if (File.Exists(filePath))
        {
            string dataAsJson = File.ReadAllText(filePath);

            LoadCreditsLocalizationDataFromJson(dataAsJson);
        }
        else
        {
            Debug.LogWarning("Cannot find credits localization file : " + filePath);
        }
    }
}
