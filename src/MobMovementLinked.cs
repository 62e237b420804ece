/*
 * Keeps a mob attached to another mob at a fixed offset in the linked mob's local frame,
 * optionally lagging behind its position and rotation. Initialize records the offset, and Enable
 * snaps the rigidbody to that spot. Each physics step moves the body there with MovePosition and
 * remembers the implied velocity. Once the linked mob is dying or inactive, the mob keeps drifting
 * at that last velocity and is killed after delayBeforeDestroy.
 */
using UnityEngine;
using System.Collections;

public class MobMovementLinked : MobMovementBase {

    [SerializeField]
    protected Mob mobLinked;

    [SerializeField]
    protected Rigidbody2D mobLinkedRgdBody;

    [SerializeField]
    protected float smoothingPosition;

    [SerializeField]
    protected float smoothingRotation;

    [SerializeField]
    protected float delayBeforeDestroy;

    protected Vector3 localOffset;

    protected Vector2 oldDir;
    protected Vector2 oldPos;
    private Vector2 velocity;
    
    protected bool mobLinkedIsDead;

    public override void Initialize(Mob m) {

        base.Initialize(m);

        // The offset comes from where the two mobs sit at initialize.
        localOffset = mobLinked.trsf.InverseTransformPoint(mob.trsf.position);
    }

    public override void Enable() {

        oldDir = (Vector2)mobLinked.trsf.TransformDirection(localOffset);
        oldPos = mobLinkedRgdBody.position;

        rgdBody2D.position = mobLinkedRgdBody.position + oldDir;

        mobLinkedIsDead = false;

        base.Enable();
    }

    public override void DoFixedUpdate() {

        if (!mobLinked.dying && mobLinked.gameObjectActive) {

            Vector2 newDir;
            Vector2 newPos;

            if (smoothingPosition > 0f) {
                // Exponential smoothing: with smoothing 10 and a 0.02 s step, the followed point
                // closes 20% of the remaining gap each step. A value of zero or less follows
                // exactly.
                newPos = Vector2.Lerp(oldPos, mobLinkedRgdBody.position, smoothingPosition * Time.fixedDeltaTime);
                oldPos = newPos;
            } else {
                newPos = mobLinkedRgdBody.position;
            }

            if (smoothingRotation > 0f) {
                newDir = Vector2.Lerp(oldDir, (Vector2)mobLinked.trsf.TransformDirection(localOffset), smoothingRotation * Time.fixedDeltaTime);
                oldDir = newDir;
            } else {
                newDir = (Vector2)mobLinked.trsf.TransformDirection(localOffset);
            }

            newPos += newDir;

            velocity = (newPos - rgdBody2D.position) / Time.fixedDeltaTime;

            rgdBody2D.MovePosition(newPos);

            if (mob.data.setDirectionTowardVelocity) {
                // Atan2(x, -y) gives the rotation whose down axis points along newDir, away from
                // the linked mob.
                rgdBody2D.MoveRotation((Mathf.Rad2Deg) * Mathf.Atan2(newDir.x, -newDir.y));
            }
        } else {

            rgdBody2D.velocity = velocity;

            if (!mobLinkedIsDead) {
                mobLinkedIsDead = true;
                StartCoroutine(DelayBeforeDestroyCoroutine());
            }
        }
    }

    private IEnumerator DelayBeforeDestroyCoroutine() {

        yield return new WaitForSeconds(delayBeforeDestroy);

        mob.mobHit.Hit(int.MaxValue, HitType.InstaKill, Owner.none);
    }
}
