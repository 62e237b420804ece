/*
 * A trigger that spawns a pooled weapon at its position when activated. It removes itself entirely
 * in infinite mode.
 */
using System;
using UnityEngine;

public class WeaponSpawner : Trigger
{
	public override bool Initialize()
	{
		if (MainManager.instance.infiniteModeEnabled)
		{
			// In infinite mode the spawner destroys its object and returns false instead of
			// initializing the base trigger.
			UnityEngine.Object.Destroy(base.gameObject);
			return false;
		}
		this.pool = GameManager.instance.poolManager.GetPool(this.data, Owner.none);
		return base.Initialize();
	}

	public override void Activate()
	{
		base.Activate();
		// The weapon appears at the trigger's own position each time it activates.
		this.pool.ActivateAndSetPosition(this.trsf.position);
	}

	private void OnDrawGizmos()
	{
		Gizmos.color = new Color(0.75f, 0.75f, 0.75f, 1f);
		Gizmos.DrawWireSphere(base.transform.position, 1f);
	}

	[SerializeField]
	private PooledObjectData data;

	private ObjectPool pool;
}
