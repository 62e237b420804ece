/*
 * Follow-direction movement that eases its speed toward zero when the player is closer than the
 * squared distance and back toward the data speed otherwise. With stopMovingWhenLoseTrack it also
 * slows when the detector reports the player out of range.
 */
using UnityEngine;

public class MobMovementFollowDirectionKeepDistance : MobMovementFollowDirection, IFixedUpdatable {

    [SerializeField]
    private float sqrDistance;

    private float oldSpeed;

    public override void Enable() {

        oldSpeed = mob.data.speed;
        
        base.Enable();
    }

    public override void DoFixedUpdate() {

        if (mob.data.stopMovingWhenLoseTrack) {
            if (mob.mobPlayerDetector.sqrRange < sqrDistance || !mob.mobPlayerDetector.inRange) {
                // Each step moves oldSpeed a fixed fraction toward the goal: with a 0.02 s step
                // the fraction is 0.05. Without a target sqrRange is float.MaxValue, so this
                // branch is taken only through the inRange test.
                speed = Mathf.Lerp(oldSpeed, 0f, Time.fixedDeltaTime * 2.5f);
                oldSpeed = speed;
            } else {
                speed = Mathf.Lerp(oldSpeed, mob.data.speed, Time.fixedDeltaTime * 2.5f);
                oldSpeed = speed;
            }
        } else {
            if (mob.mobPlayerDetector.sqrRange < sqrDistance) {
                speed = Mathf.Lerp(oldSpeed, 0f, Time.fixedDeltaTime * 2.5f);
                oldSpeed = speed;
            } else {
                speed = Mathf.Lerp(oldSpeed, mob.data.speed, Time.fixedDeltaTime * 2.5f);
                oldSpeed = speed;
            }
        }

        base.DoFixedUpdate();
    }
}
