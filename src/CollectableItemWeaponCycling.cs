/*
 * Weapon pickup that shows one of the ships unlocked in the save, and steps to the next one each
 * time the global clock passes a multiple of cycleTime. Enable builds the unlocked list and picks
 * a random start. Update detects the wrap while the item can still be collected. CycleWeapon
 * advances, swaps the sprite, and re-runs the trigger logic for anything already overlapping,
 * because Unity raises no new enter event when the offered weapon changes under a player.
 */
using System.Collections.Generic;
using UnityEngine;

public class CollectableItemWeaponCycling : CollectableItemBase
{
	[SerializeField]
	private float cycleTime;
	[SerializeField]
	private LayerMask overlapCheckLayerMask;
	[SerializeField]
	private ParticleSystem[] cycleParticleSystems;
	private int[] weapons;
	private int weaponsLength;
	private int currentIndex;
	private int currentWeaponIndex;
	private float previousTime;
	private int cycleParticleSystemsLength;
	protected override void EnableCollectableItem()
	{
		List<int> unlockedShips = new List<int>();
		bool[] ships = SaveManager.instance.progression.ships;
		int shipsCount = ships.Length;
		for (int i = 0; i < shipsCount; i++)
		{
			if (ships[i])
			{
				unlockedShips.Add(i);
			}
		}
		weapons = unlockedShips.ToArray();
		weaponsLength = weapons.Length;
		// The int overload of Random.Range excludes its upper bound, so the start index runs from
		// 0 to weaponsLength - 1.
		currentIndex = Random.Range(0, weaponsLength);
		currentWeaponIndex = weapons[currentIndex];
		spriteRenderer.sprite = MainManager.instance.playerWeaponDatas[currentWeaponIndex].collectableSprite;
		// Starting from the current phase means the first cycle comes at the next wrap, not
		// straight away.
		previousTime = Time.time % cycleTime;
		cycleParticleSystemsLength = cycleParticleSystems.Length;
		base.EnableCollectableItem();
	}
	protected override bool TryPickUp(PlayerManager playerManager)
	{
		if (!base.TryPickUp(playerManager))
		{
			return false;
		}
		if (playerManager.currentWeaponIndex == currentWeaponIndex)
		{
			return false;
		}
		return true;
	}
	protected override void Update()
	{
		base.Update();
		if (coll2D.enabled)
		{
			float cycleTimePhase = Time.time % cycleTime;
			// The phase only drops when Time.time crosses a multiple of cycleTime. With cycleTime
			// 2, phase 1.98 followed by 0.01 triggers a cycle.
			if (cycleTimePhase < previousTime)
			{
				CycleWeapon();
			}
			previousTime = cycleTimePhase;
		}
	}
	protected override void CollectItem(PlayerManager playerManager)
	{
		int weaponIndex = playerManager.ApplyWeaponData(currentWeaponIndex, true);
		SoundPlayer.instance.PlaySound(grabSound);
		voiceSound = MainManager.instance.playerWeaponDatas[weaponIndex].soundData;
	}
	protected void CycleWeapon()
	{
		for (int i = 0; i < cycleParticleSystemsLength; i++)
		{
			cycleParticleSystems[i].Play();
		}
		currentIndex++;
		// Wraps to the first unlocked ship after the last: with 3 ships, index 2 goes to 0.
		currentIndex %= weaponsLength;
		currentWeaponIndex = weapons[currentIndex];
		spriteRenderer.sprite = MainManager.instance.playerWeaponDatas[currentWeaponIndex].collectableSprite;
		// Checks a 0.75 radius around the item for a collider on overlapCheckLayerMask.
		Collider2D collider2D = Physics2D.OverlapCircle(trsf.localPosition, 0.75f, overlapCheckLayerMask);
		if (collider2D != null)
		{
			OnTriggerEnter2D(collider2D);
		}
	}
}
