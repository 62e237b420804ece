/*
 * Pooled object that copies its parent's world position into its own local position every frame;
 * OnDisable clears the parent so a reused clone doesn't follow the old one.
 */
using UnityEngine;

public class PooledObjectFollowParent : PooledObject, IPoolable
{
    protected Transform trsf;
    private Transform parent;

    public override void Initialize()
    {
        this.trsf = this.transform;
    }

    protected virtual void Update()
    {
        if (this.parent != null)
        {
            this.trsf.localPosition = this.parent.position;
        }
    }

    public override void SetParent(Transform p)
    {
        this.parent = p;
        this.trsf.localPosition = this.parent.position;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        this.parent = null;
    }
}
