/*
 * Tracks the player that the target finder picks for this mob, records whether that player is
 * within detection range, and optionally turns the mob's look transform toward them. Enable resets
 * the look state to a start direction, taken either once at initialize or at each enable. Each
 * physics step, while the mob is in bounds, it refreshes the target and range. Once the mob is
 * activated it also steers the look direction. Movement and weapon components read inRange,
 * sqrRange and lookDirection.
 */
using UnityEngine;

public class MobPlayerDetector : MobComponent, IFixedUpdatable {

    [SerializeField]
    protected bool setUpVector;

    [SerializeField]
    protected bool initializeStartDirectionOnEnable;

	[HideInInspector]
    public bool inRange;
    [HideInInspector]
    public float sqrRange;

    [HideInInspector]
    public Vector3 lookDirection;

    protected Vector3 towardTarget;
    protected Vector3 oldDirection;
    protected Vector3 startDirection;

    protected TargetFinder targetFinder;
    protected PlayerManager target;

	protected float rangeSquared;

    /// <summary>
    /// World z axis, passed as the up hint to LookRotation when the mob faces along its forward
    /// axis.
    /// </summary>
    protected static Vector3 upLookRotation = new Vector3(0f, 0f, 1f);

    public override void Initialize(Mob m) {

        base.Initialize(m);
		
        if (!initializeStartDirectionOnEnable && mob.data.setDirectionTowardsPlayer) {
            
            if (setUpVector) {
                startDirection = mob.lookTransform.up;
            } else {
                startDirection = mob.lookTransform.forward;
            }
        }

		targetFinder = GameManager.instance.targetFinder;
    }

    public override void Enable() {

        base.Enable();

        if (mob.data.setDirectionTowardsPlayer) {

            if (setUpVector) {

                if (initializeStartDirectionOnEnable) {
                    startDirection = mob.lookTransform.up;
                }

                mob.lookTransform.up = startDirection;

            } else {

                if (initializeStartDirectionOnEnable) {
                    startDirection = mob.lookTransform.forward;
                }

                mob.lookTransform.rotation = Quaternion.LookRotation(startDirection, upLookRotation);
            }
        }

        // Squares the range but keeps its sign: range 5 gives 25 and range -5 gives -25. A
        // negative value makes any target count as in range.
        rangeSquared = mob.data.detectionRange;
        rangeSquared *= rangeSquared;
        rangeSquared *= Mathf.Sign(mob.data.detectionRange);

        inRange = false;
        sqrRange = float.MaxValue;

        target = null;

        lookDirection = startDirection;

        oldDirection = startDirection;

        towardTarget = startDirection;
    }

	public void DoFixedUpdate() {

		if (mob.isInBounds) {

            var position = mob.lookTransform.position;

            target = targetFinder.GetTargetPlayer(position, mob.switchStat);
		
			CheckIfInRange(position);

			if (mob.isActivated && mob.data.setDirectionTowardsPlayer) {
				SetLookDirection();
			}
		}
	}
	
    /// <summary>
    /// Replaces the value that Enable computed, until the next Enable. It must already be squared,
    /// and a negative value puts every target in range.
    /// </summary>
    public void SetRangeSquared(float value) {
        rangeSquared = value;
    }

    protected virtual void CheckIfInRange(Vector3 position) {
		
		if (target == null)	{
			
			inRange = false;
			sqrRange = float.MaxValue;
			return;
		}
		
		towardTarget = (target.trsf.localPosition -	position);
		sqrRange = towardTarget.sqrMagnitude;
		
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

    protected void SetLookDirection() {

        if (inRange) {

            if (mob.data.canTurnDuringBlast) {

                lookDirection = LookTowardTarget();

            } else {

                if (!mob.CheckIfBlasting()) {

                    lookDirection = LookTowardTarget();
                }
            }

        } else {

            if (mob.data.resetDirectionWhenLoseTrack) {

                // Eases back toward the start direction: lookAtSpeed 5 with a 0.02 s step moves
                // 10% of the way per step.
                lookDirection = Vector3.Lerp(oldDirection, startDirection, mob.data.lookAtSpeed * Time.fixedDeltaTime);
            }
        }

        // Normalized because a blend of two unit vectors is shorter than one. When out of range
        // with reset off, the previous direction is kept.
        lookDirection = lookDirection.normalized;

        oldDirection = lookDirection;

        if (setUpVector) {

            mob.lookTransform.up = lookDirection;

        } else {

            mob.lookTransform.rotation = Quaternion.LookRotation(lookDirection, upLookRotation);
        }
    }

    protected Vector3 LookTowardTarget() {

        return Vector3.Lerp(oldDirection, towardTarget.normalized, mob.data.lookAtSpeed * Time.fixedDeltaTime);
    }
}
