/*
 * Repeats a cycle of shooting, pausing and turning by stepAngle. DoUpdate starts a cycle whenever
 * none is running, and the coroutine clears its own reference when it finishes.
 */
using System.Collections;
using UnityEngine;

public class MobCannonMovementStepRotation : MobCannonMovement
{
    [SerializeField]
    float stepAngle;

    [SerializeField]
    float shootDuration;

    [SerializeField]
    float delayDuration;

    [SerializeField]
    float rotationDuration;

    [SerializeField]
    MobWeaponManagerBase mobWeaponManagerBase;

    WaitForSeconds shootWait;
    WaitForSeconds delayWait;

    Coroutine rotationCoroutine;

    public override void Initialize()
    {
        base.Initialize();
        shootWait = new WaitForSeconds(shootDuration);
        delayWait = new WaitForSeconds(delayDuration);
    }

    public override void Enable()
    {
        base.Enable();

        // Clearing the reference lets the next DoUpdate start a fresh cycle after a respawn.
        rotationCoroutine = null;
    }

    public override void DoUpdate()
    {
        if(rotationCoroutine == null)
        {
            rotationCoroutine = StartCoroutine(RotationCoroutine());
        }
    }

    IEnumerator RotationCoroutine()
    {
        // Without a weapon manager, the cycle skips the shooting phase and only pauses and turns.
        if (mobWeaponManagerBase != null)
        {
            mobWeaponManagerBase.Shoot();
            yield return shootWait;
            mobWeaponManagerBase.StopShoot();
        }

        yield return delayWait;

        Quaternion currentRotation = trsf.rotation;
        // Each step is applied on top of the current rotation, so the steps add up: with a
        // stepAngle of 90, the cannon comes back round after four cycles.
        Quaternion nextRotation = currentRotation * Quaternion.Euler(0.0f, 0.0f, stepAngle);

        float timer = 0.0f;
        while (timer < 1.0f)
        {
            // t²(3 − 2t) eases in and out: t = 0.25 gives 0.156 and t = 0.5 gives 0.5. The timer
            // grows after the yield, so the first frame shows the start rotation.
            trsf.rotation = Quaternion.Lerp(currentRotation, nextRotation, timer * timer * (3.0f - 2.0f * timer));

            yield return null;
            timer += Time.deltaTime / rotationDuration;
        }
        // Snaps to the exact target, because the last lerp step stops short of t = 1.
        trsf.rotation = nextRotation;

        rotationCoroutine = null;
    }
}
