/*
 * Drives one row of the key-binding screen: it shows an action, with " +" or " -" for a half axis,
 * and the input bound to it, and it starts Rewired's InputMapper to rebind that action. Initialize
 * must run first, because SetupText, Enable and Rebind all read the config, action and axis range
 * it stores. Enable looks up the current binding in the config's controller map and caches it, and
 * Rebind passes that cached map to the mapper as the one to replace.
 */
using Rewired;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class KeyRebinderButton : MonoBehaviour
{
    public Button button;

    /* serialized */
    [SerializeField]
    private TextMeshProUGUI actionText;

    [SerializeField]
    private TextMeshProUGUI keyText;

    [SerializeField]
    private Image glyphImage;

    [SerializeField]
    private CanvasGroup canvasGroup;

    [SerializeField]
    private Graphic raycastTarget;

    /* variables */
    private readonly string emptyKeyString = "...";

    private OptionMenuKeysConfig optionMenuKeysConfig;

    /* references */
    [SerializeField]
    private UICheatCodeGlyphSelectable uiCheatCodeGlyphSelectable;

    private InputAction inputAction;
    private AxisRange axisRange;

    private ActionElementMap actionElementMap;

    public void Initialize(OptionMenuKeysConfig _optionMenuKeysConfig, InputAction _inputAction, AxisRange _axisRange,
        Sprite glyphSprite, UIInputDirection uIInputDirection)
    {
        optionMenuKeysConfig = _optionMenuKeysConfig;
        inputAction = _inputAction;
        axisRange = _axisRange;

        glyphImage.sprite = glyphSprite;
        uiCheatCodeGlyphSelectable.Initialize(uIInputDirection);
    }

    public void SetupText()
    {
        string action = inputAction.name;
        if (axisRange == AxisRange.Positive)
        {
            action += " +";
        }
        else if (axisRange == AxisRange.Negative)
        {
            action += " -";
        }

        actionText.text = LocalizationManager.instance.GetLocalizedText(action, LocalizedTextType.Generic);
    }

    /// <summary>
    /// Returns false and greys the row out for an axis action on a mouse map; otherwise it
    /// refreshes the key label, makes the row clickable and returns true.
    /// </summary>
    public bool Enable()
    {
        if (optionMenuKeysConfig.controllerMap.controllerType == ControllerType.Mouse &&
            inputAction.type == InputActionType.Axis)
        {
            Disable();
            return false;
        }

        GetActionElementMap();

        if (actionElementMap != null)
        {
            keyText.text = actionElementMap.elementIdentifierName;
        }
        else
        {
            keyText.text = emptyKeyString;
        }

        button.interactable = true;
        raycastTarget.raycastTarget = true;
        canvasGroup.alpha = 1f;
        return true;
    }

    public void Disable()
    {
        keyText.text = emptyKeyString;
        button.interactable = false;
        raycastTarget.raycastTarget = false;
        canvasGroup.alpha = 0.5f;
    }

    /// <summary>
    /// Uses the actionElementMap cached by the last Enable, which is null when nothing was bound.
    /// Afterwards the UI selection is cleared and this row is recorded as the config's current key
    /// rebinder.
    /// </summary>
    public void Rebind()
    {
        optionMenuKeysConfig.inputMapper.options.allowAxes = true;

        optionMenuKeysConfig.inputMapper.Start(new InputMapper.Context
        {
            actionId = inputAction.id,
            controllerMap = optionMenuKeysConfig.controllerMap,
            actionRange = axisRange,
            actionElementMapToReplace = actionElementMap,
        });

        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
        optionMenuKeysConfig.currentKeyRebinder = gameObject;
    }

    /// <summary>
    /// A Full range takes the first element map bound to the action, and a Positive or Negative
    /// range takes the first map whose ShowInField accepts that range; if none match, the field
    /// stays null.
    /// </summary>
    private void GetActionElementMap()
    {
        actionElementMap = null;

        foreach (var item in optionMenuKeysConfig.controllerMap.ElementMapsWithAction(inputAction.id))
        {
            if (axisRange == AxisRange.Full)
            {
                actionElementMap = item;
                return;
            }

            if (item.ShowInField(axisRange))
            {
                actionElementMap = item;
                return;
            }
        }
    }
}
