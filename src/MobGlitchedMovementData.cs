/*
 * Holds settings for a glitch-style mob movement: a collision mask, an overlap-check radius, a
 * distance and a frequency pair.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MobGlitchedMovementData", menuName = "ScriptableObjects/Mobs/MobGlitchedMovement", order = 2)]
public class MobGlitchedMovementData : ScriptableObject
{
    public LayerMask collisionMask;

    public float checkOverlapRadius;

    public float distance;

    public Vector2 frequency;
}
