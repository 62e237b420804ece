/*
 * Pooled marker for a player waiting to respawn, which drifts by moveSpeed each frame. While
 * anything on layerMask is within radius, raiseTimer climbs at raiseSpeed, the healing loop plays
 * with a pitch from the curve, and the player's icon fades in. When the timer reaches 1 and no
 * blocking collider sits at the centre, it respawns that player there and fades out; losing the
 * overlap rewinds the timer at rewindSpeed. Enable uses the playerIndex and icon colour set by
 * SetOwner. The OnDestroyGhosts subscription made in Enable is removed in OnDisable.
 */
using System.Collections;
using UnityEngine;

public class CollectablePlayerGhost : PooledObject, IPoolable, IOwner
{
	[SerializeField]
	private SpriteRenderer spriteRenderer;
	[SerializeField]
	private SpriteRenderer circleRenderer;
	[SerializeField]
	private SpriteRenderer iconRenderer;
	[SerializeField]
	private ParticleSystem pSystem;
	[SerializeField]
	private float radius;
	[SerializeField]
	private float raiseSpeed;
	[SerializeField]
	private float rewindSpeed;
	[SerializeField]
	private LayerMask layerMask;
	[SerializeField]
	private LayerMask blockingLayerMask;
	[SerializeField]
	private Vector3 moveSpeed;
	[SerializeField]
	private SoundData healingLoopSound;
	[SerializeField]
	private AnimationCurve healingLoopPitchCurve;
	[SerializeField]
	private SoundData healingEndSound;
	private Collider2D[] result;
	private bool raised;
	private int playerIndex;
	private float raiseTimer;
	private Color spriteRendererStartColor;
	private Color circleRendererStartColor;
	private Color iconRendererStartColor;
	private Transform trsf;
	private int healingLoopSoundID;
	public override void Initialize()
	{
		base.Initialize();
		// A one-element buffer is enough, because Update only needs to know whether anything
		// overlaps.
		result = new Collider2D[1];
		trsf = base.transform;
		spriteRendererStartColor = spriteRenderer.color;
		circleRendererStartColor = circleRenderer.color;
		// -1 means no healing loop is playing; PlayHealingSound starts one only while the ID is
		// negative.
		healingLoopSoundID = -1;
	}
	public override void Enable()
	{
		base.Enable();
		raised = false;
		raiseTimer = 0f;
		// Alphas are reset on each reuse because the fade-out leaves the sprite and circle
		// transparent.
		spriteRendererStartColor.a = 1f;
		circleRendererStartColor.a = 1f;
		iconRendererStartColor.a = 0f;
		spriteRenderer.color = spriteRendererStartColor;
		circleRenderer.color = circleRendererStartColor;
		iconRenderer.color = iconRendererStartColor;
		int currentWeaponIndex = GameManager.instance.playersManager.players[playerIndex].currentWeaponIndex;
		spriteRenderer.sprite = MainManager.instance.playerWeaponDatas[currentWeaponIndex].collectableSprite;
		GameManager.OnDestroyGhosts += MakeDisappear;
	}
	/// <summary>
	/// Stopping the loop here keeps it from playing on if the ghost is deactivated mid-heal.
	/// Unsubscribing pairs with the += in Enable, so pooled reuse doesn't stack handlers.
	/// </summary>
	protected override void OnDisable()
	{
		base.OnDisable();
		StopHealingSound();
		GameManager.OnDestroyGhosts -= MakeDisappear;
	}
	public void SetOwner(Owner _owner)
	{
		// The Owner value is cast straight to a player index, which is used for the players list
		// and the colour table.
		playerIndex = (int)_owner;
		iconRendererStartColor = MainManager.instance.playersColors.colors[playerIndex];
	}
	protected void Update()
	{
		// Above y = 10 the ghost is deactivated, whether or not it was raised.
		if (trsf.localPosition.y > 10f)
		{
			base.gameObject.SetActive(value: false);
		}
		else
		{
			// Once raised, the ghost stops moving and checking, so the respawn can only start
			// once.
			if (raised)
			{
				return;
			}
			trsf.localPosition += moveSpeed * Time.deltaTime;
			if (Physics2D.OverlapCircleNonAlloc(trsf.position, radius, result, layerMask) > 0)
			{
				raiseTimer += Time.deltaTime * raiseSpeed;
				if (!pSystem.isPlaying)
				{
					pSystem.Play();
				}
				PlayHealingSound();
				// At full progress the timer is held at 1. If something blocking sits at the
				// centre point, the ghost keeps drifting and retries each frame until the point is
				// clear.
				if (raiseTimer >= 1f)
				{
					raiseTimer = 1f;
					if (!CheckOverlap())
					{
						raised = true;
						GameManager.instance.playersManager.StartRespawnPlayerCoroutine(playerIndex, trsf.localPosition);
						if (pSystem.isPlaying)
						{
							pSystem.Stop();
						}
						StopHealingSound();
						SoundPlayer.instance.PlaySound(healingEndSound);
						StartCoroutine(DisappearCoroutine(waitSlowDown: true));
					}
				}
				else
				{
					// Icon alpha is half the progress, so raiseTimer 0.6 gives 0.3; it only jumps
					// to 1 in the fade-out.
					iconRendererStartColor.a = raiseTimer * 0.5f;
					iconRenderer.color = iconRendererStartColor;
				}
			}
			else
			{
				// Progress decays instead of resetting, so a short break in the overlap doesn't
				// lose all of it.
				raiseTimer -= Time.deltaTime * rewindSpeed;
				if (pSystem.isPlaying)
				{
					pSystem.Stop();
				}
				StopHealingSound();
				if (raiseTimer <= 0f)
				{
					raiseTimer = 0f;
				}
				else
				{
					iconRendererStartColor.a = raiseTimer * 0.5f;
					iconRenderer.color = iconRendererStartColor;
				}
			}
		}
	}
	/// <summary>
	/// Handler for GameManager.OnDestroyGhosts. Setting raised freezes Update, so no respawn can
	/// start during the fade.
	/// </summary>
	private void MakeDisappear()
	{
		raised = true;
		StartCoroutine(DisappearCoroutine(waitSlowDown: false));
	}
	private void PlayHealingSound()
	{
		if (healingLoopSoundID < 0)
		{
			healingLoopSoundID = SoundPlayer.instance.PlaySoundFadeIn(healingLoopSound, 0.25f);
		}
		// Pitch is re-evaluated on each overlapping frame, following the curve at the current
		// progress.
		SoundPlayer.instance.SetAudioPitch(healingLoopSoundID, healingLoopPitchCurve.Evaluate(raiseTimer));
	}
	private void StopHealingSound()
	{
		if (healingLoopSoundID >= 0)
		{
			SoundPlayer.instance.StopSoundFadeOut(ref healingLoopSoundID, 0.5f);
		}
	}
	private bool CheckOverlap()
	{
		Collider2D collider2D = Physics2D.OverlapPoint(trsf.position, blockingLayerMask);
		return collider2D != null;
	}
	private IEnumerator DisappearCoroutine(bool waitSlowDown)
	{
		if (waitSlowDown)
		{
			// After a respawn the fade waits for the players manager's changeSpeedWait; the
			// OnDestroyGhosts path fades at once.
			yield return GameManager.instance.playersManager.changeSpeedWait;
		}
		iconRendererStartColor.a = 1f;
		iconRenderer.color = iconRendererStartColor;
		// Fades the sprite and circle over about a quarter second, with alpha dropping by 4 per
		// second.
		for (float i = 1f; i >= 0f; i -= Time.deltaTime * 4f)
		{
			spriteRendererStartColor.a = i;
			circleRendererStartColor.a = i;
			spriteRenderer.color = spriteRendererStartColor;
			circleRenderer.color = circleRendererStartColor;
			yield return null;
		}
		base.gameObject.SetActive(value: false);
	}
	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.green;
		Gizmos.DrawWireSphere(base.transform.position, radius);
	}
}
