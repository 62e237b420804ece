/*
 * A hittable level object with a life counter that flashes red on non-lethal hits and, on the
 * first lethal hit, awards score through OnDestruction, then fades out and deactivates itself.
 * Initialize caches components and must precede Enable, which resets life, color and collider for
 * reuse. Subclasses extend OnDestruction to add effects. Collisions with objects on layers in
 * dieCollisionMask damage it, and it can also damage layer 8 objects that implement IDamageable.
 */
using System.Collections;
using UnityEngine;

public class Destructible : LevelComponent, IDamageable
{
	[SerializeField]
	private DestructibleData data;

	protected SpriteRenderer spriteRenderer;
	protected Collider2D coll2D;
	
	protected int currentLife;
	protected bool dying;

	protected Transform trsf;

	protected Coroutine hitCoroutine;

	public override void Initialize()
	{
		data.Setup();

		trsf = transform;
		spriteRenderer = GetComponent<SpriteRenderer>();
		coll2D = GetComponent<Collider2D>();
	}

	public override void Enable()
	{
		gameObject.SetActive(true);
		
		dying = false;
		currentLife = data.startLife;
		spriteRenderer.color = new Color(0f, 0f, 0f, 1f);
		
		coll2D.enabled = true;
	}

	public virtual void Hit(int damages, HitType hitType, Owner owner)
	{
		currentLife -= damages;

		if(currentLife <= 0)
		{
			// Clamped so extra damage keeps life at zero.
			currentLife = 0;
			
			// DestroyCoroutine sets dying before its first yield, so any later lethal hit skips a
			// second destruction and score award.
			if(!dying)
			{
				Vector3 center = trsf.TransformPoint(new Vector3(coll2D.offset.x, coll2D.offset.y, 0));

				OnDestruction(center, owner);

				StartCoroutine(DestroyCoroutine(center));
			}
		}
		else
		{
			if(hitCoroutine != null)
			{
				StopCoroutine(hitCoroutine);
			}

			// A new hit restarts the red flash from its start.
			hitCoroutine = StartCoroutine(HitCouroutine());
		}
	}

	protected IEnumerator HitCouroutine()
	{
		spriteRenderer.color = new Color(1f, 0f, 0f, 1f);

		// The wait comes from the shared data rather than being created per hit.
		yield return data.waitHit;

		spriteRenderer.color = new Color(0f, 0f, 0f, 1f);
	}

	protected IEnumerator DestroyCoroutine(Vector3 position)
	{
		dying = true;

		coll2D.enabled = false;
		
		StatsManager.instance.AddToDestructibleKills();
		
		data.destroyFXPool.ActivateAndSetPosition(position);
		
		// value falls from 1 to 0 over deathAnimationDuration; the color goes from opaque black
		// toward transparent red.
		float value = 1;
		while(value > 0)
		{
			value -= Time.deltaTime / data.deathAnimationDuration;
			spriteRenderer.color = new Color(1f - value, 0f, 0f, value);
			yield return null;
		}

		spriteRenderer.color = new Color(0f, 0f, 0f, 0f);

		gameObject.SetActive(false);
	}

	protected virtual void OnDestruction(Vector3 position, Owner owner)
	{
		if(data.score > 0)
		{
			GameManager.instance.scoreManager.ActivateCollectableScore(position, owner, data.score, 0, false, true);
		}
	}

	private void OnCollisionEnter2D(Collision2D coll)
	{
		// True when the bit for the other object's layer is set in the mask.
		if(((1 << coll.gameObject.layer) & data.dieCollisionMask) == (1 << coll.gameObject.layer))
		{
			Hit(data.collisionDamages, HitType.Collision, Owner.none);
		}

		// Runs even when the other object is on a mask layer, so one collision can damage both
		// sides.
		if(data.collisionDamagesToPlayer > 0)
		{
			if(coll.gameObject.layer == 8)
			{
				IDamageable playerDamageable = coll.gameObject.GetComponent<IDamageable>();
				
				if(playerDamageable != null)
				{
					playerDamageable.Hit(data.collisionDamagesToPlayer, HitType.Collision, Owner.none);
				}
			}
		}
	}
}
