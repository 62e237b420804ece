/*
 * Deals area damage after a fixed delay: a coroutine waits, gathers colliders inside a circle
 * around the object and calls Hit on each one that carries an IDamageable, crediting the owner it
 * was started with. The owner field set by SetOwner is for subclasses that start the coroutine
 * themselves.
 */
using System.Collections;
using UnityEngine;

public class AoeDamages : MonoBehaviour, IOwner
{
    [SerializeField] protected AoeDamagesData data;

    protected Owner owner = Owner.none;
    protected Transform trsf;
    protected Collider2D[] results;

    protected WaitForSeconds delay;

    void Awake()
    {
        trsf = transform;
        results = new Collider2D[16];

        delay = new WaitForSeconds(data.delay);
    }

    public void SetOwner(Owner _owner)
    {
        owner = _owner;
    }

    public void LaunchAoe(Owner _owner)
    {
        StartCoroutine(AoeCoroutine(_owner));
    }

    protected IEnumerator AoeCoroutine(Owner _owner)
    {
        yield return delay;

        // The local count shadows the buffer field; only the first 16 overlaps between depth -10
        // and 10 are returned.
        int results = Physics2D.OverlapCircleNonAlloc(trsf.position, data.range, this.results, data.layerMask, -10f, 10f);

        for (int i = 0; i < results; i++)
        {
            IDamageable damageable = this.results[i].gameObject.GetComponent<IDamageable>();

            if (damageable != null)
            {
                damageable.Hit(data.damages, data.hitType, _owner);
            }
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, data.range);
    }
}
