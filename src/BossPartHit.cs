/*
 * Relays hits to its boss part, but only while this component is enabled.
 */
using UnityEngine;

public class BossPartHit : MonoBehaviour, IDamageable
{
	[SerializeField]
	private BossPartBase bossPart;
	public virtual void Hit(int damages, HitType hitType, Owner owner)
	{
		if (base.enabled)
		{
			bossPart.Hit(damages, hitType, owner);
		}
	}
}
