/*
 * Stores a damageable flag and two pairs of layer mask and damage value, one for collision and one
 * for hit collision.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MobCollisionDamageData", menuName = "ScriptableObjects/Mobs/MobCollisionDamage", order = 1)]
public class MobCollisionDamageData : ScriptableObject
{
    public bool isDamageable;

    public LayerMask collisionMask;
    public int collisionDamages;

    public LayerMask hitCollisionMask;
    public int hitCollisionDamages;
}
