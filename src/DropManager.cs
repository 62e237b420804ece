/*
 * Manages item drops from killed mobs. In infinite mode, a shared drop factor builds up and a
 * random weapon spawns once a per-loop threshold is reached. In other modes, except BlackHole
 * difficulty, player deaths are counted, and after enough of them killed mobs drop shields, one
 * per player. Initialize must run before SpawnCollectables so the pools exist.
 */
using UnityEngine;

public class DropManager : MonoBehaviour
{
	/// <summary>
	/// Whether to subscribe depends on infiniteModeEnabled, and OnDisable reads the same flag, so
	/// the flag must not change while this is enabled.
	/// </summary>
	private void OnEnable()
	{
		if (!MainManager.instance.infiniteModeEnabled)
		{
			PlayersManager.OnDeath += this.OnPlayerDeath;
		}
		else
		{
			// The loop count is clamped to 0..5 to index the six thresholds; loop 8, for example,
			// uses index 5, which is 10000.
			this.infiniteDropThreshold = this.infiniteDropThresholds[Mathf.Clamp(MainManager.instance.infiniteLoopCount, 0, 5)];
		}
	}

	private void OnDisable()
	{
		if (!MainManager.instance.infiniteModeEnabled)
		{
			PlayersManager.OnDeath -= this.OnPlayerDeath;
		}
	}

	public void Initialize()
	{
		if (MainManager.instance.infiniteModeEnabled)
		{
			this.randomWeaponPool = GameManager.instance.poolManager.GetPool(this.randomWeapon, Owner.none);
		}
		else if (MainManager.instance.difficulty != Difficulty.BlackHole)
		{
			this.shieldPool = GameManager.instance.poolManager.GetPool(this.shield, Owner.none);
			switch (MainManager.instance.difficulty)
			{
			case Difficulty.Easy:
				// The number of deaths needed before shields drop rises with difficulty, from 3 on
				// Easy to 6 on Expert.
				this.deathCountThreshold = 3;
				break;
			case Difficulty.Normal:
				this.deathCountThreshold = 4;
				break;
			case Difficulty.Hard:
				this.deathCountThreshold = 5;
				break;
			case Difficulty.Expert:
				this.deathCountThreshold = 6;
				break;
			}
		}
	}

	public void SpawnCollectables(Vector3 position, CollectableDropData mobCollectableDropData)
	{
		if (mobCollectableDropData == null)
		{
			return;
		}
		if (MainManager.instance.infiniteModeEnabled)
		{
			// The factor is scaled by the player count and kept in PlayersDatas rather than here.
			PlayersDatas.infiniteModeWeaponDropFactor += mobCollectableDropData.DropRandomWeapon() * MainManager.instance.playersCount;
			// The factor resets only if the pool actually returned an object. Otherwise it stays
			// at or above the threshold, and the next kill tries again.
			if (PlayersDatas.infiniteModeWeaponDropFactor >= this.infiniteDropThreshold && this.randomWeaponPool.ActivateAndSetPosition(position) != null)
			{
				PlayersDatas.infiniteModeWeaponDropFactor = 0f;
			}
		}
		else if (MainManager.instance.difficulty != Difficulty.BlackHole)
		{
			this.SpawnShield(position);
		}
	}

	public void ResetDeathCountAndShieldAmount()
	{
		this.deathCount = 0;
		this.shieldsAmount = 0;
	}

	private void OnPlayerDeath()
	{
		if (this.deathCount < this.deathCountThreshold)
		{
			this.deathCount++;
		}
		// Once the threshold is reached, every later death sets the stock back to one shield per
		// player instead of adding to it.
		if (this.deathCount >= this.deathCountThreshold)
		{
			this.shieldsAmount = MainManager.instance.playersCount;
		}
	}

	public bool CanDropShield()
	{
		return this.shieldsAmount > 0;
	}

	/// <summary>
	/// Each call uses up one shield, so with two players only the next two calls spawn anything
	/// until another death refills the stock.
	/// </summary>
	public void SpawnShield(Vector3 position)
	{
		if (this.shieldsAmount > 0)
		{
			this.shieldsAmount--;
			this.shieldPool.ActivateAndSetPosition(position);
		}
	}

	[SerializeField]
	private PooledObjectData randomWeapon;

	[SerializeField]
	private PooledObjectData shield;

	private ObjectPool randomWeaponPool;

	private ObjectPool shieldPool;

	private int deathCount;

	private int deathCountThreshold;

	private int shieldsAmount;

	private int infiniteDropThreshold;

	private int[] infiniteDropThresholds = new int[]
	{
		100,
		500,
		750,
		1000,
		1500,
		10000
	};
}
