/*
 * Fires its area damage, owned by the killer, just before the normal kill.
 */
using UnityEngine;

public class MobHitAOE : MobHit
{
    [SerializeField]
    AoeDamages aoeDamages;

    protected override void Kill(HitType hitType, Owner owner)
    {
        aoeDamages.LaunchAoe(owner);

        base.Kill(hitType, owner);
    }
}
