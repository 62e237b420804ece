/*
 * Destructible that, after the base score award, spawns collectables at the destruction point from
 * its drop data.
 */
using UnityEngine;

public class DestructibleCollectable : Destructible
{
	[SerializeField]
	private CollectableDropData collectableDropData;
	
	protected override void OnDestruction(Vector3 position, Owner owner)
	{
		base.OnDestruction(position, owner);
		GameManager.instance.dropManager.SpawnCollectables(position, collectableDropData);
	}
}
