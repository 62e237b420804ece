/*
 * Calls every weapon's Blast each time the mob has travelled shootOverDistance in local space.
 * Travel counts only while the mob is activated, not teleporting and, if it has a detector, with
 * the player in range. Breaking those conditions clears previouslyShooting, so the next valid step
 * restarts the measure from initialDistance.
 */
using UnityEngine;

public class MobWeaponManagerFireOverDistance : MobWeaponManagerBase, IFixedUpdatable {

    [SerializeField]
    private float shootOverDistance;

    [SerializeField]
    private float initialDistance;
    
    private float distance;
    private Vector3 previousPosition;

    private bool previouslyShooting;

    public override void Initialize(Mob m) {

        base.Initialize(m);
    }

    public override void Enable() {

        base.Enable();

        previouslyShooting = false;
    }

    public void DoFixedUpdate() {
        
        if (mob.isActivated && !mob.isteleporting) {

            if (mob.mobPlayerDetector != null) {

                if (mob.mobPlayerDetector.inRange) {

                    ShootOverDistance();

                } else {

                    previouslyShooting = false;
                }

            } else {

                ShootOverDistance();
            }

        } else {

            previouslyShooting = false;
        }
    }

    private void ShootOverDistance() {

        if (!previouslyShooting) {

            previouslyShooting = true;

            previousPosition = mob.trsf.localPosition;

            // initialDistance is a head start: with shootOverDistance 3 and initialDistance 2, the
            // first blast comes after 1 unit of travel and later ones every 3.
            distance = initialDistance;

        } else {

            var currentPosition = mob.trsf.localPosition;
            
            distance += (currentPosition - previousPosition).magnitude;

            previousPosition = currentPosition;

            if (distance >= shootOverDistance) {

                distance = 0f;

                if (mob.isInBounds) {
                    
                    for (int i = 0; i < count; i++) {
                        
                        weapons[i].Blast();
                    }
                }
            }
        }
    }
}
