/*
 * Drives a per-player input rebinding screen built on Rewired. Initialize creates one rebinder
 * button for each user-assignable action (two for axis actions) and an InputMapper that checks for
 * conflicts across all players. Opening reads the player's current controller, loads that type's
 * controller map and selects a button. From there the player can cycle controller types, reset to
 * defaults, or run a coroutine that waits for any gamepad button to claim that gamepad. A rebind
 * runs through the mapper's events: OnStarted shows the rebind panel and locks the menu, and
 * OnInputMapped or OnConflictFound unlock it after a short real-time delay. Closing stops the
 * mapper, resolves controller conflicts against the controller held at open, saves, and broadcasts
 * the controller change.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

using Rewired;

public class OptionMenuKeysConfig : MenuBase
{
    #region Variables

    /// <summary>
    /// Zero-based player slot. It indexes RewiredManager's controllers and rewiredPlayers, and the
    /// title shows it as p(player + 1).
    /// </summary>
    [SerializeField]
    private int player;

    [SerializeField]
    private Transform keyRebinderButtonsParent;
    [SerializeField]
    private KeyRebinderButton keyRebinderButtonPrefab;

    [SerializeField]
    private TextMeshProUGUI titleText;
    [SerializeField]
    private TextMeshProUGUI controllerTypeText;

    [SerializeField]
    private GameObject rebindPanel;
    [SerializeField]
    private TextMeshProUGUI pressKeyText;
    [SerializeField]
    private TextMeshProUGUI actionText;

    [SerializeField]
    private GameObject gamepadDetectionPanel;
    [SerializeField]
    private TextMeshProUGUI pressAnyButtonText;
    [SerializeField]
    private TextMeshProUGUI gamepadDetectionText;
    [SerializeField]
    private TextMeshProUGUI gamepadNameText;
    [SerializeField]
    private GameObject gamepadDetectionButton;

    [SerializeField]
    private Button cancelRebindButton;
    [SerializeField]
    private Button cancelJoystickDetectionButton;

    [SerializeField]
    private GameObject defaultButton;

    [SerializeField]
    private GameObject mappingUI;
    [SerializeField]
    private Button backButton;

    [SerializeField]
    private SliderController mouseSensitivitySliderController;

    /// <summary>
    /// Entries are used in order, one for each rebinder button created in Initialize. With two axis
    /// actions and three other actions, both this array and uiInputDirections need at least 7
    /// entries.
    /// </summary>
    [SerializeField]
    private Sprite[] glyphSprites;
    [SerializeField]
    private UIInputDirection[] uiInputDirections;

    private List<InputAction> inputActions;
    private List<KeyRebinderButton> keyRebinderButtons;

    /// <summary>
    /// Refreshed by GetControllerMap and SetDefault from RewiredManager.GetAndEnableControllerMap.
    /// </summary>
    [HideInInspector]
    public ControllerMap controllerMap;
    [HideInInspector]
    public InputMapper inputMapper;
    /// <summary>
    /// EndMapping selects this again after a rebind finishes or is cancelled.
    /// </summary>
    [HideInInspector]
    public GameObject currentKeyRebinder;

    /// <summary>
    /// This order defines controllerTypeIndex: 0 is keyboard, 1 is joystick and 2 is mouse.
    /// OnStarted tests 0 and 2 against this order, and OnOpen uses 3 to mean no controller.
    /// </summary>
    private ControllerType[] controllerTypes = new ControllerType[3] { ControllerType.Keyboard, ControllerType.Joystick, ControllerType.Mouse };
    /// <summary>
    /// GetControllerMap indexes this by (int)ControllerType, so its order follows that enum rather
    /// than controllerTypes. Entry 3 is the label used when the player has no controller.
    /// </summary>
    public static string[] controllerNames = new string[4] { "Keyboard", "Mouse", "Gamepad", "None" };
    private int controllerTypeIndex;
    private ControllerType controllerType;
    /// <summary>
    /// The controller the player had when the menu opened; OnClose hands it to
    /// ResolveControllerConflict.
    /// </summary>
    private Controller previousController;

    #region Joystick Detection

    /// <summary>
    /// Non-null only while detection runs. DetectJoystick refuses a second start while it is set,
    /// and CancelJoystickDetection uses it to stop the run.
    /// </summary>
    private Coroutine joystickDetectionCoroutine;
    /// <summary>
    /// Localized strings, reloaded by SetupText each time the component is enabled.
    /// </summary>
    private string joystickDetection;
    private string joystickDetected;
    private string pressAnyButton;
    private string pressKey;
    private string pressButton;
    private string conflictNotAssignable;

    #endregion

    #endregion

    #region Initialization Methods

    public override void Initialize()
    {
        base.Initialize();

        inputMapper = new InputMapper();
        // Conflicts are checked across every player's maps and resolved in OnConflictFound. Mouse
        // X/Y movement and keyboard keys with modifiers are not accepted as bindings.
        inputMapper.options.checkForConflicts = true;
        inputMapper.options.checkForConflictsWithAllPlayers = true;
        inputMapper.options.ignoreMouseXAxis = true;
        inputMapper.options.ignoreMouseYAxis = true;
        inputMapper.options.allowKeyboardKeysWithModifiers = false;

        //Get user configurable actions
        inputActions = new List<InputAction>();
        // Only actions flagged userAssignable get a button.
        foreach (InputAction action in ReInput.mapping.Actions)
        {
            if (action.userAssignable) inputActions.Add(action);
        }

        //Create button for each action
        keyRebinderButtons = new List<KeyRebinderButton>();

        int glyphIndex = 0;
        for (int i = 0; i < inputActions.Count; ++i)
        {
            // An axis action gets a positive and a negative button, each taking the next glyph
            // sprite and direction. Any other action gets one Full-range button.
            if (inputActions[i].type == InputActionType.Axis)
            {
                KeyRebinderButton pos = Instantiate(keyRebinderButtonPrefab, keyRebinderButtonsParent);
                pos.Initialize(this, inputActions[i], AxisRange.Positive, glyphSprites[glyphIndex], uiInputDirections[glyphIndex]); ++glyphIndex;
                keyRebinderButtons.Add(pos);

                KeyRebinderButton neg = Instantiate(keyRebinderButtonPrefab, keyRebinderButtonsParent);
                neg.Initialize(this, inputActions[i], AxisRange.Negative, glyphSprites[glyphIndex], uiInputDirections[glyphIndex]); ++glyphIndex;
                keyRebinderButtons.Add(neg);
            }
            else
            {
                KeyRebinderButton full = Instantiate(keyRebinderButtonPrefab, keyRebinderButtonsParent);
                full.Initialize(this, inputActions[i], AxisRange.Full, glyphSprites[glyphIndex], uiInputDirections[glyphIndex]); ++glyphIndex;
                keyRebinderButtons.Add(full);
            }
        }

        //Setup main text
        titleText.text = LocalizationManager.instance.GetLocalizedText("controls", LocalizedTextType.UI) + " p" + (player + 1);
    }

    /// <summary>
    /// Relies on Initialize having created inputMapper and keyRebinderButtons before the first
    /// enable.
    /// </summary>
    private void OnEnable()
    {
        inputMapper.StartedEvent += OnStarted;
        inputMapper.InputMappedEvent += OnInputMapped;
        inputMapper.ConflictFoundEvent += OnConflictFound;

        RewiredManager.OnChangeController += OnChangeController;

        SetupText();
    }

    private void OnDisable()
    {
        // Removes every mapper listener, including the three added in OnEnable, so re-enabling
        // does not subscribe them twice.
        inputMapper.RemoveAllEventListeners();

        RewiredManager.OnChangeController -= OnChangeController;
    }

    private void SetupText()
    {
        joystickDetection = LocalizationManager.instance.GetLocalizedText("gamepad detection...", LocalizedTextType.UI);
        joystickDetected = LocalizationManager.instance.GetLocalizedText("gamepad detected!", LocalizedTextType.UI);
        pressAnyButton = LocalizationManager.instance.GetLocalizedText("<press any button>", LocalizedTextType.UI);
        pressKey = LocalizationManager.instance.GetLocalizedText("<press a key>", LocalizedTextType.UI);
        pressButton = LocalizationManager.instance.GetLocalizedText("<press a button>", LocalizedTextType.UI);
        conflictNotAssignable = LocalizationManager.instance.GetLocalizedText("not assignable", LocalizedTextType.UI);

        // The buttons refresh their own labels after the shared strings have been reloaded.
        for (int i = 0; i < keyRebinderButtons.Count; ++i)
        {
            keyRebinderButtons[i].SetupText();
        }
    }

    protected override void OnOpen()
    {
        base.OnOpen();

        Controller controller = RewiredManager.instance.controllers[player];
        previousController = controller;
        // With no controller assigned, index 3 picks the "None" label and the mapping UI is
        // hidden.
        if (controller == null)
        {
            controllerTypeIndex = 3;
            controllerTypeText.text = LocalizationManager.instance.GetLocalizedText(controllerNames[3], LocalizedTextType.Generic);
            mappingUI.SetActive(false);
        }
        else
        {
            controllerType = RewiredManager.instance.controllers[player].type;
            controllerTypeIndex = GetControllerTypeIndex(controllerType);
            GetControllerMap();
            // Keeps the menu's current selection if that object is active; otherwise the selection
            // falls to a usable rebinder button.
            EnableKeyRebinderButtons(true, currentSelectedObject);
            mappingUI.SetActive(true);
        }

        rebindPanel.SetActive(false);

        gamepadDetectionPanel.SetActive(false);
        pressKeyText.text = pressKey;
        pressAnyButtonText.text = pressAnyButton;
    }

    protected override void OnClose(bool animate)
    {
        // Order: stop any pending capture, reconcile the player's controller against
        // previousController, persist, close, then notify listeners of the controller change.
        inputMapper.Stop();

        RewiredManager.instance.ResolveControllerConflict(player, previousController);

        RewiredManager.instance.Save();

        base.OnClose(animate);

        RewiredManager.instance.OnChangeControllerInvoke();
    }

    #endregion

    #region Public Methods

    public void SetMouseSensitivity()
    {
        // The slider value goes to the saved per-player sensitivity. When a game is running and
        // this player exists in it, the value is also written straight onto that player's cursor.
        float count = mouseSensitivitySliderController.UpdateValue();

        RewiredManager.instance.SetInGameMouseSensitivity(player, count);

        if (GameManager.instance != null && player < GameManager.instance.playersManager.players.Length)
        {
            GameManager.instance.playersManager.players[player].playerShipController.cursor.cursorSensitivity = count;
        }
    }

    public void SetDefault()
    {
        // This local shadows the field, so this.player is the slot index below.
        Rewired.Player player = RewiredManager.instance.rewiredPlayers[this.player];

        // Reloads the default maps only for the controller type currently shown. It then resets
        // the input behavior fetched here and refetches the map so the buttons show the defaults.
        player.controllers.maps.LoadDefaultMaps(controllerType);
        InputBehavior inputBehavior = player.controllers.maps.GetInputBehavior(2);
        inputBehavior.Reset();

        controllerMap = RewiredManager.instance.GetAndEnableControllerMap(this.player);

        EnableKeyRebinderButtons(true, defaultButton);

        mouseSensitivitySliderController.SetValue(RewiredManager.instance.GetInGameMouseSensitivity(this.player));
    }

    public void DetectJoystick()
    {
        // This guard keeps two detection loops from running at once.
        if (joystickDetectionCoroutine == null)
            joystickDetectionCoroutine = StartCoroutine(JoystickDetectionCoroutine());
    }

    public void CancelRebind()
    {
        inputMapper.Stop();

        EndMapping();
    }

    public void CancelJoystickDetection()
    {
        // The menu is restored only when a run was active, and the handle is cleared so that
        // DetectJoystick can start again.
        if (joystickDetectionCoroutine != null)
        {
            StopCoroutine(joystickDetectionCoroutine);
            joystickDetectionCoroutine = null;

            gamepadDetectionPanel.SetActive(false);
            gamepadDetectionButton.SetActive(true);
            EnableSelectables(true);

            EnableKeyRebinderButtons(true);
        }
        else Debug.Log("Joystick detection null");
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Returns the type's position in controllerTypes, or -1 for a type that is not in it.
    /// </summary>
    private int GetControllerTypeIndex(ControllerType type)
    {
        for (int i = 0; i < controllerTypes.Length; i++)
        {
            if (type == controllerTypes[i]) return i;
        }

        return -1;
    }

    /// <summary>
    /// With enable true, each button's Enable reports whether it ended up usable. If the given
    /// object is null or inactive, the selection moves to a button whose Enable returned true, and
    /// later buttons replace it only while the chosen object is still inactive. The result is
    /// selected in the EventSystem and can be null when no button qualifies. With enable false,
    /// every button is disabled and the selection is left as it is.
    /// </summary>
    private void EnableKeyRebinderButtons(bool enable, GameObject currentSelectedObject = null)
    {
        if (enable)
        {
            for (int i = 0; i < keyRebinderButtons.Count; i++)
            {
                bool value = keyRebinderButtons[i].Enable();

                if (currentSelectedObject == null || !currentSelectedObject.activeSelf)
                {
                    if (value)
                    {
                        currentSelectedObject = keyRebinderButtons[i].gameObject;
                    }
                }
            }

            EventSystem.current.SetSelectedGameObject(currentSelectedObject);
        }
        else
        {
            for (int i = 0; i < keyRebinderButtons.Count; i++)
            {
                keyRebinderButtons[i].Disable();
            }
        }
    }

    public void ChangeControllerType(int dir)
    {
        // The index wraps both ways. From 0 with dir -1 it becomes 2 (mouse); from the
        // no-controller value 3 with dir +1 it becomes 4 and wraps to 0.
        controllerTypeIndex += dir;
        if (controllerTypeIndex >= controllerTypes.Length) controllerTypeIndex = 0;
        else if (controllerTypeIndex < 0) controllerTypeIndex = controllerTypes.Length - 1;

        controllerType = controllerTypes[controllerTypeIndex];
        // With no joystick connected, joystick is skipped by stepping again in the same direction:
        // 0 with +1 goes to 1, then to 2. The recursion ends because keyboard and mouse are never
        // skipped.
        if (controllerType == ControllerType.Joystick && ReInput.controllers.joystickCount <= 0)
        {
            ChangeControllerType(dir);
            return;
        }

        GetControllerMap();

        //Renable to update the current used button
        EnableKeyRebinderButtons(true);
        mappingUI.SetActive(true);
    }

    /// <summary>
    /// Shows the type's label and binds the player to a controller of that type through
    /// SetNewController. It then shows or hides the gamepad-detection button and the sensitivity
    /// slider for that type, and finally fetches and enables the player's map.
    /// </summary>
    private void GetControllerMap()
    {
        controllerTypeText.text = LocalizationManager.instance.GetLocalizedText(controllerNames[(int)controllerType], LocalizedTextType.Generic);

        // Keyboard and mouse keep controller id 0.
        int controllerId = 0;

        if (controllerType == ControllerType.Joystick)
        {
            // Reuses the player's current controller id. If no joystick has that id, the first
            // connected joystick is taken, which requires at least one to be connected.
            controllerId = RewiredManager.instance.controllers[player].id;

            if (ReInput.controllers.GetJoystick(controllerId) == null)
            {
                controllerId = ReInput.controllers.Joysticks[0].id;
            }

            RewiredManager.instance.SetNewController(player, controllerType, controllerId);

            gamepadNameText.text = RewiredManager.instance.controllers[player].name;

            gamepadDetectionButton.SetActive(true);
            mouseSensitivitySliderController.gameObject.SetActive(false);
        }
        else if (controllerType == ControllerType.Mouse)
        {

            RewiredManager.instance.SetNewController(player, controllerType, controllerId);

            gamepadDetectionButton.SetActive(false);
            mouseSensitivitySliderController.SetValue(RewiredManager.instance.GetInGameMouseSensitivity(player));
            mouseSensitivitySliderController.gameObject.SetActive(true);
        }
        else
        {
            RewiredManager.instance.SetNewController(player, controllerType, controllerId);

            gamepadDetectionButton.SetActive(false);
            mouseSensitivitySliderController.gameObject.SetActive(false);
        }

        controllerMap = RewiredManager.instance.GetAndEnableControllerMap(player);
    }

    /// <summary>
    /// Runs until a gamepad button is pressed; only CancelJoystickDetection or ForceClose can stop
    /// it early. The waits use real time, so they elapse even when Time.timeScale is 0.
    /// </summary>
    private IEnumerator JoystickDetectionCoroutine()
    {
        EnableSelectables(false);
        EnableKeyRebinderButtons(false);

        gamepadDetectionButton.SetActive(false);
        cancelJoystickDetectionButton.interactable = true;
        gamepadDetectionPanel.SetActive(true);
        gamepadDetectionText.text = joystickDetection;
        pressAnyButtonText.text = pressAnyButton;

        gamepadDetectionPanel.SetActive(true);

        yield return new WaitForSecondsRealtime(0.25f);

        IList<Joystick> joy = ReInput.controllers.Joysticks;
        int controllerId = -1;

        // Polls every joystick each frame. When several are pressed in the same frame, the last
        // one in the list wins.
        while (controllerId < 0)
        {
            for (int i = 0; i < joy.Count; i++)
            {
                if (joy[i].GetAnyButton())
                {
                    controllerId = joy[i].id;
                }
            }

            yield return null;
        }

        // Cancel is disabled once a pad is found, so it cannot interrupt the one-second
        // confirmation.
        cancelJoystickDetectionButton.interactable = false;

        pressAnyButtonText.text = ReInput.controllers.GetJoystick(controllerId).name;
        gamepadNameText.text = pressAnyButtonText.text;
        gamepadDetectionText.text = joystickDetected;

        RewiredManager.instance.SetNewController(player, ControllerType.Joystick, controllerId);

        yield return new WaitForSecondsRealtime(1f);

        gamepadDetectionPanel.SetActive(false);
        gamepadDetectionButton.SetActive(true);

        // GetControllerMap reads the controller just assigned, so it must run after
        // SetNewController.
        GetControllerMap();

        EnableSelectables(true);
        EnableKeyRebinderButtons(true, gamepadDetectionButton);

        // Cleared last so that DetectJoystick can start a new run.
        joystickDetectionCoroutine = null;
    }

    #endregion

    #region Event Methods

    private void OnStarted(InputMapper.StartedEventData data)
    {
        // Builds the localization key from the action name plus " +" or " -" for half-axis
        // bindings. For example, a positive binding of action "X" looks up "X +", while a Full
        // binding looks up "X".
        string actionName = data.inputMapper.mappingContext.actionName;
        AxisRange axisRange = data.inputMapper.mappingContext.actionRange;
        if (axisRange == AxisRange.Positive)
        {
            actionName += " +";
        }
        else if (axisRange == AxisRange.Negative)
        {
            actionName += " -";
        }

        actionText.text = LocalizationManager.instance.GetLocalizedText(actionName, LocalizedTextType.Generic);

        // Index 0 is keyboard, so the prompt asks for a key; joystick and mouse ask for a button.
        if (controllerTypeIndex == 0)
        {
            pressKeyText.text = pressKey;
        }
        else
        {
            pressKeyText.text = pressButton;
        }

        EnableSelectables(false);
        EnableKeyRebinderButtons(false);

        // Index 2 is mouse: for mouse the cancel button is hidden, and for other types it is
        // shown.
        if (controllerTypeIndex == 2)
            cancelRebindButton.gameObject.SetActive(false);
        else
            cancelRebindButton.gameObject.SetActive(true);

        rebindPanel.SetActive(true);
        cancelRebindButton.interactable = true;
    }
    private void OnInputMapped(InputMapper.InputMappedEventData data)
    {
        // Shows the captured element for half a second before EndMapping runs. Cancel is disabled
        // so it cannot interrupt that delay, and the mapper is stopped so no further input is
        // captured.
        StartCoroutine(RebindDelayCoroutine(data));

        cancelRebindButton.interactable = false;

        inputMapper.Stop();
    }
    private void OnConflictFound(InputMapper.ConflictFoundEventData data)
    {
        // A protected binding cannot be taken: the mapping is cancelled and the panel shows the
        // not-assignable message for one second. Otherwise the existing binding, which may belong
        // to another player, is replaced.
        if (data.isProtected)
        {
            data.responseCallback.Invoke(InputMapper.ConflictResponse.Cancel);
            pressKeyText.text = conflictNotAssignable;
            StartCoroutine(ConflictDelayCoroutine());
        }
        else
        {
            data.responseCallback.Invoke(InputMapper.ConflictResponse.Replace);
        }
    }

    /// <summary>
    /// Shared ending for success, conflict and cancel. It unlocks the menu, hides the panel, and
    /// reselects currentKeyRebinder, or a usable rebinder button if that is null or inactive.
    /// </summary>
    private void EndMapping()
    {
        EnableSelectables(true);

        rebindPanel.SetActive(false);
        EnableKeyRebinderButtons(true, currentKeyRebinder);
    }

    private IEnumerator RebindDelayCoroutine(InputMapper.InputMappedEventData data)
    {
        pressKeyText.text = data.actionElementMap.elementIdentifierName;

        yield return new WaitForSecondsRealtime(0.5f);

        EndMapping();
    }

    private IEnumerator ConflictDelayCoroutine()
    {
        yield return new WaitForSecondsRealtime(1);

        EndMapping();
    }

    /// <summary>
    /// Any controller change while this menu is subscribed closes it through the back button.
    /// </summary>
    private void OnChangeController()
    {
        ForceClose();
    }

    /// <summary>
    /// StopAllCoroutines does not clear joystickDetectionCoroutine, so it is nulled here by hand;
    /// otherwise DetectJoystick would never start again.
    /// </summary>
    private void ForceClose()
    {
        inputMapper.Stop();
        StopAllCoroutines();
        joystickDetectionCoroutine = null;
        backButton.interactable = true;
        backButton.onClick.Invoke();
    }

    #endregion
}
