/*
 * Drives the ship's Rigidbody2D from PlayerInput each physics step, either steering toward the
 * mouse cursor or scaling the move axes, with a slowdown speed that also pauses the reactor
 * effect. It updates speedFactor from the ship's height. PlayerManager calls Initialize, Enable
 * and DoFixedUpdate.
 */
using UnityEngine;
using Rewired;

public class PlayerShipController : MonoBehaviour,
    IFixedUpdatable
{

    //------ Attributes
    #region Attributes
    #endregion


    //------ Parameters/Datas
    #region Parameters/Datas
    [HideInInspector] public Rigidbody2D rgdBody2D;

    [HideInInspector] public float speedFactor;
    #endregion


    //------ Referencies
    #region Referencies
    public PlayerCursor cursor;

    [SerializeField] float speedFast = 0;
    [SerializeField] float speedSlow = 0;
    [SerializeField] float maxSpeed = 0;

    [SerializeField] float levelSpeedFactor = 0;

    [SerializeField] float mouseSmooth = 0;
    [SerializeField] float slowMaxSpeedForMouse = 0;

    PlayerManager playerManager;
    #endregion


    //------ Actions
    #region Actions

    #endregion


    //------ Functions
    #region MonoBehaviour Functions

    public void Initialize(PlayerManager _playerManager)
    {
        rgdBody2D = GetComponent<Rigidbody2D>();
        playerManager = _playerManager;

        cursor.Initialize(playerManager);
    }

    public void Enable(bool enable)
    {
        // The cursor is shown only when this player has a mouse and the ship is being enabled.
        if (playerManager.playerInput.HasMouse())
        {
            if (enable)
                cursor.Enable(enable);
            else
                cursor.Enable(false);
        }
        else
            cursor.Enable(false);

    }

    public float GetMaxSpeed()
    {
        return maxSpeed;
    }
    #endregion

    public void DoFixedUpdate()
    {
        PCControls();

        //---- X Position modulation
        speedFactor = (rgdBody2D.position.y + 2) * levelSpeedFactor;
    }

    void PCControls()
    {
        if (playerManager.playerInput.HasMouse())
        {
            float maxSpeedModifier;

            if (playerManager.playerInput.slowdown)
            {
                maxSpeedModifier = slowMaxSpeedForMouse;
                playerManager.playerSkin.StopReactorEffect();
            }
            else
            {
                maxSpeedModifier = maxSpeed;
                playerManager.playerSkin.PlayReactorEffect();
            }

            // Velocity is the gap to the cursor times mouseSmooth, capped, e.g. gap (2, 0) with
            // mouseSmooth 5 gives (10, 0), clamped to (8, 0) if the cap is 8.
            rgdBody2D.velocity = Vector2.ClampMagnitude((cursor.GetPosition() - rgdBody2D.position) * mouseSmooth, maxSpeedModifier);
        }
        else
        {
            Vector2 input = playerManager.playerInput.move;

            if (playerManager.playerInput.slowdown)
            {
                input *= speedSlow;
                playerManager.playerSkin.StopReactorEffect();
            }
            else
            {
                input *= speedFast;
                playerManager.playerSkin.PlayReactorEffect();
            }

            // Caps the magnitude while keeping direction, e.g. input (1, 1) times speedFast 10 has
            // magnitude about 14.1, cut to maxSpeed if lower.
            float sMax = Mathf.Min(input.magnitude, maxSpeed);
            Vector2 sDeg = input.normalized * sMax;

            rgdBody2D.velocity = sDeg;
        }
    }
}
