/*
 * Tracks the mob's life and turns each hit into either a hit flash or a kill through
 * Mob.DestroyMob.
 */
using UnityEngine;

public class MobHit : MobComponent, IDamageable
{
    protected int currentLife;

    public override void Enable()
    {
        // Life is refilled from data.startLife on each spawn.
        currentLife = mob.data.startLife;
        enabled = true;
    }

    public virtual void Hit(int damages, HitType hitType, Owner owner)
    {
        // DestroyCoroutine disables every component, so once the mob is dying, further hits do
        // nothing.
        if (!enabled)
        {
            return;
        }

        if (hitType == HitType.InstaKill)
        {
            Kill(hitType, owner);
            return;
        }

        // Example: with startLife 3, a hit of 2 leaves 1 and flashes; another hit of 2 leaves −1
        // and kills. InstaKill, handled above, kills regardless of damages.
        currentLife -= damages;
        if (currentLife <= 0)
        {
            Kill(hitType, owner);
            return;
        }

        mob.HitAnimation();
    }

    protected virtual void Kill(HitType hitType, Owner owner)
    {
        currentLife = 0;
        mob.DestroyMob(hitType, owner);
    }
}
