using UnityEngine;

public class BossPartHitInvulnerable : MonoBehaviour, IDamageable
{
	[SerializeField]
	private SoundData hitInvulnerableSound;
	/// <summary>
	/// Absorbs all damage; only sounds for shot and overclock hits.
	/// </summary>
	public virtual void Hit(int damages, HitType hitType, Owner owner)
	{
		if (hitType == HitType.Shot || hitType == HitType.OverClock)
		{
			SoundPlayer.instance.PlaySound(hitInvulnerableSound);
		}
	}
}
