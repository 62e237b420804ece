using UnityEngine;

public class PlayerWeaponManager : MonoBehaviour, IFixedUpdatable
{
    public BaseWeapon weapon; //single shot weapon
    public BaseWeapon overClockWeapon; //multi shot weapon used with overclock

    private OverClock overClock;
    private PlayerInput playerInput;

    private bool autoFire;

    public void Initialize(PlayerInput _playerInput, OverClock _overClock)
    {
        playerInput = _playerInput;
        overClock = _overClock;
        SetAutoFire();
    }

    public void SetAutoFire()
    {
        autoFire = SaveManager.instance.preferences.autoFire;
    }

    public void InitWeapons(Owner _owner)
    {
        weapon.Initialize(_owner);
        weapon.Enable();
        overClockWeapon.Initialize(_owner);
        overClockWeapon.Enable();
    }

    public void StopWeaponsImmediate()
    {
        weapon.StopShootImmediate();
        overClockWeapon.StopShootImmediate();
    }

    public void DoFixedUpdate()
    {
        // Activation needs the button plus a ready, inactive overclock, so holding the button does
        // not re-activate it.
        if (playerInput.overclock && !overClock.isActive && overClock.isReady)
        {
            //if player presses overclock button and overclock is not active and is ready
            overClock.Activate();
        }


        //check each player shoot input
        if (playerInput.touch || autoFire)
        {
            //if overclock is active, use the overclock weapon, else use the single shot weapon
            if (overClock.isActive)
            {
                overClockWeapon.Shoot();
                weapon.StopShoot();
            }
            else
            {
                weapon.Shoot();
                overClockWeapon.StopShoot();
            }
        }
        else
        {
            weapon.StopShoot();
            overClockWeapon.StopShoot();
        }
    }
}
