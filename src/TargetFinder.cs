using UnityEngine;

/// <summary>
/// Finds the nearest ready player, optionally treating the other layer as offset by layersDistance.
/// </summary>
public class TargetFinder : MonoBehaviour
{
	public void Initialize()
	{
		this.players = GameManager.instance.playersManager.players;
		this.playersCount = MainManager.instance.playersCount;
	}

	public PlayerManager GetTargetPlayer(Vector3 position, bool switchStat)
	{
		PlayerManager playerManager = null;
		float num = float.MaxValue;
		for (int i = 0; i < this.playersCount; i++)
		{
			if (this.players[i].isReady && switchStat == this.players[i].switchStat)
			{
				// Squared distance is enough to compare nearness and avoids a square root.
				float sqrMagnitude = (position - this.players[i].trsf.localPosition).sqrMagnitude;
				if (sqrMagnitude < num)
				{
					playerManager = this.players[i];
					num = sqrMagnitude;
				}
			}
		}
		// Null when no ready player is on the requested layer.
		return playerManager;
	}

	public PlayerManager GetTargetPlayerAnySwitchStat(Vector3 position, bool switchStat)
	{
		PlayerManager playerManager = null;
		float num = float.MaxValue;
		Vector3 b;
		if (switchStat)
		{
			b = LevelManager.layersDistance;
		}
		else
		{
			b = -LevelManager.layersDistance;
		}
		for (int i = 0; i < this.playersCount; i++)
		{
			if (this.players[i].isReady)
			{
				if (switchStat == this.players[i].switchStat)
				{
					float sqrMagnitude = (position - this.players[i].trsf.localPosition).sqrMagnitude;
					if (sqrMagnitude < num)
					{
						playerManager = this.players[i];
						num = sqrMagnitude;
					}
				}
				else
				{
					// A player on the other layer is compared as if the position were shifted by
					// one layer distance.
					float sqrMagnitude2 = (position + b - this.players[i].trsf.localPosition).sqrMagnitude;
					if (sqrMagnitude2 < num)
					{
						playerManager = this.players[i];
						num = sqrMagnitude2;
					}
				}
			}
		}
		return playerManager;
	}

	public Vector3 GetNearestTargetPlayerPosition(Vector3 position)
	{
		bool switchStatFromPosition = PlayersSwitchManager.GetSwitchStatFromPosition(position.x);
		PlayerManager playerManager;
		int num = 0;
		Vector3 b;
		if (switchStatFromPosition)
		{
			b = LevelManager.layersDistance;
		}
		else
		{
			b = -LevelManager.layersDistance;
		}
		Vector3 localPosition;
		if (this.playersCount > 1)
		{
			float num2 = float.MaxValue;
			for (int i = 0; i < this.playersCount; i++)
			{
				playerManager = this.players[i];
				if (playerManager.isReady)
				{
					float num3 = 0f;
					if (switchStatFromPosition != playerManager.switchStat)
					{
						// Cross-layer players carry a fixed 512 penalty on squared distance, so a
						// same-layer player is preferred unless much farther.
						num3 = (position + b - this.players[i].trsf.localPosition).sqrMagnitude + 512f;
					}
					else
					{
						num3 = (position - this.players[i].trsf.localPosition).sqrMagnitude;
					}
					if (num3 < num2)
					{
						num = i;
						num2 = num3;
					}
				}
			}
		}
		// Falls back to player 0 when single-player or when no player is ready, so this never
		// returns nothing.
		playerManager = this.players[num];
		localPosition = playerManager.trsf.localPosition;
		// A target on the other layer has its x shifted into the caller's layer.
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
