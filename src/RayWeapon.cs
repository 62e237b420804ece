/*
 * Weapon whose cannons each carry a RayProjectile. Initialize collects those rays and initializes
 * them for the owner. Enable, StopShoot and StopShootImmediate forward to every ray, and each
 * blast triggers the rays in cannon order with an optional wait between them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RayWeapon : BaseWeapon
{
    protected RayProjectile[] rays;

    public override void Initialize(Owner _owner)
    {
        base.Initialize(_owner);

        List<RayProjectile> rays = new List<RayProjectile>();
        // Uses cannonsLength, so it must already hold the cannon count here. Every cannon needs a
        // RayProjectile, since a cannon without one leaves a null entry that the next loop
        // dereferences.
        for (int i = 0; i < cannonsLength; i++)
        {
            rays.Add(cannons[i].GetComponent<RayProjectile>());
        }

        this.rays = rays.ToArray();

        for (int i = 0; i < this.rays.Length; i++)
        {
            this.rays[i].Initialize(owner);
        }
    }

    public override void Enable()
    {
        base.Enable();

        for (int i = 0; i < rays.Length; i++)
        {
            rays[i].Enable();
        }
    }

    public override void StopShoot()
    {
        shooting = false;
        for (int i = 0; i < cannonsLength; i++)
        {
            rays[i].StopShoot();
        }
    }

    public override void StopShootImmediate()
    {
        shooting = false;
        for (int i = 0; i < cannonsLength; i++)
        {
            rays[i].ForceStopShoot();
        }

        // Unlike StopShoot, this also halts running coroutines; StopAllCoroutines stops every
        // coroutine on this component, not only shootCoroutine.
        if (shootCoroutine != null)
        {
            StopAllCoroutines();
            shootCoroutine = null;
        }
    }

    protected override IEnumerator BlastCoroutine()
    {
        isBlasting = true;

        for (int i = 0; i < cannonsLength; i++)
        {
            rays[i].Shoot();

            if (delayBetweenCannons > 0)
            {
                for (float t = 0; t < delayBetweenCannons; t += Time.fixedDeltaTime)
                {
                    yield return waitForFixedUpdate;
                }
            }
        }

        isBlasting = false;
    }
}
