/*
 * Makes an activated mob jump sideways along its right axis, then back again, at random intervals,
 * fading out before each jump and back in after it. GlitchCoroutine picks the moment and the
 * target, and skips a jump whose landing spot overlaps collisionMask. TeleportCoroutine performs
 * the fade and the move while mob.isteleporting is true.
 */
using System.Collections;
using UnityEngine;

public class MobGlitchedMovement : MobComponent
{
    const float transitionDuration = 0.1f;

    [SerializeField]
    MobGlitchedMovementData data;

    /// <summary>
    /// Sign of the last outward jump (+1 or −1); needReturn means the next jump must undo it.
    /// </summary>
    float previous;
    bool needReturn;

    public override void Enable()
    {
        // Resetting the return state means a respawned mob starts with an outward jump.
        needReturn = false;
        mob.isteleporting = false;

        base.Enable();
        StartCoroutine(GlitchCoroutine());
    }

    public override void Disable()
    {
        StopAllCoroutines();
        base.Disable();
    }

    bool CheckOverlap(Vector2 position)
    {
        // Circle test of radius checkOverlapRadius against collisionMask, limited to depths from
        // −1 to 1.
        return Physics2D.OverlapCircle(position, data.checkOverlapRadius, data.collisionMask, -1.0f, 1.0f) != null;
    }

    IEnumerator GlitchCoroutine()
    {
        while(!mob.isActivated)
        {
            yield return null;
        }

        while (mob.isActivated)
        {
            // Random.Range with floats picks a wait between frequency.x and frequency.y seconds.
            yield return new WaitForSeconds(Random.Range(data.frequency.x, data.frequency.y));

            // Never jumps while a weapon is firing, so beams stay attached to the mob's position, nor
            // off screen, so it is not teleporting when it leaves and is culled.
            while(mob.CheckIfBlasting() || !mob.isInBounds)
            {
                yield return null;
            }

            // The mob can die during the waits above, which clears isActivated.
            if(!mob.isActivated)
            {
                yield break;
            }

            Vector3 nextPosition = mob.trsf.localPosition;
            if (needReturn)
            {
                // Steps back the same distance along the mob's right axis: after an outward jump
                // with previous = 1, this moves by −distance. If that spot is blocked, needReturn
                // stays set and the return is tried again next cycle.
                nextPosition -= (mob.trsf.right * previous) * data.distance;

                if(!CheckOverlap(nextPosition))
                {
                    needReturn = false;
                    yield return StartCoroutine(TeleportCoroutine(-previous));
                }
            }
            else
            {
                float sign;
                // A fair coin picks the outward direction.
                if(Random.value > 0.5f)
                {
                    sign = 1.0f;
                }
                else
                {
                    sign = -1.0f;
                }

                nextPosition += (mob.trsf.right * sign) * data.distance;

                if (!CheckOverlap(nextPosition))
                {
                    previous = sign; 
                    needReturn = true;
                    // Waiting on the teleport keeps the next interval from starting until the mob
                    // has faded back in.
                    yield return StartCoroutine(TeleportCoroutine(sign));
                }
            }
        }
    }

    IEnumerator TeleportCoroutine(float sign)
    {
        // Fades out over transitionDuration (0.1 s): green rises to 1 while the sprite and reactor
        // alpha fall to 0. The move happens after data.waitFixed, followed by the reverse fade.
        mob.isteleporting = true;

        float timer = 0.0f;
        while(timer < 1.0f)
        {
            float value = 1.0f - timer;
            mob.SetColors(0.0f, timer, value);

            if (mob.reactorEffect != null)
            {
                mob.reactorEffect.ChangeAlpha(value);
            }

            yield return null;
            timer += Time.deltaTime / transitionDuration;
        }

        yield return mob.data.waitFixed;

        mob.trsf.localPosition = mob.trsf.localPosition + mob.trsf.right * sign * data.distance;

        timer = 0.0f;
        while (timer < 1.0f)
        {
            mob.SetColors(0.0f, 1.0f - timer, timer);

            if (mob.reactorEffect != null)
            {
                mob.reactorEffect.ChangeAlpha(timer);
            }

            yield return null;
            timer += Time.deltaTime / transitionDuration;
        }

        // Sets the normal colors explicitly, because the loop exits after a frame with timer still
        // below 1.
        mob.SetColors(0.0f, 0.0f, 1.0f);

        mob.isteleporting = false;
    }

    void OnDrawGizmosSelected()
    {
        if(data == null)
        {
            return;
        }

        Gizmos.color = Color.magenta;
        Gizmos.DrawWireSphere(transform.position, data.distance);
    }
}
