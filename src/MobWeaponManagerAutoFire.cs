/*
 * Fires every weapon each physics step while the mob is in bounds, activated and not teleporting.
 * With a player detector, firing also needs the player in range, and leaving range cancels and
 * resets any wait-before-shoot delay. Without a detector the mob fires whenever canShoot is set.
 */
using UnityEngine;

public class MobWeaponManagerAutoFire : MobWeaponManagerBase, IFixedUpdatable {

	public void DoFixedUpdate() {
		
		if (mob.isInBounds && mob.isActivated && !mob.isteleporting) {

			if (mob.mobPlayerDetector != null) {

				if (mob.mobPlayerDetector.inRange) {

                    if (canShoot) {

                        Shoot();

                    } else {

                        // Restarts a delay that losing range cancelled; the null check keeps only
                        // one running.
                        if (mob.data.waitBeforeShoot > 0f && waitBeforeShootCoroutine == null) {

                            waitBeforeShootCoroutine = StartCoroutine(WaitBeforeShootCoroutine());
                        }
                    }

                } else {
                    
		        	if (mob.data.waitBeforeShoot > 0f) {
		        		
                        canShoot = false;

                        if (waitBeforeShootCoroutine != null) {

                            StopCoroutine(waitBeforeShootCoroutine);
                            waitBeforeShootCoroutine = null;
                        }
		        	}

		        	StopShoot();
                }

		    } else {
		    	
                if (canShoot) {
                    
                    Shoot();
                }
            }

        } else {
    		StopShoot();
    	}
    }
}
