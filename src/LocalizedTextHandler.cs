/*
 * Keeps a TextMeshPro label showing the localized text for its key and category. It sets the text
 * on enable and again on every language change while enabled.
 */
using UnityEngine;
using TMPro;

public class LocalizedTextHandler : MonoBehaviour
{
    [SerializeField] private string localizedTextKey;
    [SerializeField] private LocalizedTextType localizedTextType;
    [SerializeField] private TextMeshProUGUI textMeshProUGUI;

    private void OnEnable()
    {
        SetupLocalizedText();
        LocalizationManager.OnLanguageChanged += OnLanguageChanged;
    }

    private void OnDisable()
    {
        LocalizationManager.OnLanguageChanged -= OnLanguageChanged;
    }

    private void SetupLocalizedText()
    {
        if (textMeshProUGUI != null)
        {
            textMeshProUGUI.text = LocalizationManager.instance.GetLocalizedText(localizedTextKey, localizedTextType);
        }
    }

    private void OnLanguageChanged()
    {
        SetupLocalizedText();
    }

    /// <summary>
    /// Takes the label on this object and uses its current text as the key, so a label authored
    /// with its key string localizes itself.
    /// </summary>
    public void Setup()
    {
        textMeshProUGUI = GetComponent<TextMeshProUGUI>();
        if (textMeshProUGUI != null)
        {
            localizedTextKey = textMeshProUGUI.text;
        }
    }
}
