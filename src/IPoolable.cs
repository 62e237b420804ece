/*
 * Contract for pooled objects to be initialized, enabled and reparented under a Transform.
 */
using UnityEngine;

public interface IPoolable
{
    void Initialize();

    void Enable();

    void SetParent(Transform parent);
}
