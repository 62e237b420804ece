/*
 * Shows one special-thanks name, picked by this object's position among its siblings, each time it
 * is enabled.
 */
using UnityEngine;
using TMPro;

public class CreditsSpecialThanksTextHandler : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI personNameText;
    private int index;

    private void Awake()
    {
        // The index counts from the last sibling: with 4 children, sibling 0 gets index 3 and
        // sibling 3 gets index 0.
        index = transform.parent.childCount - transform.GetSiblingIndex() - 1;
    }

    private void OnEnable()
    {
        SetupCreditsLocalizedText();
    }

    private void SetupCreditsLocalizedText()
    {
        if (personNameText != null)
        {
            personNameText.text = CreditsManager.instance.creditsLocalizationManager.GetSpecialThanksName(index);
        }
    }
}
