/*
 * Applies collision damage in both directions. This object is damaged when the other object's
 * layer is in collisionMask. The other object is damaged when its layer is in hitCollisionMask and
 * it has an IDamageable.
 */
using UnityEngine;

public class MobCollisionDamage : MonoBehaviour
{
    [SerializeField]
    MobCollisionDamageData data;

    IDamageable iDamageable;

    void Awake()
    {
        // The IDamageable is only looked up when data.isDamageable is set, and OnCollisionEnter2D
        // only uses it under that same flag.
        if(data.isDamageable)
        {
            iDamageable = GetComponent<IDamageable>();
        }
    }

    void OnCollisionEnter2D(Collision2D coll)
    {
        int layer = coll.gameObject.layer;

        if (data.isDamageable && (data.collisionMask & (1 << layer)) != 0)
        {
            // When the IDamageable is a MobHit, HitType.Collision makes Mob.DestroyMob give no
            // kill, drops or score for this death.
            iDamageable.Hit(data.collisionDamages, HitType.Collision, Owner.none);
        }

        if((data.hitCollisionMask & (1 << layer)) != 0)
        {
            IDamageable collIDamageable = coll.gameObject.GetComponent<IDamageable>();
            if(collIDamageable != null)
            {
                collIDamageable.Hit(data.hitCollisionDamages, HitType.Collision, Owner.none);
            }
        }
    }
}
