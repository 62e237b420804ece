/*
 * Holds settings for a ray projectile: damage and how often it applies, range and width, hold and
 * start/end timings, pass-through, an overclock flag, blocking and damaged layers, and impact FX.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "RayProjectileData", menuName = "ScriptableObjects/Projectiles/RayProjectile", order = 2)]
public class RayProjectileData : ScriptableObject
{
    public HitType hitType;
    public int damages;
    public float damagesFrequency;
    public float range;
    public float width;
    public float holdDuration;
    public float startShootDurtation;
    public float endShootDurtation;
    public bool passThrough;
    public bool isOverClock;
    public LayerMask blockingLayerMask;
    public LayerMask damageLayerMask;
    public PooledObjectData impactFX;
}
