/*
 * Keeps the intro menu's first selectable usable only while at least one joystick is connected,
 * and re-checks this whenever Rewired reports a controller connecting or disconnecting. The event
 * handlers are subscribed in OnEnable and removed in OnDisable, so they run only while the menu
 * object is active. On enable, the second info label gets its localized text and the first label
 * is hidden.
 */
using UnityEngine;
using TMPro;
using Rewired;

public class IntroMenuController : MenuBase
{
    [SerializeField]
    private TextMeshProUGUI controllerInfo1;

    [SerializeField]
    private TextMeshProUGUI controllerInfo2;

    private string controllerInfo2String = "controller info 2";

    public override void Initialize()
    {
        base.Initialize();
    }

    private void OnEnable()
    {
        ReInput.ControllerConnectedEvent += OnControllerConnected;
        ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
        controllerInfo2.text = LocalizationManager.instance.GetLocalizedText(controllerInfo2String, LocalizedTextType.UI);
        controllerInfo1.gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        ReInput.ControllerConnectedEvent -= OnControllerConnected;
        ReInput.ControllerDisconnectedEvent -= OnControllerDisconnected;
    }

    /// <summary>
    /// Element 0 depends on the joystick count as well as the requested state, while all later
    /// elements follow interactable directly; e.g. with no joysticks, EnableSelectables(true)
    /// leaves element 0 disabled and every other element enabled.
    /// </summary>
    public override void EnableSelectables(bool interactable)
    {
        if (ReInput.controllers.Joysticks.Count > 0)
        {
            selectables[0].interactable = interactable;
        } else
        {
            selectables[0].interactable = false;
        }

        for (int i = 1; i < selectables.Length; ++i)
        {
            selectables[i].interactable = interactable;
        }
    }

    /// <summary>
    /// A connection only enables element 0; it does not check whether the menu's selectables are
    /// meant to be interactable at that moment.
    /// </summary>
    private void OnControllerConnected(ControllerStatusChangedEventArgs args)
    {
        if (ReInput.controllers.Joysticks.Count > 0)
        {
            selectables[0].interactable = true;
        }
    }

    /// <summary>
    /// Acts only when the last joystick is gone; after element 0 is disabled, SelectFirstGameObject
    /// resets the menu's selection.
    /// </summary>
    private void OnControllerDisconnected(ControllerStatusChangedEventArgs args)
    {
        if (ReInput.controllers.Joysticks.Count == 0)
        {
            selectables[0].interactable = false;
            SelectFirstGameObject();
        }
    }
}
