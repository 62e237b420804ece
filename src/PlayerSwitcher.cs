/*
 * Moves a player between two layers of the level. A switch starts a coroutine that ramps a screen
 * flash and a post-process value up over switchInDuration in fixed steps. It then checks the
 * destination for colliders, and if the spot is clear it moves the player and swaps the two
 * cameras' positions. Finally it ramps the effect back down. While the effect ramps up, a
 * projectile catcher is enabled, and its hits become overclock and feedback after the move is
 * tried. The switchCoroutine flag keeps runs from overlapping, and Initialize must run first
 * because it caches the cameras, input and post-process that the other methods use.
 */
using System.Collections;
using UnityEngine;

public class PlayerSwitcher : MonoBehaviour, IUpdatable
{
    public delegate void SwitchEvent(int playerIndex, bool switchStat);

    /// <summary>
    /// Raised after each completed move with the player index and the new switchStat; being static,
    /// it reports every player's switches to every subscriber.
    /// </summary>
    public static event SwitchEvent OnSwitch;

    /// <summary>
    /// Added to a layer position so each camera sits 10 units back along Z from its layer.
    /// </summary>
    public static Vector3 cameraOffset = new Vector3(0, 0, -10);

    public SwitchProjectilesCatcher switchProjectilesCatcher;

    [SerializeField] private float switchInDuration;
    [SerializeField] private float switchOutDuration;

    [SerializeField] private ParticleSystemController switchFX;
    [SerializeField] private float flashIntensity;
    [SerializeField] private SoundData switchSound;
    [SerializeField] private SoundData switchDeniedSound;

    private PlayerInput playerInput;

    private Transform firstCameraTrsf, secondCameraTrsf;

    private PlayerManager playerManager;

    private SwitchPostProcess switchPostProcess;

    private PlayerSkinMovement playerSkinMovement;

    /// <summary>
    /// True from Switch until the coroutine finishes or StopSwitch cancels it; IsSwitching reports
    /// it.
    /// </summary>
    private bool switchCoroutine;

    private WaitForFixedUpdate waitForFixedUpdate; 

    public void Initialize(PlayerManager _playerManager)
    {
        switchProjectilesCatcher.Initialize(_playerManager);

        playerManager = _playerManager;

        PlayerCamera myCamera = GameManager.instance.cameraManager.playerCameras[playerManager.playerIndex];

        switchPostProcess = myCamera.switchPostProcess;

        firstCameraTrsf = myCamera.firstCamera.transform;
        secondCameraTrsf = myCamera.secondCamera.transform;

        playerInput = playerManager.playerInput;

        playerSkinMovement = playerManager.playerSkinMovement;

        waitForFixedUpdate = new WaitForFixedUpdate();
    }

    public void Enable()
    {
        //make sure that nothing is left in the projectile catcher
        switchProjectilesCatcher.ResetAbsorbedBullets();
    }

    public void DoUpdate()
    {
        // Polled every update; presses made while a switch is running are ignored by Switch.
        if (playerInput.onTouch2)
        {
            Switch();
        }
    }

    public void Switch()
    {
        if (!switchCoroutine)
        {
            switchCoroutine = true;
            StartCoroutine(SwitchCoroutine());
        }
    }

    /// <summary>
    /// Moves at once, with no flash, sound, catcher or overlap check.
    /// </summary>
    public void ForceSwitch()
    {
        DoSwitch();
    }

    /// <summary>
    /// Stopping the coroutine would leave the flash, post-process and catcher partway through their
    /// ramps, so each is put back to rest here. StopAllCoroutines also stops any other coroutine on
    /// this component. Does nothing when no switch is running.
    /// </summary>
    public void StopSwitch()
    {
        if (switchCoroutine)
        {
            StopAllCoroutines();
            switchCoroutine = false;
            playerManager.playerUI.ApplyFlashColor(new Color(0,0,0,1));
            switchPostProcess.switchValue = 0;
            playerManager.playerUI.EnableFlash(false);
            switchPostProcess.enabled = false;
            switchProjectilesCatcher.Disable();
        }
    }

    public bool IsSwitching()
    {
        return switchCoroutine;
    }

    public void PlaySwitchSound()
    {
        SoundPlayer.instance.PlaySound(switchSound);
    }

    #region IEnumerators
    private IEnumerator SwitchCoroutine()
    {
        playerManager.playerUI.EnableFlash(true);

        // The post-process is only turned on when preferences allow it, but switchValue is written
        // either way.
        if (SaveManager.instance.preferences.postProcess)
        {
            switchPostProcess.enabled = true;
        }

        switchFX.Play();

        playerSkinMovement.DoABarrelRoll();

        switchProjectilesCatcher.Enable();

        float value = 0;


        while (value < 1)
        {
            float flashFloat = value * flashIntensity;

            playerManager.playerUI.ApplyFlashColor(new Color(flashFloat, flashFloat, flashFloat, 1));

            switchPostProcess.switchValue = value;

            // The ramp-up uses fixed timesteps: with switchInDuration 0.2 and fixedDeltaTime 0.02
            // it runs about 10 steps and writes 0, 0.1 … 0.9.
            value += Time.fixedDeltaTime / switchInDuration;

            yield return waitForFixedUpdate;
        }

        
        // The catcher closes before the move is decided, so no hit is counted after that point.
        switchProjectilesCatcher.Disable();

        bool blocked = true;

        // A blocked switch still pays out overclock and feedback for absorbed hits; only the move
        // and the sound differ.
        if (!CheckOverlap())
        {
            DoSwitch();
            blocked = false;
            SoundPlayer.instance.PlaySound(switchSound);
        }
        else
        {
            SoundPlayer.instance.PlaySound(switchDeniedSound);
        }
        
        switchProjectilesCatcher.GiveOverClock();

        switchProjectilesCatcher.PlayFeedBack();

        value = 1;

        // The ramp-down uses frame time instead of fixed steps, and a denied switch fades in red
        // instead of white.
        while (value > 0)
        {
            float flashFloat = value * flashIntensity;
            
            if (blocked)
            {
                playerManager.playerUI.ApplyFlashColor(new Color(flashFloat, 0, 0, 1));
            }
            else
            {
                playerManager.playerUI.ApplyFlashColor(new Color(flashFloat, flashFloat, flashFloat, 1));
            }
            
            switchPostProcess.switchValue = value;
            value -= Time.deltaTime / switchOutDuration;

            yield return null;
        }

        // The loop exits without writing the final zero, so the resting values are set here.
        playerManager.playerUI.ApplyFlashColor(new Color(0, 0, 0, 1));

        switchPostProcess.switchValue = 0;

        playerManager.playerUI.EnableFlash(false);

        switchPostProcess.enabled = false;
        
        switchCoroutine = false;
    }
    #endregion

    /// <summary>
    /// A switchStat of true means the player was moved by subtracting layersDistance, and switching
    /// off adds it back. The two cameras swap layer positions each time. With a mouse, the cursor
    /// moves by the same offset so it stays with the ship.
    /// </summary>
    private void DoSwitch()
    {
        if (playerManager.switchStat)
        {
            //switch off
            playerManager.switchStat = false;

            firstCameraTrsf.localPosition = LevelManager.layer2Position + cameraOffset;
            secondCameraTrsf.localPosition = LevelManager.layer1Position + cameraOffset;

            Vector3 position = playerManager.trsf.localPosition + LevelManager.layersDistance;

            playerManager.trsf.localPosition = position;

            if (playerManager.playerInput.HasMouse())
            {
                playerManager.playerShipController.cursor.OnSwitch(LevelManager.layersDistance);
            }
        }
        else
        {
            //switch on
            playerManager.switchStat = true;

            firstCameraTrsf.localPosition = LevelManager.layer1Position + cameraOffset;
            secondCameraTrsf.localPosition = LevelManager.layer2Position + cameraOffset;

            Vector3 position = playerManager.trsf.localPosition - LevelManager.layersDistance;

            playerManager.trsf.localPosition = position;

            if (playerManager.playerInput.HasMouse())
            {
                playerManager.playerShipController.cursor.OnSwitch(-LevelManager.layersDistance);
            }
        }

        if (OnSwitch != null)
            OnSwitch(playerManager.playerIndex, playerManager.switchStat);
    }

    private bool CheckOverlap()
    {
        Collider2D overlap;

        // Probes the exact point DoSwitch would move to, with a radius 0.05 smaller than the
        // collider, so a collider that only grazes the edge does not block the switch.
        if (playerManager.switchStat)
        {
            //switch off
            overlap = Physics2D.OverlapCircle(playerManager.trsf.localPosition + LevelManager.layersDistance, playerManager.circleCollider2D.radius - 0.05f, playerManager.collisionLayerMask);
        }
        else
        {
            //switch on
            overlap = Physics2D.OverlapCircle(playerManager.trsf.localPosition - LevelManager.layersDistance, playerManager.circleCollider2D.radius - 0.05f, playerManager.collisionLayerMask);  
        }


        if (overlap != null)
        {
            return true;
        }

        return false;
    }
}
