/*
 * Moves the mob at constant speed along its up axis as read at enable, scaled by the base
 * acceleration ramp and offset by the level scroll.
 */
using UnityEngine;

public class MobMovementLinear : MobMovementBase, IFixedUpdatable {

    protected Vector2 direction;
    protected float speed;

    public override void Enable() {

        direction = new Vector2(mob.transform.up.x, mob.transform.up.y);

        base.Enable();

        StartCoroutine(WaitBeforeMoveCoroutine());
    }

    public override void DoFixedUpdate() {

        rgdBody2D.velocity = (direction * speed * acceleration) - GetLevelSpeed();

        // The reactor gets the velocity with the level speed added back, leaving only the mob's
        // own motion.
        if (mob.reactorEffect != null) mob.reactorEffect.UpdateReactor(rgdBody2D.velocity + levelManager.speedVector2);
    }

    public override void Begin() {

        speed = mob.data.speed;
    }

    public override void Stop() {

        speed = 0f;
    }
}
