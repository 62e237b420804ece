/*
 * Turns directional input into a submit on the attached Button, so an arrow of a
 * HorizontalSelector can fire without a pointer. With playerIndex 0 to 3 it listens to that
 * Rewired player's moveVertical or moveHorizontal axis and fires once per push, latching clicked
 * until the axis goes inactive. Any other index listens to the UIInput.OnDirection event instead.
 * AddEvents and RemoveEvents are paired through eventsAdded and follow OnEnable and OnDisable, and
 * SetPlayer swaps the input source by removing, switching and re-adding.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/* USE:
 * - Make sure to attach one or more DirectionButtons to a HorizontalSelector component
 * - Add the DirectionButton component to a GameObject with a Button component
 * - Set the initial Direction
*/

public class DirectionButton : MonoBehaviour {

    /// <summary>
    /// Values 0 to 3 select a Rewired player; anything else, including the default -1, means the
    /// shared UIInput direction event is used.
    /// </summary>
    [SerializeField]
    private int playerIndex = -1;

    [SerializeField]
    private UIInputDirection uiInputDirection;

    private Button button;

    private Rewired.Player rewiredPlayer;

    /// <summary>
    /// Latch set by Execute and cleared by an axis-inactive event, so holding a stick gives one
    /// submit rather than one per frame.
    /// </summary>
    private bool clicked;
    private bool asPlayer;

    /// <summary>
    /// Tag on another selected object that makes the UIInput path ignore directions while that
    /// object has focus.
    /// </summary>
    private readonly string blockDirectionButton = "BlockDirectionButton";

    /// <summary>
    /// Records whether delegates are attached, which makes two AddEvents or two RemoveEvents calls
    /// in a row harmless.
    /// </summary>
    private bool eventsAdded;


    private void Awake()
	{
        this.button = this.GetComponent<Button>();

        this.eventsAdded = false;

        if (this.playerIndex < 0 || this.playerIndex > 3)
        {
            this.asPlayer = false;
        }
        else
        {
            this.asPlayer = true;
        }

        if (this.asPlayer)
        {
            // Runs only for a valid index, so rewiredPlayer stays null in UIInput mode.
            this.rewiredPlayer = RewiredManager.instance.rewiredPlayers[this.playerIndex];
        }
    }


    private void OnEnable()
    {
        this.AddEvents();

        this.clicked = false;
    }

	private void OnDisable()
	{
        this.RemoveEvents();
    }



    #region TO USE EXTERNALLY

    public void SetButtonInteractable(bool interactable)
    {
        this.button.interactable = interactable;
    }

    private void AddEvents()
    {
        // Stops a second subscription, for example when SetPlayer has already added events before
        // OnEnable calls AddEvents.
        if (this.eventsAdded)
        {
            return;
        }

        if (this.asPlayer)
        {
            if (this.uiInputDirection == UIInputDirection.down || this.uiInputDirection == UIInputDirection.up)
            {
                // Both events are needed: the active event fires the button, and the inactive
                // event resets the clicked latch.
                this.rewiredPlayer.AddInputEventDelegate(this.OnVerticalActive, Rewired.UpdateLoopType.Update, Rewired.InputActionEventType.AxisActive, "moveVertical");
                this.rewiredPlayer.AddInputEventDelegate(this.OnVerticalInactive, Rewired.UpdateLoopType.Update, Rewired.InputActionEventType.AxisInactive, "moveVertical");
            }
            else if (this.uiInputDirection == UIInputDirection.left || this.uiInputDirection == UIInputDirection.right)
            {
                this.rewiredPlayer.AddInputEventDelegate(this.OnHorizontalActive, Rewired.UpdateLoopType.Update, Rewired.InputActionEventType.AxisActive, "moveHorizontal");
                this.rewiredPlayer.AddInputEventDelegate(this.OnHorizontalInactive, Rewired.UpdateLoopType.Update, Rewired.InputActionEventType.AxisInactive, "moveHorizontal");
            }
        }
        else
        {
            UIInput.OnDirection += this.OnDirection;
        }

        this.eventsAdded = true;
    }

    private void RemoveEvents()
    {
        if (!this.eventsAdded)
        {
            return;
        }

        // Removal reads the current asPlayer and uiInputDirection, so these must still match the
        // values AddEvents used.
        if (this.asPlayer)
        {
            if (this.uiInputDirection == UIInputDirection.down || this.uiInputDirection == UIInputDirection.up)
            {
                this.rewiredPlayer.RemoveInputEventDelegate(this.OnVerticalActive);
                this.rewiredPlayer.RemoveInputEventDelegate(this.OnVerticalInactive);
            }
            else if (this.uiInputDirection == UIInputDirection.left || this.uiInputDirection == UIInputDirection.right)
            {
                this.rewiredPlayer.RemoveInputEventDelegate(this.OnHorizontalActive);
                this.rewiredPlayer.RemoveInputEventDelegate(this.OnHorizontalInactive);
            }
        }
        else
        {
            UIInput.OnDirection -= this.OnDirection;
        }

        this.eventsAdded = false;
    }

    public void SetPlayer(int index)
    {
        // Must run before asPlayer and rewiredPlayer change, so the old delegates come off the old
        // source.
        this.RemoveEvents();
        if (index < 0 || index > 3)
        {
            this.asPlayer = false;
        }
        else
        {
            this.asPlayer = true;
            this.rewiredPlayer = RewiredManager.instance.rewiredPlayers[index];
        }
        
        // Subscribes even while the component is disabled; OnEnable then skips because of
        // eventsAdded, and OnDisable detaches.
        this.AddEvents();
    }

    #endregion


    #region NO PLAYER

    private void OnDirection(UIInputDirection _uiInputDirection)
    {
        if (!this.button.IsInteractable())
        {
            return;
        }

        GameObject currentSelectedGameObject = EventSystem.current.currentSelectedGameObject;
        // Nothing selected, or this button selected, lets the direction through; only a different
        // selected object tagged BlockDirectionButton blocks it.
        if (currentSelectedGameObject != null && currentSelectedGameObject != this.gameObject && currentSelectedGameObject.CompareTag(this.blockDirectionButton))
        {
            return;
        }

        if (this.uiInputDirection == _uiInputDirection)
        {
            this.Execute();
        }
    }

    private void Execute()
    {
        PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
        // Sends a submit through the EventSystem instead of calling onClick directly, so the
        // Button's own submit handling runs, including its pressed transition.
        ExecuteEvents.Execute(this.button.gameObject, pointerEventData, ExecuteEvents.submitHandler);
        this.clicked = true;
    }

    #endregion


    #region PLAYER

    private void OnVerticalActive(Rewired.InputActionEventData data)
    {
        // Ignored while the player's controllers include a mouse, which leaves pointer clicks to
        // drive the button.
        if (this.rewiredPlayer.controllers.hasMouse)
        {
            return;
        }

        if (!this.button.IsInteractable())
        {
            return;
        }

        // Axis-active events repeat while the stick is held; this latch keeps it to one submit per
        // push.
        if (this.clicked)
        {
            return;
        }

        if (this.uiInputDirection == UIInputDirection.up)
        {
            // A positive axis means up: a stick at 0.7 fires an up button, and -0.7 is left to the
            // down button.
            if (data.GetAxis() > 0)
            {
                this.Execute();
            }
        }
        else if (this.uiInputDirection == UIInputDirection.down)
        {
            if (data.GetAxis() < 0)
            {
                this.Execute();
            }
        }
    }

    private void OnVerticalInactive(Rewired.InputActionEventData data)
    {
        if (this.rewiredPlayer.controllers.hasMouse)
        {
            return;
        }

        if (!this.button.IsInteractable())
        {
            return;
        }

        // Release re-arms the button only while it is interactable; otherwise clicked stays set
        // until a later release or OnEnable.
        this.clicked = false;
    }

    private void OnHorizontalActive(Rewired.InputActionEventData data)
    {
        if (this.rewiredPlayer.controllers.hasMouse)
        {
            return;
        }

        if (!this.button.IsInteractable())
        {
            return;
        }

        if (this.clicked)
        {
            return;
        }

        if (this.uiInputDirection == UIInputDirection.right)
        {
            // A positive axis is right and a negative one is left, the same as in the vertical
            // case.
            if (data.GetAxis() > 0)
            {
                this.Execute();
            }
        }
        else if (this.uiInputDirection == UIInputDirection.left)
        {
            if (data.GetAxis() < 0)
            {
                this.Execute();
            }
        }
    }

    private void OnHorizontalInactive(Rewired.InputActionEventData data)
    {
        if (this.rewiredPlayer.controllers.hasMouse)
        {
            return;
        }

        if (!this.button.IsInteractable())
        {
            return;
        }

        this.clicked = false;
    }

    #endregion
}
