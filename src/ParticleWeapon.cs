/*
 * Particle-based weapon. Initialize swaps the serialized projectile for a pooled one tied to the
 * owner, and each blast fires bulletsPerShot from every cannon in array order.
 */
using System.Collections;
using UnityEngine;

public class ParticleWeapon : BaseWeapon
{
    [SerializeField] protected int bulletsPerShot;
    [SerializeField] protected ParticleProjectile particleProjectile;

    public override void Initialize(Owner _owner)
    {
        base.Initialize(_owner);

        particleProjectile = GameManager.instance.particleProjectilePool.GetParticleProjectile(particleProjectile, owner);
    }


    public override void DestroyWeapon()
    {
        Destroy(gameObject);
    }

    protected override IEnumerator BlastCoroutine()
    {
        isBlasting = true;

        for (int i = 0; i < cannonsLength; i++)
        {
            particleProjectile.Shoot(bulletsPerShot, cannons[i]);

            if (delayBetweenCannons > 0)
            {
                // Waits whole physics steps until the delay is covered, including after the last
                // cannon. A delay of 0.05 with 0.02 steps waits three steps, or 0.06 seconds.
                for (float t = 0; t < delayBetweenCannons; t += Time.fixedDeltaTime)
                {
                    yield return waitForFixedUpdate;
                }
            }
        }

        isBlasting = false;
    }
}
