/*
 * Sends commands out to a boss's weapons, either to all of them or to ones chosen by index. It
 * also aims look transforms at players and updates cannon movements. Initialize must run before
 * Enable or any shot: it initializes cannons and weapons with no owner, and fetches the target
 * finder only when there are transforms to aim.
 */
using UnityEngine;

public class BossWeaponManager : MonoBehaviour
{
	public BaseWeapon[] weapons;
	[SerializeField]
	private Transform[] lookTransforms;
	[SerializeField]
	private MobCannonMovement[] mobCannonMovements;
	/// <summary>
	/// Straight down in world space; used when no target player is found.
	/// </summary>
	private static Vector3 defaultShootDirection = new Vector3(0f, -1f, 0f);
	private TargetFinder targetFinder;
	private PlayerManager target;
	public void Initialize()
	{
		if (lookTransforms.Length > 0)
		{
			targetFinder = GameManager.instance.targetFinder;
		}
		for (int i = 0; i < mobCannonMovements.Length; i++)
		{
			mobCannonMovements[i].Initialize();
		}
		for (int j = 0; j < weapons.Length; j++)
		{
			weapons[j].Initialize(Owner.none);
		}
	}
	public void Enable()
	{
		for (int i = 0; i < weapons.Length; i++)
		{
			weapons[i].Enable();
		}
		for (int j = 0; j < mobCannonMovements.Length; j++)
		{
			mobCannonMovements[j].Enable();
		}
	}
	public void Shoot()
	{
		for (int i = 0; i < weapons.Length; i++)
		{
			weapons[i].Shoot();
		}
	}
	/// <summary>
	/// The index overloads do no range check, so every index must be a valid position in weapons.
	/// </summary>
	public void Shoot(int index)
	{
		weapons[index].Shoot();
	}
	public void Shoot(int[] indexs)
	{
		for (int i = 0; i < indexs.Length; i++)
		{
			weapons[indexs[i]].Shoot();
		}
	}
	public void Blast()
	{
		for (int i = 0; i < weapons.Length; i++)
		{
			weapons[i].Blast();
		}
	}
	public void Blast(int index)
	{
		weapons[index].Blast();
	}
	public void Blast(int[] indexs)
	{
		for (int i = 0; i < indexs.Length; i++)
		{
			weapons[indexs[i]].Blast();
		}
	}
	public void StopShoot()
	{
		for (int i = 0; i < weapons.Length; i++)
		{
			weapons[i].StopShoot();
		}
	}
	public void StopShoot(int index)
	{
		weapons[index].StopShoot();
	}
	public void StopShoot(int[] indexs)
	{
		for (int i = 0; i < indexs.Length; i++)
		{
			weapons[indexs[i]].StopShoot();
		}
	}
	public void StopShootImmediate()
	{
		for (int i = 0; i < weapons.Length; i++)
		{
			weapons[i].StopShootImmediate();
		}
	}
	public void StopShootImmediate(int[] indexs)
	{
		for (int i = 0; i < indexs.Length; i++)
		{
			weapons[indexs[i]].StopShootImmediate();
		}
	}
	/// <summary>
	/// Points each look transform's forward axis toward the player chosen by the target finder,
	/// keeping world z as up; with no target it faces straight down. targetFinder is only set when
	/// lookTransforms was non-empty at Initialize, and the loop only uses it in that case.
	/// </summary>
	public void LookTowardPlayer(bool switchStat)
	{
		Vector3 up = new Vector3(0f, 0f, 1f);
		for (int i = 0; i < lookTransforms.Length; i++)
		{
			Vector3 forward = defaultShootDirection;
			Vector3 position = lookTransforms[i].position;
			target = targetFinder.GetTargetPlayer(position, switchStat);
			if (target != null)
			{
				forward = (target.trsf.localPosition - position).normalized;
			}
			lookTransforms[i].rotation = Quaternion.LookRotation(forward, up);
		}
	}
	public void UpdateCannonsMovement()
	{
		for (int i = 0; i < mobCannonMovements.Length; i++)
		{
			mobCannonMovements[i].DoUpdate();
		}
	}
}
