/*
 * A head part that fires a laser. ShootLaser and StopLaser only set a request flag that
 * ShootLaserCoroutine follows: it grows the beam, damages overlaps on each waitFixedUpdate tick
 * while the beam is held, then shrinks it, with sound volume and pitch tracking the width.
 * StopLaserImmediate resets everything at once. Only area-of-effect hits while vulnerable damage
 * the head.
 */
using UnityEngine;
using System.Collections;

public class Boss05Head : Boss05Part
{
	[SerializeField] private Transform laserTransform = null;
	[SerializeField] private Renderer laserRenderer = null;
	[SerializeField] private Collider2D laserCollider = null;
	[SerializeField] private ContactFilter2D laserContactFilter = default;
	[SerializeField] private float laserWidth = 0f;
	[SerializeField] private float laserAnimationDuration = 0f;
	[SerializeField] private SoundData laserSound = null;

	private bool shootLaser;
	private bool shootingLaser;
	private Coroutine shootLaserCoroutine;
	private Collider2D[] laserColliderResults = new Collider2D[4];
	private int laserSoundID;
	/// <summary>
	/// This field is static, so every head shares it. Enable sets it to half the sound volume and
	/// OnDeath to the full volume, which affects any laser updated afterwards.
	/// </summary>
	private static float laserVolume;


	public override void Enable(bool spawn)
	{
		base.Enable(spawn);
		shootLaser = false;
		shootingLaser = false;
		laserTransform.localScale = new Vector3(0f, 16f, 1f);
		laserTransform.gameObject.SetActive(false);
		shootLaserCoroutine = null;

		laserSoundID = -1;
		laserVolume = laserSound.volume / 2f;
	}

	public override void SetSpriteRenderersSortingOrder(int order)
	{
		base.SetSpriteRenderersSortingOrder(order);
		laserRenderer.sortingOrder = order - 1;
	}

	/// <summary>
	/// Any rejected shot or overclock hit plays the invulnerable sound, even on a vulnerable head.
	/// Other rejected hit types stay silent.
	/// </summary>
	protected override bool CheckHit(HitType hitType)
	{
		if (!vulnerable || hitType != HitType.Aoe)
		{
			if(hitType == HitType.Shot || hitType == HitType.OverClock)
				SoundPlayer.instance.PlaySound(hitInvulnerableSound);
			return false;
		}

		if (!isActive)
			return false;
		return true;
	}
	
	public void ShootLaser()
	{
		if (!isActive)
			return;
		shootLaser = true;
		// If the previous laser is still retracting, meaning the coroutine is running with
		// shootingLaser false, it is stopped and restarted. The new run grows from the current
		// width because startScale is read from the transform.
		if (!shootingLaser)
		{
			if (shootLaserCoroutine != null)
			{
				StopCoroutine(shootLaserCoroutine);
				shootLaserCoroutine = null;
				SoundPlayer.instance.StopSound(ref laserSoundID);
			}
			shootLaserCoroutine = StartCoroutine(ShootLaserCoroutine());
		}
	}

	public void StopLaser()
	{
		shootLaser = false;
	}

	public void StopLaserImmediate()
	{
		shootLaser = false;
		if (shootLaserCoroutine != null)
		{
			StopCoroutine(shootLaserCoroutine);
			shootLaserCoroutine = null;
		}
		SoundPlayer.instance.StopSound(ref laserSoundID);

		laserTransform.gameObject.SetActive(false);
		laserTransform.localScale = new Vector3(0f, 16f, 1f);
		shootingLaser = false;
	}


	protected IEnumerator ShootLaserCoroutine()
	{
		shootingLaser = true;
		laserTransform.gameObject.SetActive(true);
		laserSoundID = SoundPlayer.instance.PlaySound(laserSound);

		Vector3 laserScale = laserTransform.localScale;
		Vector3 startScale = laserScale;
		float lerp = 0f;
		while (lerp < 1f)
		{
			// A stop request during growth skips the sustain stage and retracts from the width
			// reached so far.
			if(!shootLaser)
				break;

			laserScale.x = Mathf.Lerp(startScale.x, laserWidth, lerp);
			laserTransform.localScale = laserScale;
			float pitch = Mathf.Lerp(laserSound.pitch.x, laserSound.pitch.y, lerp);
			SoundPlayer.instance.SetAudioVolumeAndPitch(laserSoundID, lerp * laserVolume, pitch);
			yield return null;
			lerp += Time.deltaTime / laserAnimationDuration;
		}
		if (shootLaser)
		{
			laserScale.x = laserWidth;
			laserTransform.localScale = laserScale;
			SoundPlayer.instance.SetAudioVolumeAndPitch(laserSoundID, laserVolume, laserSound.pitch.y);
			while (shootLaser)
			{
				// At most four overlaps are read per tick. Each one with an IDamageable takes 1
				// Shot damage per tick while the beam is held.
				int contactsCount = Physics2D.OverlapCollider(laserCollider, laserContactFilter, laserColliderResults);
				SoundPlayer.instance.SetAudioVolume(laserSoundID, laserVolume);
				for (int i = 0; i < contactsCount; i++)
				{
					IDamageable damageable = laserColliderResults[i].GetComponent<IDamageable>();
					if (damageable != null)
						damageable.Hit(1, HitType.Shot, Owner.none);
				}

				yield return boss.waitFixedUpdate;
			}
		}

		// Cleared before retracting so that ShootLaser can interrupt the fade.
		shootingLaser = false;

		startScale = laserScale;
		lerp = 1f;
		while (lerp > 0f)
		{
			laserScale.x = Mathf.Lerp(0f, startScale.x, lerp);
			laserTransform.localScale = laserScale;
			float pitch = Mathf.Lerp(laserSound.pitch.x, laserSound.pitch.y, lerp);
			SoundPlayer.instance.SetAudioVolumeAndPitch(laserSoundID, lerp * laserVolume, pitch);
			yield return null;
			lerp -= Time.deltaTime / laserAnimationDuration;
		}
		laserScale.x = 0f;
		laserTransform.localScale = laserScale;

		SoundPlayer.instance.StopSound(ref laserSoundID);
		laserTransform.gameObject.SetActive(false);
		shootLaserCoroutine = null;
	}

	protected override void OnDeath()
	{
		base.OnDeath();
		// Dying only requests a stop, so the beam still retracts with its animation.
		StopLaser();
		laserVolume = laserSound.volume;
	}
}
