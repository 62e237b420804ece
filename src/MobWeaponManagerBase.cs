/*
 * Owns the mob's weapons and cannon movements. Initialize sets them up with Owner.none. Enable
 * enables them and arms canShoot either at once or after waitBeforeShoot. Shoot and the stop
 * methods pass each call to every weapon, while subclasses decide when to call Shoot.
 */
using UnityEngine;
using System.Collections;

public class MobWeaponManagerBase : MobComponent {

    [SerializeField]
    protected BaseWeapon[] weapons;

    protected int count;
    protected bool canShoot;
    
    protected MobCannonMovement[] mobCannonMovements;

    protected Coroutine waitBeforeShootCoroutine;

    public override void Initialize(Mob m) {

        base.Initialize(m);

		count = weapons.Length;

		for (int i = 0; i < weapons.Length; i++) {

            weapons[i].Initialize(Owner.none);
		}

        mobCannonMovements = GetComponentsInChildren<MobCannonMovement>();

        for (int i = 0; i < mobCannonMovements.Length; i++) {

            mobCannonMovements[i].Initialize();
        }
    }

    public override void Enable() {

		for (int i = 0; i < weapons.Length; i++) {
			weapons[i].Enable();
		}

        for (int i = 0; i < mobCannonMovements.Length; i++) {

            mobCannonMovements[i].Enable();
        }

        if (mob.data.waitBeforeShoot > 0f) {

            canShoot = false;

            // Stops any earlier delay so that re-enabling never leaves two delays racing to set
            // canShoot.
            if (waitBeforeShootCoroutine != null) {
                StopCoroutine(waitBeforeShootCoroutine);
            }

            waitBeforeShootCoroutine = StartCoroutine(WaitBeforeShootCoroutine());
        } else {
            canShoot = true;
        }
	}

    public override void Disable() {

        StopShootImmediate();

        base.Disable();
    }

	public void Shoot() {

		for (int i = 0; i < count; i++) {
			weapons[i].Shoot();
		}
	}

	public void StopShoot() {

		for (int i = 0; i < count; i++) {
			weapons[i].StopShoot();
		}
	}

	public void StopShootImmediate() {

		for (int i = 0; i < count; i++) {
			weapons[i].StopShootImmediate();
		}
	}

    public bool IsAnyWeaponBlasting() {
        
        for (int i = 0; i < count; i++) {
            if (weapons[i].isBlasting) {
                return true;
            }
        }

        return false;
    }

    protected IEnumerator WaitBeforeShootCoroutine() {
        
        // The delay starts only once the mob is both activated and in bounds: with waitBeforeShoot
        // 1.5, the first shot comes 1.5 s after both hold.
        while (!mob.isActivated || !mob.isInBounds) { yield return null; }

        yield return new WaitForSeconds(mob.data.waitBeforeShoot);

        canShoot = true;

        // Cleared so subclasses can tell the delay has ended and start a new one.
        waitBeforeShootCoroutine = null;
    }
}
