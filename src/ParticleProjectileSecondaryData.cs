/*
 * Holds settings for what a particle projectile spawns: how it bounces, how many secondary
 * projectiles it emits, whether it emits them on death, and which projectile it emits.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ParticleProjectileSecondaryData", menuName = "ScriptableObjects/Projectiles/ParticleProjectileSecondary", order = 2)]
public class ParticleProjectileSecondaryData : ScriptableObject
{
    public LayerMask bounceLayerMask;//what make us bounce OR stop
    public BounceType bounceType;
    public int emitCount;
    public bool emitOnDeath;
    public ParticleProjectile secondaryParticleProjectile;

}
