/*
 * Base movement for a mob: each physics step it sets the velocity to the negated level speed, or
 * to zero when the mob's data ignores level speed. It also gives subclasses a shared acceleration
 * ramp. Enable calls Begin, then resets acceleration to zero before the base enable. Subclasses
 * that start WaitBeforeMoveCoroutine see acceleration climb from 0 to 1 once the mob is activated.
 * Disable calls Stop and halts every coroutine on the component, so a ramp still running is
 * dropped.
 */
using UnityEngine;
using System.Collections;

public class MobMovementBase : MobComponent, IFixedUpdatable {

    protected Rigidbody2D rgdBody2D;
    protected LevelManager levelManager;
    protected float acceleration;

    public override void Initialize(Mob m) {

        base.Initialize(m);

        rgdBody2D = GetComponent<Rigidbody2D>();
        levelManager = GameManager.instance.levelManager;
    }

    public override void Enable() {

        Begin();

        acceleration = 0f;
        
        base.Enable();
    }

    public override void Disable() {

        Stop();

        StopAllCoroutines();

        base.Disable();
    }

    public virtual void DoFixedUpdate() {

        rgdBody2D.velocity = -GetLevelSpeed();
    }

    protected virtual Vector2 GetLevelSpeed() {

        if (mob.data.isAffectedByLevelSpeed) {

            return levelManager.speedVector2;
        }

        return new Vector2(0f, 0f);
    }

    public virtual void Begin() { }

    public virtual void Stop() { }

    protected virtual IEnumerator WaitBeforeMoveCoroutine() {

        while (!mob.isActivated) { yield return null; }

        if (mob.reactorEffect != null) mob.reactorEffect.Play();

        float time = 0f;
        float fade;

        if (mob.data.accelerationTime > 0f) {
            
            time = 0f;
            while (time < mob.data.accelerationTime) {

                time += Time.fixedDeltaTime;
                
                fade = time/mob.data.accelerationTime;
                // Smoothstep of the elapsed fraction, which eases in and out: at fade 0.5 it gives
                // 0.25 * (3 - 1) = 0.5.
                acceleration = fade * fade * (3f - 2f * fade);
                
                yield return mob.data.waitFixed;
            }
        }
        // Set exactly after the loop because the last step can push fade past 1, where smoothstep
        // falls back below 1 (fade 1.1 gives about 0.97).
        acceleration = 1f;
    }
}
