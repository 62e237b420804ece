/*
 * Shield pickup that spins while it drifts. Players whose shield is already at maximum can't pick
 * it up, and collecting adds one shield life.
 */
using UnityEngine;

public class CollectableItemShield : CollectableItemBase
{
	[SerializeField]
	private Transform rotateTransform;
	[SerializeField]
	private float rotationSpeed;
	protected override void Update()
	{
		base.Update();
		// The rotation comes from absolute time, so every shield spins in phase.
		rotateTransform.rotation = Quaternion.Euler(0f, 0f, Time.time * rotationSpeed);
	}
	protected override bool TryPickUp(PlayerManager playerManager)
	{
		if (!base.TryPickUp(playerManager))
		{
			return false;
		}
		if (playerManager.shield.IsMaxLife())
		{
			return false;
		}
		return true;
	}
	protected override void CollectItem(PlayerManager playerManager)
	{
		base.CollectItem(playerManager);
		playerManager.shield.AddLife(1);
	}
}
