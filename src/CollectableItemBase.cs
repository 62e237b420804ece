/*
 * Base class for pickups that drift down with the level and are collected when a player touches
 * them. Enable resets the collider, tint and particles. A trigger contact calls TryPickUp; on
 * success it disables the collider and runs a fade-out that spawns the grab effect, calls
 * CollectItem, and may play a voice line before deactivating. Subclasses change what counts as a
 * valid pickup and what collecting does.
 */
using System.Collections;
using UnityEngine;

public class CollectableItemBase : PooledObjectMoveWithLevel
{
	[SerializeField]
	protected Collider2D coll2D;
	[SerializeField]
	protected ParticleSystemController particleSystemController;
	[SerializeField]
	protected SpriteRenderer spriteRenderer;
	[SerializeField]
	protected PooledObjectData grabFXData;
	[SerializeField]
	protected float speed;
	[SerializeField]
	protected SoundData grabSound;
	[SerializeField]
	protected SoundData voiceSound;
	protected ObjectPool grabFXPool;
	public override void Initialize()
	{
		grabFXPool = GameManager.instance.poolManager.GetPool(grabFXData, Owner.none);
		base.Initialize();
	}
	public override void Enable()
	{
		base.Enable();
		EnableCollectableItem();
	}
	protected virtual void EnableCollectableItem()
	{
		coll2D.enabled = true;
		// Red and blue are fixed and green is random on each spawn, so each item gets a slightly
		// different tint.
		spriteRenderer.color = new Color(1f, Random.value, 0.9f, 1f);
		particleSystemController.Play();
	}
	protected override void Update()
	{
		// Moves at level speed plus its own extra speed, and deactivates once below y = -10.
		trsf.localPosition += down * (levelManager.speed + speed) * Time.deltaTime;
		if (trsf.localPosition.y < -10f)
		{
			base.gameObject.SetActive(value: false);
		}
	}
	protected void OnTriggerEnter2D(Collider2D collider)
	{
		PlayerManager component = collider.GetComponent<PlayerManager>();
		if (TryPickUp(component))
		{
			// Disabling the collider first stops later triggers from collecting the same item
			// twice.
			coll2D.enabled = false;
			StartCoroutine(DisappearCoroutine(component));
		}
	}
	protected virtual bool TryPickUp(PlayerManager playerManager)
	{
		return playerManager != null;
	}
	protected virtual void CollectItem(PlayerManager playerManager)
	{
		SoundPlayer.instance.PlaySound(grabSound);
	}
	private IEnumerator DisappearCoroutine(PlayerManager playerManager)
	{
		grabFXPool.ActivateAndSetPosition(trsf.localPosition);
		particleSystemController.Stop();
		CollectItem(playerManager);
		// The fade takes a quarter second, because t falls from 1 at four per second.
		float t = 1f;
		while (t > 0f)
		{
			spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, t);
			yield return null;
			t -= Time.deltaTime * 4f;
		}
		spriteRenderer.color = new Color(spriteRenderer.color.r, spriteRenderer.color.g, spriteRenderer.color.b, 0f);
		// The voice line waits another half second after the fade, since t falls from 1 at two per
		// second. Subclasses may set or clear voiceSound inside CollectItem.
		if (voiceSound != null)
		{
			t = 1f;
			while (t > 0f)
			{
				yield return null;
				t -= Time.deltaTime * 2f;
			}
			SoundPlayer.instance.PlaySound(voiceSound);
		}
		base.gameObject.SetActive(value: false);
	}
}
