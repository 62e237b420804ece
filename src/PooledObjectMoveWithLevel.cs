/*
 * Pooled object that moves down at the level's speed in units per second; at speed 2 and a
 * 0.5-second frame it moves 1 unit.
 */
using UnityEngine;

public class PooledObjectMoveWithLevel : PooledObject, IPoolable
{
    protected static readonly Vector3 down = new Vector3(0f,-1f,0f);

    protected LevelManager levelManager;
    protected Transform trsf;

    public override void Initialize()
    {
        this.levelManager = GameManager.instance.levelManager;
        this.trsf = this.transform;
    }

    protected virtual void Update()
    {
        this.trsf.localPosition += down * this.levelManager.speed * Time.deltaTime;
    }
}
