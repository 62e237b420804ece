/*
 * Panel that starts hidden and shows the localized score label followed by the score multiplier
 * for a given difficulty.
 */
using UnityEngine;
using TMPro;

public class DifficultyInfo : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI infoText;
    private string scoreString = "score";
    private string xString = " x";

    private void Awake()
    {
        gameObject.SetActive(false);
    }

    public void Enable()
    {
        gameObject.SetActive(true);
    }

    public void Disable()
    {
        gameObject.SetActive(false);
    }

    public void SetText(int difficulty)
    {
        infoText.enabled = true;
        // difficulty indexes ScoreManager.scoreMultipliers directly, so it must lie within that
        // array; the text reads as label, then " x", then the multiplier.
        infoText.text = LocalizationManager.instance.GetLocalizedText(scoreString, LocalizedTextType.UI) + xString + ScoreManager.scoreMultipliers[difficulty].ToString();
    }
}
