/*
 * Scene-wide input hub over Rewired's system player: each frame it raises static events for pause,
 * cancel and one-shot directions. While in menus it also tracks whether the mouse or another
 * controller was used last, showing or hiding the cursor and restoring the saved selection.
 * EnterMenu switches between menu mode, with the cursor set by device and the EventSystem input
 * module on, and gameplay mode, with the cursor hidden and locked and the module off. Static
 * fields expose this state to other scripts; OnEnableGraphicRaycasters carries no argument, so its
 * new state is only available through mouseIsActive, which is set just before it fires.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Rewired;

public class UIInput : MonoBehaviour
{
    //PUBLIC
    public static UIInput instance = null;
    /// <summary>
    /// Last selected UI object not tagged DontSaveSelectable; reselected when input switches from
    /// mouse to controller.
    /// </summary>
    public static GameObject lastSelectedGameObject = null;
    public static bool mouseWasActive = false;
    public static bool mouseIsActive = false;
    public delegate void CancelEvent();
    public static event CancelEvent OnCancel;
    public delegate void PauseEvent();
    public static event PauseEvent OnPause;
    public delegate void DirectionEvent (UIInputDirection uiInputDirection);
    public static event DirectionEvent OnDirection;
    public delegate void CurrentControllerChangeEvent(bool _isMouse);
    public static event CurrentControllerChangeEvent OnCurrentControllerChange;
    public delegate void EnableGraphicRaycastersEvent();
    public static event EnableGraphicRaycastersEvent OnEnableGraphicRaycasters;

    //PROTECTED

    //PRIVATE
    private readonly string dontSaveSelectable = "DontSaveSelectable";

    private bool inMenus = false;
    /// <summary>
    /// Latch so a held direction fires once until both axes return within plus or minus 0.5.
    /// </summary>
    private bool directionPressed = false;

    private int pauseID = 0;
    private int pauseStartID = 0;
    private int UICancelID = 0;
    private int UIVerticalID = 0;
    private int UIHorizontalID = 0;

    //=================================================================================================================================
    //INITIALISE
    //=================================================================================================================================
    // INIT START
    private void Start()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            // A second instance logs and stops before looking up ids or calling EnterMenu.
            Debug.LogWarning("There are 2 UIInput in the scene!");
            return;
        }

        pauseID = ReInput.mapping.GetActionId("Pause");
        pauseStartID = ReInput.mapping.GetActionId("PauseStart");
        UICancelID = ReInput.mapping.GetActionId("UICancel");
        UIVerticalID = ReInput.mapping.GetActionId("UIVertical");
        UIHorizontalID = ReInput.mapping.GetActionId("UIHorizontal");

        inMenus = false;

        // Starts in gameplay mode: cursor hidden and locked, input module off.
        EnterMenu(inMenus);
    }

    //=================================================================================================================================
    //Event
    //=================================================================================================================================
    // Event START
    // Method for when we want to change screen
    public void EnterMenu(bool enter)
    {
        inMenus = enter;

        if (enter)
        {
            // Records the device at menu entry so GetCurrentController only reacts to later
            // changes.
            mouseWasActive = IsMouseUsed();

            if (mouseWasActive)
            {
                // Mouse users get a visible, unlocked cursor; other devices get it hidden but
                // still unlocked.
                SetCursorStat(true, false);
            }
            else
            {
                SetCursorStat(false, false);
            }

            directionPressed = false;

            if(UnityEngine.EventSystems.EventSystem.current.currentInputModule != null)
            {
                UnityEngine.EventSystems.EventSystem.current.currentInputModule.enabled = true;
            }
        }
        else
        {
            // Leaving menus hides and locks the cursor, and disabling the module stops EventSystem
            // navigation.
            SetCursorStat(false, true);

            if (UnityEngine.EventSystems.EventSystem.current.currentInputModule != null)
            {
                UnityEngine.EventSystems.EventSystem.current.currentInputModule.enabled = false;
            }
        }
    }

    private void SetCursorStat(bool visible, bool locked)
    {
        // The raycaster flag always follows cursor visibility.
        EnableGraphicsRaycasters(visible);

        Cursor.visible = visible;

        if (locked)
        {
            Cursor.lockState = CursorLockMode.Locked;
        }
        else
        {
            Cursor.lockState = CursorLockMode.None;
        }
    }

    //Look for player inputs
    private void Update()
    {
        // Pause is polled only when someone listens: the Pause action works everywhere, PauseStart
        // only outside menus, and the else-if means one frame invokes at most once.
        if (OnPause != null)
        {
            if (ReInput.players.SystemPlayer.GetButtonDown(pauseID))
            {
                OnPause.Invoke();
            }
            else if (!inMenus)
            {
                if (ReInput.players.SystemPlayer.GetButtonDown(pauseStartID))
                {
                    OnPause.Invoke();
                }
            }
        }

        // Device detection runs before the selection is saved and before cancel and direction are
        // read.
        if(inMenus)
        {
            GetCurrentController();
            GetLastSelectedGameObject();


            if(OnCancel != null && ReInput.players.SystemPlayer.GetButtonDown(UICancelID))
            {
                OnCancel.Invoke();
            }

            GetDirection();
        }
    }

    private void GetDirection()
    {
        // With no listeners, directionPressed is left unchanged.
        if (OnDirection != null)
        {
            float f = ReInput.players.SystemPlayer.GetAxis(UIVerticalID);

            // Vertical wins over horizontal; each branch fires once, then returns to keep the
            // latch set while that axis stays past 0.5.
            if (f > 0.5f)
            {
                if(!directionPressed)
                {
                    OnDirection.Invoke(UIInputDirection.up);

                    directionPressed = true;
                }
                return;
            }
            else if (f < -0.5f)
            {
                if (!directionPressed)
                {
                    OnDirection.Invoke(UIInputDirection.down);

                    directionPressed = true;
                }
                return;
            }

            f = ReInput.players.SystemPlayer.GetAxis(UIHorizontalID);

            if (f > 0.5f)
            {
                if (!directionPressed)
                {
                    OnDirection.Invoke(UIInputDirection.right);

                    directionPressed = true;
                }
                return;
            }
            else if (f < -0.5f)
            {
                if (!directionPressed)
                {
                    OnDirection.Invoke(UIInputDirection.left);

                    directionPressed = true;
                }
                return;
            }

            // Reached only with both axes within plus or minus 0.5; a stick at 0.7 up fires once,
            // eased to 0.3 resets, back to 0.7 fires again, but swinging straight from up to right
            // without passing centre fires nothing.
            directionPressed = false;
        }
               
    }
    
    //  IsMouseUsed
    private bool IsMouseUsed()
    {
        // True when Rewired's last active controller of any kind is the mouse.
        return ReInput.controllers.GetLastActiveController().type == ControllerType.Mouse;
    }

    //Detect when player is using mouse or controller
    private void GetCurrentController()
    {
        bool b = IsMouseUsed();

        // Acts only when the device differs from mouseWasActive, so listeners are told once per
        // switch.
        if(b && !mouseWasActive)
        {
            SetCursorStat(true, false);

            if (OnCurrentControllerChange != null)
            {
                OnCurrentControllerChange.Invoke(true);
            }
        }
        else if (!b && mouseWasActive)
        {
            SetCursorStat(false, false);

            // Restores the last saved selection so controller navigation resumes where it left
            // off.
            UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(lastSelectedGameObject);

            if (OnCurrentControllerChange != null)
            {
                OnCurrentControllerChange.Invoke(false);
            }
        }

        mouseWasActive = IsMouseUsed();
    }

    private void GetLastSelectedGameObject()
    {
        GameObject newGameObject = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
                
        // Ignores nothing selected, an unchanged selection and objects tagged DontSaveSelectable.
        if(newGameObject != null && newGameObject != lastSelectedGameObject && !newGameObject.CompareTag(dontSaveSelectable))
        {
            lastSelectedGameObject = newGameObject;
        }
    }

    //call this method when a controller is disconnected
    public void ControllerDisconnected()
    {
        // Outside menus a disconnect invokes the pause listeners; inside menus it does nothing.
        if (!inMenus)
        {
            if (OnPause != null)
            {
                OnPause.Invoke();
            }
        }
    }

    //  EnableGraphicsRaycasters
    private void EnableGraphicsRaycasters(bool enable)
    {
        // Set before the event fires so listeners read the new value.
        mouseIsActive = enable;

        if (OnEnableGraphicRaycasters != null)
        {
            OnEnableGraphicRaycasters.Invoke();
        }
    }

    // Event END
}
