/*
 * Works like MobHit but also shoots particle projectiles from the mob: hitProjectilesCount on each
 * non-lethal hit and deathProjectilesCount on death, including InstaKill deaths.
 */
using UnityEngine;

public class MobHitGlitched : MobHit
{
    [SerializeField]
    protected ParticleProjectile hitParticleProjectile;

    [SerializeField]
    protected int hitProjectilesCount;

    [SerializeField]
    protected ParticleProjectile deathParticleProjectile;

    [SerializeField]
    protected int deathProjectilesCount;

    public override void Initialize(Mob m)
    {
        base.Initialize(m);

        // The serialized references are replaced by what the shared particle projectile pool
        // returns for them, and Shoot is later called on those.
        hitParticleProjectile = GameManager.instance.particleProjectilePool.GetParticleProjectile(hitParticleProjectile, Owner.none);
        deathParticleProjectile = GameManager.instance.particleProjectilePool.GetParticleProjectile(deathParticleProjectile, Owner.none);
    }

    public override void Hit(int damages, HitType hitType, Owner owner)
    {
        if (!enabled)
        {
            return;
        }

        if (hitType == HitType.InstaKill)
        {
            Kill(hitType, owner);
            return;
        }

        // Same life rule as MobHit.Hit, repeated here so the hit particles fire only after a
        // non-lethal hit.
        currentLife -= damages;
        if (currentLife <= 0)
        {
            Kill(hitType, owner);
            return;
        }

        mob.HitAnimation();

        if (hitParticleProjectile != null)
        {
            hitParticleProjectile.Shoot(hitProjectilesCount, mob.trsf);
        }
    }

    protected override void Kill(HitType hitType, Owner owner)
    {
        if (deathParticleProjectile != null)
        {
            // Shoots before base.Kill, so the particles leave from the mob's transform before its
            // death sequence starts.
            deathParticleProjectile.Shoot(deathProjectilesCount, mob.trsf);
        }

        base.Kill(hitType, owner);
    }
}
