using System.Collections;
using UnityEngine;

/// <summary>
/// A weapon fires volleys (one shot per cannon, see BlastCoroutine) every shootRate seconds while
/// shooting. Weapons without a player owner fire faster with the difficulty and each infinite loop.
/// </summary>
public class BaseWeapon : MonoBehaviour
{
    [SerializeField] protected Transform[] cannons;
    [SerializeField] protected float shootRateBase;
    [SerializeField] protected float delayBetweenCannonsBase;

    protected Owner owner;
    protected int cannonsLength;
    protected float shootRate;
    protected float delayBetweenCannons;
    protected WaitForFixedUpdate waitForFixedUpdate = new WaitForFixedUpdate();
    protected bool shooting;
    protected Coroutine shootCoroutine;

    [HideInInspector] public bool isBlasting;

    public virtual void Initialize(Owner _owner)
    {
        owner = _owner;

        shootRate = shootRateBase;
        delayBetweenCannons = delayBetweenCannonsBase;
        if (owner == Owner.none)
        {
            shootRate /= GameManager.instance.difficultyFactor1 * GameManager.instance.infiniteLoopShootRateFactor;
            delayBetweenCannons /= GameManager.instance.difficultyFactor3 * GameManager.instance.infiniteLoopBlastRateFactor;
        }

        cannonsLength = cannons.Length;
    }

    /// <summary>
    /// Starts from rest: no loop, no volley running.
    /// </summary>
    public virtual void Enable()
    {
        StopAllCoroutines();
        shooting = false;
        isBlasting = false;
        shootCoroutine = null;
    }

    /// <summary>
    /// Called every step while the trigger is held; only the first call starts the loop. A call
    /// during the wait after a StopShoot keeps the loop going, so the rate is never exceeded.
    /// </summary>
    public void Shoot()
    {
        if (shooting) return;

        shooting = true;
        if (shootCoroutine == null)
        {
            shootCoroutine = StartCoroutine(ShootCoroutine());
        }
    }

    /// <summary>
    /// The loop ends after its current wait; a running volley finishes.
    /// </summary>
    public virtual void StopShoot()
    {
        shooting = false;
    }

    public virtual void StopShootImmediate()
    {
        shooting = false;
        StopAllCoroutines();
        shootCoroutine = null;
        isBlasting = false;
    }

    /// <summary>
    /// One volley, unless one is already running.
    /// </summary>
    public void Blast()
    {
        if (!isBlasting)
        {
            StartCoroutine(BlastCoroutine());
        }
    }

    protected virtual IEnumerator BlastCoroutine()
    {
        yield break;
    }

    public virtual void DestroyWeapon()
    {
        StopShootImmediate();
        Destroy(gameObject);
    }

    public float GetShootRate()
    {
        return shootRate;
    }

    /// <summary>
    /// A volley, then shootRate counted in fixed steps (at least one), like the cannon delays.
    /// </summary>
    private IEnumerator ShootCoroutine()
    {
        while (shooting)
        {
            Blast();

            float t = 0;
            do
            {
                yield return waitForFixedUpdate;
                t += Time.fixedDeltaTime;
            }
            while (t < shootRate);
        }

        shootCoroutine = null;
    }
}
