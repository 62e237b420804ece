/*
 * Player detector that also rejects any target more than halfSightAngle degrees from the mob's up
 * axis, giving a sight cone twice that wide. sqrRange is still updated for rejected targets.
 */
using UnityEngine;

public class MobPlayerDetectorLimitedAngle : MobPlayerDetector, IFixedUpdatable {

    [SerializeField]
    private float halfSightAngle = 90f;
	
    protected override void CheckIfInRange(Vector3 position) {
		
		if (target == null)	{
			
			inRange = false;
			sqrRange = float.MaxValue;
			return;
		}

		towardTarget = target.trsf.localPosition - position;
		sqrRange = towardTarget.sqrMagnitude;

        if (Vector3.Angle(mob.trsf.up, towardTarget) > halfSightAngle) {
            inRange = false;
            return;
        }

		if (rangeSquared < 0f) {
			
			inRange = true;
			
		} else {
			
			if (sqrRange < rangeSquared) {
				inRange = true;
				
			} else {
				inRange = false;
				
			}
		}
	}
}
