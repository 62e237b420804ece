using System.Collections;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Deals 1 damage to objects on the masked layers, at most once per cooldown for the whole trigger.
/// Armed each time its level block is enabled; a LevelComponentTrigger can switch it on.
/// </summary>
public class DamagingTrigger : LevelComponent
{
	public override void Enable()
	{
		this.coolDown = true;
	}

	public override void Activate()
	{
		this.active = true;
	}

	private void OnTriggerStay2D(Collider2D other)
	{
		if (this.active && this.coolDown)
		{
			int layer = other.gameObject.layer;
			// True only when the object's layer bit is in the mask.
			if (this.layerMask == (this.layerMask | 1 << layer))
			{
				IDamageable component = other.gameObject.GetComponent<IDamageable>();
				if (component != null)
				{
					component.Hit(1, HitType.Shot, Owner.none);
					this.coolDown = false;
					base.StartCoroutine(this.CoolDownCoroutine());
				}
			}
		}
	}

	private IEnumerator CoolDownCoroutine()
	{
		yield return new WaitForSeconds(this.coolDownDuration);
		this.coolDown = true;
		yield break;
	}

	[SerializeField]
	private LayerMask layerMask;

	[SerializeField]
	private float coolDownDuration;

	public bool active;

	private bool coolDown;
}
