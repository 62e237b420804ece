/*
 * Fills a job label from the credits lookup, using personName as the key. It sets the label on
 * enable and again on each language change while enabled.
 */
using UnityEngine;
using TMPro;

public class CreditsLocalizedTextHandler : MonoBehaviour
{
    [SerializeField] private string personName;
    [SerializeField] private TextMeshProUGUI jobText;

    private void OnEnable()
    {
        SetupCreditsLocalizedText();
        LocalizationManager.OnLanguageChanged += OnLanguageChanged;
    }

    private void OnDisable()
    {
        LocalizationManager.OnLanguageChanged -= OnLanguageChanged;
    }

    private void SetupCreditsLocalizedText()
    {
        if (jobText != null)
        {
            // An absent key makes the lookup return null, and that null is written to the label.
            jobText.text = CreditsManager.instance.creditsLocalizationManager.GetLocalizedJobName(personName);
        }
    }

    private void OnLanguageChanged()
    {
        SetupCreditsLocalizedText();
    }

    public void Setup()
    {
        // Copies this object's current label text into personName, so the authored text becomes
        // the lookup key.
        TextMeshProUGUI textMeshProUGUI = GetComponent<TextMeshProUGUI>();
        if (textMeshProUGUI != null)
        {
            personName = textMeshProUGUI.text;
        }
    }
}
