/*
 * When StartRespawnOtherPlayersCoroutine returns false, adds one shield life and applies weapon
 * data for index -1. It takes the voice line from the returned weapon and grants score if the
 * shield is then full. When that call returns true, the voice line is cleared instead.
 */
using UnityEngine;

public class CollectableItemRandomWeapon : CollectableItemBase
{
	[SerializeField]
	private int score;
	protected override void CollectItem(PlayerManager playerManager)
	{
		base.CollectItem(playerManager);
		if (!GameManager.instance.playersManager.StartRespawnOtherPlayersCoroutine(trsf.position))
		{
			playerManager.shield.AddLife(1);
			int data = playerManager.ApplyWeaponData(-1, true);
			voiceSound = MainManager.instance.playerWeaponDatas[data].soundData;
			if (playerManager.shield.IsMaxLife())
			{
				GameManager.instance.scoreManager.ActivateCollectableScore(trsf.localPosition, Owner.none, score, 0, false, false);
			}
		}
		else
		{
			voiceSound = null;
		}
	}
}
