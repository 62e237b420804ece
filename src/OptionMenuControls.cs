/*
 * Per-player controls page: each visible player button is labelled with its localized player name
 * and the name of the controller in that slot. A button is interactable only when its slot has a
 * controller.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class OptionMenuControls : MultiplayersMenu
{
    [SerializeField] private SliderController smoothMovementSliderController;
    [SerializeField] private SliderController sensitivitySliderController;

    [Space]
    [SerializeField] TextMeshProUGUI[] buttonTexts;

    /// <summary>
    /// Localization keys; index i must stay below 4 and below the lengths of buttonTexts and the
    /// controller list for every button.
    /// </summary>
    private readonly string[] playersStrings = new string[]
    {
        "player 1",
        "player 2",
        "player 3",
        "player 4"
    };

    private const string separator = " / ";

    public override void Open(bool animate)
    {
        base.Open(animate);
    }

    public override void Close(bool animate)
    {
        base.Close(animate);
    }

    public override void EnableSelectables(bool interactable)
    {
        base.EnableSelectables(interactable);

        for (int i = 0; i < buttons.Length; i++)
        {
            // Hidden buttons are disabled and keep their old label.
            if (!buttons[i].gameObject.activeInHierarchy) buttons[i].interactable = false;
            else
            {
                string controllerName;
                if (RewiredManager.instance.controllers[i] != null)
                {
                    buttons[i].interactable = interactable;
                    controllerName = RewiredManager.instance.controllers[i].name;
                }
                else
                {
                    buttons[i].interactable = false;
                    // With no controller, the slot is disabled and labelled with entry 3 of the
                    // key configuration's controller names.
                    controllerName = OptionMenuKeysConfig.controllerNames[3];
                }

                string CName = LocalizationManager.instance.GetLocalizedText(controllerName, LocalizedTextType.Generic);
                // Falls back to the raw name when the localization lookup returns nothing.
                if (string.IsNullOrEmpty(CName)) CName = controllerName;
                // Produces the localized "player 1" key text, then " / ", then the controller
                // name.
                buttonTexts[i].text = LocalizationManager.instance.GetLocalizedText(playersStrings[i], LocalizedTextType.Generic) + separator + CName;
            }
        }
    }

}
