/*
 * Tuning for a destructible object: starting life, score, collision damages, death timing and
 * destroy effect.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "DestructibleData", menuName = "ScriptableObjects/Level/Destructible", order = 0)]
public class DestructibleData : ScriptableObject
{
    public int startLife;

    public int score;

    public int collisionDamagesToPlayer;

    public int collisionDamages;
    public LayerMask dieCollisionMask;

    public float deathAnimationDuration;

    [SerializeField]
    private PooledObjectData destroyFX;

    [HideInInspector]
    public ObjectPool destroyFXPool;

    [HideInInspector]
    public WaitForSeconds waitHit;

    /// <summary>
    /// Builds a fixed 0.032 s wait and fetches the destroy effect pool from the game's pool
    /// manager. Call it before reading either hidden field.
    /// </summary>
    public void Setup()
    {
        waitHit = new WaitForSeconds(0.032f);

        destroyFXPool = GameManager.instance.poolManager.GetPool(destroyFX, Owner.none);
    }
}
