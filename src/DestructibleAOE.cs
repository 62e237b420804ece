/*
 * Destructible that also launches area damage credited to the lethal hit's owner.
 */
using UnityEngine;

public class DestructibleAOE : Destructible
{
	[SerializeField]
	private AoeDamages aoeDamages;
	
	protected override void OnDestruction(Vector3 position, Owner owner)
	{
		base.OnDestruction(position, owner);
		aoeDamages.LaunchAoe(owner);
	}
}
