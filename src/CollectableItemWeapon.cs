/*
 * Fixed weapon pickup that a player already holding that weapon can't collect. Collecting applies
 * the weapon and plays the unlock sound when UnlockShip returns true, or the grab sound otherwise.
 * The voice line comes from the weapon index that ApplyWeaponData returns.
 */
using UnityEngine;

public class CollectableItemWeapon : CollectableItemBase
{
	[SerializeField]
	private SoundData unlockSound;
	[SerializeField]
	private int weaponIndex;
	protected override bool TryPickUp(PlayerManager playerManager)
	{
		if (!base.TryPickUp(playerManager))
		{
			return false;
		}
		if (playerManager.currentWeaponIndex == weaponIndex)
		{
			return false;
		}
		return true;
	}
	protected override void CollectItem(PlayerManager playerManager)
	{
		int data = playerManager.ApplyWeaponData(weaponIndex, true);
		if (MainManager.instance.UnlockShip(weaponIndex))
		{
			SoundPlayer.instance.PlaySound(unlockSound);
		}
		else
		{
			SoundPlayer.instance.PlaySound(grabSound);
		}
		voiceSound = MainManager.instance.playerWeaponDatas[data].soundData;
	}
}
