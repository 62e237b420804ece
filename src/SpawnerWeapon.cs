/*
 * A weapon that fires by placing objects taken from an object pool. Initialize fetches the pool
 * for this owner and turns rotationOffset into a quaternion. BlastCoroutine then places one pooled
 * object at each cannon in order, rotated by the cannon's rotation times the offset, and waits
 * between cannons when a delay is set.
 */
using System.Collections;
using UnityEngine;

public class SpawnerWeapon : BaseWeapon
{
    [SerializeField]
    protected PooledObjectData pooledObjectData;

    [SerializeField]
    protected Vector3 rotationOffset;

    protected ObjectPool pool;
    protected Quaternion offset;

    public override void Initialize(Owner _owner)
    {
        // owner
        base.Initialize(_owner);

        // pool
        pool = GameManager.instance.poolManager.GetPool(pooledObjectData, owner);

        // offset
        offset = Quaternion.Euler(rotationOffset);
    }

    protected override IEnumerator BlastCoroutine()
    {
        // begin
        isBlasting = true;

        for (int i = 0; i < cannonsLength; i++)
        {
            // The offset is multiplied on the right, so it rotates within the cannon's local
            // frame.
            pool.ActivateAndSetPositionAndRotation(cannons[i].position, cannons[i].rotation * offset);

            // wait
            if (delayBetweenCannons > 0)
            {
                // Counts the delay in fixed steps: a 0.1 s delay with a 0.02 s fixed step waits
                // about five fixed updates. The wait also runs after the last cannon, so
                // isBlasting stays true through it.
                for (float f = 0; f < delayBetweenCannons; f += Time.fixedDeltaTime)
                {
                    yield return waitForFixedUpdate;
                }
            }
        }

        // end
        isBlasting = false;
    }

}
