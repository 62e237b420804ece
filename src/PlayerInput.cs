/*
 * Reads one Rewired player's buttons and movement axes every unpaused frame into public fields
 * that the ship, weapon and cursor code poll instead of querying Rewired themselves. Initialize
 * resolves the player, the action IDs and the cursor once, and leaves the component disabled.
 * Enable(true) turns polling on and clears all button state first.
 */
using Rewired;
using UnityEngine;

public class PlayerInput : MonoBehaviour
{

    //------ Attributes
    [SerializeField] float doubleTapDelay = 0;
    [SerializeField] bool smoothMove = false;
    #region Attributes

    #endregion


    //------ Parameters/Datas
    #region Parameters/Datas
    public bool touch;
    public bool onTouch;
    public bool touch2;
    public bool onTouch2;
    public bool overclock;

    public Vector2 move;

    public bool slowdown;
    #endregion


    //------ Referencies
    PlayerCursor cursor;
    #region Referencies
    #endregion


    //------ Actions
    #region Actions

    #endregion


    //------ Functions
    #region MonoBehaviour Functions
    Rewired.Player rewiredPlayer;
    int moveHorizontalID;
    int moveVerticalID;

    int shootID;
    int switchID;
    int overclockID;
    int slowdownID;

    bool touched;
    bool touched2;

    public void Initialize(int _playerIndex)
    {
        // Action IDs are resolved by name once, so the per-frame reads in PCInput only pass
        // integers.
        rewiredPlayer = ReInput.players.GetPlayer(_playerIndex);

        moveHorizontalID = ReInput.mapping.GetActionId("moveHorizontal");
        moveVerticalID = ReInput.mapping.GetActionId("moveVertical");

        shootID = ReInput.mapping.GetActionId("shoot");
        switchID = ReInput.mapping.GetActionId("switch");
        overclockID = ReInput.mapping.GetActionId("overclock");
        slowdownID = ReInput.mapping.GetActionId("slowdown");

        cursor = GameManager.instance.playersManager.players[_playerIndex].playerShipController.cursor;

        // Starting disabled keeps Update from polling before the owner calls Enable(true).
        enabled = false;
    }

    public void Enable(bool enable)
    {
        enabled = enable;

        if (!enable) return;

        touch = false;
        onTouch = false;
        touch2 = false;
        onTouch2 = false;
        overclock = false;
        slowdown = false;


        // Clearing the previous-frame flags means a button already held when input is re-enabled
        // counts as a new press on the first polled frame.
        touched = false;
        touched2 = false;
}

    private void Update()
    {
        // While paused the public fields keep their last values, including any onTouch that was
        // true.
        if (GameManager.instance.gamePaused) return;

        PCInput();
    }

    private void PCInput()
    {
        //---- Touch Button
        touch = rewiredPlayer.GetButton(shootID);
        // onTouch is a rising edge. It is true only in the frame where shoot goes from up to down,
        // so a press held for three frames gives true, false, false.
        if (touch != touched && touch) onTouch = true;
        else onTouch = false;
        touched = touch;

        //---- Touch2 Button
        touch2 = rewiredPlayer.GetButton(switchID);
        if (touch2 != touched2 && touch2) onTouch2 = true;
        else onTouch2 = false;
        touched2 = touch2;

        //---- Overclock Button
        overclock = rewiredPlayer.GetButton(overclockID);

        slowdown = rewiredPlayer.GetButton(slowdownID);

        //---- Cursor
        move = rewiredPlayer.GetAxis2D(moveHorizontalID, moveVerticalID);

        // The cursor is only driven when this player has a mouse; gamepad players steer through
        // move alone.
        if (HasMouse())
            cursor.CursorUpdate();
    }

    public bool HasMouse()
    {
        return rewiredPlayer.controllers.hasMouse;
    }

    #endregion
}
