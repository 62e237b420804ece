/*
 * Picks which player a hostile should aim at by comparing squared distances from a position,
 * considering only ready players. The two layers are bridged by shifting positions by
 * LevelManager.layersDistance. Initialize must run after players are created, because it keeps the
 * players array.
 */
using UnityEngine;

public class TargetFinder : MonoBehaviour
{
	public void Initialize()
	{
		this.players = GameManager.instance.playersManager.players;
		this.playersCount = MainManager.instance.playersCount;
	}

	/// <summary>
	/// Considers only ready players on the same layer as switchStat, and returns null when there
	/// are none.
	/// </summary>
	public PlayerManager GetTargetPlayer(Vector3 position, bool switchStat)
	{
		PlayerManager playerManager = null;
		float nearestSqrDistance = float.MaxValue;
		for (int i = 0; i < this.playersCount; i++)
		{
			if (this.players[i].isReady && switchStat == this.players[i].switchStat)
			{
				float sqrMagnitude = (position - this.players[i].trsf.localPosition).sqrMagnitude;
				if (sqrMagnitude < nearestSqrDistance)
				{
					playerManager = this.players[i];
					nearestSqrDistance = sqrMagnitude;
				}
			}
		}
		return playerManager;
	}

	public PlayerManager GetTargetPlayerAnySwitchStat(Vector3 position, bool switchStat)
	{
		PlayerManager playerManager = null;
		float nearestSqrDistance = float.MaxValue;
		Vector3 layerOffset;
		// The offset moves the query position into the other layer's coordinates, so players there
		// can be measured as if they were on the same layer.
		if (switchStat)
		{
			layerOffset = LevelManager.layersDistance;
		}
		else
		{
			layerOffset = -LevelManager.layersDistance;
		}
		for (int i = 0; i < this.playersCount; i++)
		{
			if (this.players[i].isReady)
			{
				if (switchStat == this.players[i].switchStat)
				{
					float sqrMagnitude = (position - this.players[i].trsf.localPosition).sqrMagnitude;
					if (sqrMagnitude < nearestSqrDistance)
					{
						playerManager = this.players[i];
						nearestSqrDistance = sqrMagnitude;
					}
				}
				else
				{
					float otherLayerSqrMagnitude = (position + layerOffset - this.players[i].trsf.localPosition).sqrMagnitude;
					if (otherLayerSqrMagnitude < nearestSqrDistance)
					{
						playerManager = this.players[i];
						nearestSqrDistance = otherLayerSqrMagnitude;
					}
				}
			}
		}
		return playerManager;
	}

	/// <summary>
	/// Returns a player's position as it would appear in the layer the given position belongs to,
	/// choosing the nearest ready player when there are several.
	/// </summary>
	public Vector3 GetNearestTargetPlayerPosition(Vector3 position)
	{
		bool switchStatFromPosition = PlayersSwitchManager.GetSwitchStatFromPosition(position.x);
		PlayerManager playerManager;
		int nearestPlayerIndex = 0;
		Vector3 layerOffset;
		if (switchStatFromPosition)
		{
			layerOffset = LevelManager.layersDistance;
		}
		else
		{
			layerOffset = -LevelManager.layersDistance;
		}
		Vector3 localPosition;
		// With one player the search is skipped, and players[0] is used even when not ready. With
		// several players and none ready, index 0 is still returned.
		if (this.playersCount > 1)
		{
			float nearestSqrDistance = float.MaxValue;
			for (int i = 0; i < this.playersCount; i++)
			{
				playerManager = this.players[i];
				if (playerManager.isReady)
				{
					float sqrDistance = 0f;
					if (switchStatFromPosition != playerManager.switchStat)
					{
						// A player on the other layer has 512 added to their squared distance, so
						// a same-layer player wins unless clearly farther away.
						sqrDistance = (position + layerOffset - this.players[i].trsf.localPosition).sqrMagnitude + 512f;
					}
					else
					{
						sqrDistance = (position - this.players[i].trsf.localPosition).sqrMagnitude;
					}
					if (sqrDistance < nearestSqrDistance)
					{
						nearestPlayerIndex = i;
						nearestSqrDistance = sqrDistance;
					}
				}
			}
		}
		playerManager = this.players[nearestPlayerIndex];
		localPosition = playerManager.trsf.localPosition;
		// A player on the other layer is shifted by layersDistance.x only, so the returned point
		// lies in the caller's layer.
		if (switchStatFromPosition != playerManager.switchStat)
		{
			if (switchStatFromPosition)
			{
				localPosition.x -= LevelManager.layersDistance.x;
			}
			else
			{
				localPosition.x += LevelManager.layersDistance.x;
			}
		}
		return localPosition;
	}

	private PlayerManager[] players;

	private int playersCount;
}
