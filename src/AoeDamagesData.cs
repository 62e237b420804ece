/*
 * Holds tuning for an area damage effect: hit type, damage amount, radius, target layers and a
 * delay.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "AoeDamagesData", menuName = "ScriptableObjects/Projectiles/AoeDamages", order = 4)]
public class AoeDamagesData : ScriptableObject
{
    public HitType hitType;
    public int damages;
    public float range;
    public LayerMask layerMask;
    public float delay;
}
