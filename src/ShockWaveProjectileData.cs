/*
 * Holds settings for a shock wave line: its shape points, width and material, hit layers and
 * damage, range, duration, and curves for its movement and width over time.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ShockWaveProjectileData", menuName = "ScriptableObjects/Projectiles/ShockWaveProjectile", order = 3)]
public class ShockWaveProjectileData : ScriptableObject
{
    public bool subscribeToOnDestroyProjectilesEvent;
    public Vector3[] points;
    public float width;
    public Material material;
    public int sortingOrder;
    public LayerMask hitLayerMask;
    public int damages;
    public float range;
    public float duration;
    public AnimationCurve movementCurve;
    public AnimationCurve widthCurve;

}
