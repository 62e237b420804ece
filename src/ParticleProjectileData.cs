/*
 * Holds settings for a particle-based projectile: which layers it damages and which stop it,
 * damage, acceleration, target following, owner coloring, and the projectile and FX used when it
 * is destroyed.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ParticleProjectileData", menuName = "ScriptableObjects/Projectiles/ParticleProjectile", order = 1)]
public class ParticleProjectileData : ScriptableObject
{
    public HitType hitType;
    public bool subscribeToOnDestroyProjectilesEvent;
    public bool lifeEndCallBack;
    public LayerMask damageMask;    //what we hit 
    public LayerMask collisionLayerMask;    //what make us stop
    public int damages;
    public bool moveWithLevel;
    public float acceleration;
    public bool followTarget;
    public float followSpeed;
    public bool setColorToOwner;
    public ParticleProjectile destroyParticleProjectile;
    public PooledObjectData destroyFX;
}
