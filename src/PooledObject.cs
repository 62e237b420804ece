/*
 * Base class for pooled objects. Enable turns the object on and can tie it to player death. When
 * timer is above zero, the object switches itself off after timer seconds, which returns it to its
 * pool.
 */
using System.Collections;
using UnityEngine;

public class PooledObject : MonoBehaviour, IPoolable
{
    [SerializeField] protected float timer = 0f;

    [SerializeField] protected bool disableOnPlayerDeath = false;

    public virtual void Initialize()
    {

    }

    public virtual void Enable()
    {
        this.gameObject.SetActive(true);

        if (disableOnPlayerDeath)
        {
            PlayersManager.OnDeath += OnPlayerDeath;
        }

        if (this.timer > 0)
        {
            // Started after SetActive(true), because a coroutine can't start on an inactive
            // object; deactivating the object stops it.
            StartCoroutine(this.DisableCoroutine());
        }
    }

    /// <summary>
    /// Undoes the OnDeath subscription made in Enable, so a clone in the pool doesn't react to
    /// deaths.
    /// </summary>
    protected virtual void OnDisable()
    {
        if (disableOnPlayerDeath)
        {
            PlayersManager.OnDeath -= OnPlayerDeath;
        }
    }

    public virtual void SetParent(Transform p)
    {
    }

    private IEnumerator DisableCoroutine()
    {
        yield return new WaitForSeconds(timer);

        gameObject.SetActive(false);
    }

    public virtual void OnPlayerDeath()
    {
        this.gameObject.SetActive(false);
    }
}
