/*
 * Turns Shoot and StopShoot into an active flag that FixedUpdate follows. Each step, FixedUpdate
 * ramps power, scales the beam to the distance CastRay returns, and fades the looping sound.
 * Initialize must run before Enable or FixedUpdate because they use the cached transform and
 * buffers. Enable resets power, timers and the sound index.
 */
using UnityEngine;

/// <summary>
/// Beam weapon: width grows over startShootDurtation while active and shrinks over endShootDurtation after, with scale,
/// sound and damage following power.
/// </summary>
public class RayProjectile : MonoBehaviour {

	[SerializeField] private RayProjectileData data;
	[SerializeField] protected SoundData soundData;

	private static readonly Vector3 zero = new Vector3(0, 0, 0);

	private Transform trsf;
	private bool active;

	/// <summary>
	/// hit holds only the nearest blocker. hitZone collects up to 10 damageable colliders.
	/// </summary>
	private RaycastHit2D[] hit;
	private Collider2D[] hitZone;

	private float power;
	/// <summary>
	/// Minimum firing time. StopShoot is ignored until it runs out.
	/// </summary>
	private float holdTimer;

	private float fxTimer;
	/// <summary>
	/// Beam x from the previous step. The non-pass-through damage box spans from it to the current
	/// x.
	/// </summary>
	private float lastPositionX;
	private float damageTimer;

	/// <summary>
	/// -1 means no sound is playing. FixedUpdate starts a sound when active and the index is
	/// negative.
	/// </summary>
	private int audioSourceIndex;
	private ObjectPool impactFXPool;

	public Owner owner;

	public void Initialize (Owner _owner) {

		owner = _owner;

		trsf = transform;

		hit = new RaycastHit2D[1];
		hitZone = new Collider2D[10];

		MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
		meshRenderer.sortingLayerName = "Player";
		meshRenderer.sortingOrder = -1;

		if (owner != Owner.none)
		{
			MaterialPropertyBlock propertyBlock = new MaterialPropertyBlock();

			meshRenderer.GetPropertyBlock(propertyBlock);

			if (MainManager.instance.playersCount > 1)
			{	
				propertyBlock.SetFloat(CameraPrecull.playerIndexID, (int)owner);
			}

			// Overclock beams keep their material colour instead of the owner's.
			if(!data.isOverClock)
				propertyBlock.SetColor("_OwnerColor", MainManager.instance.playersColors.colors[(int)owner]);

			meshRenderer.SetPropertyBlock(propertyBlock);

			if(data.impactFX != null)
				impactFXPool = GameManager.instance.poolManager.GetPool(data.impactFX, owner);
		}
		else
		{
			if(data.impactFX != null)
				impactFXPool = GameManager.instance.poolManager.GetPool(data.impactFX, Owner.none);
		}
	}

	public void Enable()
	{
		active = false;
		trsf.localScale = zero;

		power = 0f;

		audioSourceIndex = -1;

		damageTimer = 0;
		fxTimer = 0;

		holdTimer = 0;
	}

	private void OnEnable()
	{
		if (owner != Owner.none)
		{
			PlayerSwitcher.OnSwitch += OnSwitch;
		}
	}

	private void OnDisable()
	{
		SoundPlayer.instance.StopSound(ref audioSourceIndex);

		if (owner != Owner.none)
		{
			PlayerSwitcher.OnSwitch -= OnSwitch;
		}
	}

	/// <summary>
	/// Only the first call of a burst starts the hold timer. Returns true while power is still 0.
	/// </summary>
	public bool Shoot()
	{
		if (!active)
		{
			active = true;
			holdTimer = data.holdDuration;
		}

		if (power <= 0f)
		{
			return true;
		}

		return false;
	}

	public void StopShoot()
	{
		if(holdTimer <= 0)
			active = false;
	}

	/// <summary>
	/// Clears the hold timer so the beam fades at once.
	/// </summary>
	public void ForceStopShoot()
	{
		holdTimer = 0;
		active = false;
	}

	private void OnSwitch(int playerIndex, bool switchStat)
	{
		if(playerIndex == (int)owner)
		{
			// Resets the stored x so the next damage box starts at the current position.
			lastPositionX = trsf.position.x;
		}
	}

	
	void FixedUpdate()
	{
		if(holdTimer >= 0f)
			holdTimer -= Time.fixedDeltaTime;

		if (active)
		{
			if(power < 1)
			{
				// Power ramps up. For example, startShootDurtation 0.5 with a step of 0.02 s adds
				// 0.04 per step and reaches 1 after 25 steps.
				power = Mathf.Clamp01(power + Time.fixedDeltaTime / data.startShootDurtation);
			}
			else
			{
				power = 1;
			}

			float currentWidth = power * data.width;
			float distance = CastRay(currentWidth);

			trsf.localScale = new Vector3(currentWidth, distance, 1);

			if (soundData != null)
			{
				// The first active step starts the sound. Later steps set volume from 0 up to
				// soundData.volume and pitch from pitch.x to pitch.y, following power.
				if (audioSourceIndex < 0)
				{
					audioSourceIndex = SoundPlayer.instance.PlaySound(soundData);
				}
				else
				{
					SoundPlayer.instance.SetAudioVolumeAndPitch(
						audioSourceIndex,
						Mathf.Lerp(0f, soundData.volume, power),
						Mathf.Lerp(soundData.pitch.x, soundData.pitch.y, power));
				}
			}
		}
		else
		{

			if (power > 0f)
			{
				// Power ramps down over endShootDurtation. CastRay gets half the width here, which
				// narrows the damage box of a pass-through beam.
				power = Mathf.Clamp01(power - Time.fixedDeltaTime / data.endShootDurtation);

				float currentWidth = power * data.width;
				float distance = CastRay(currentWidth / 2);

				trsf.localScale = new Vector3(currentWidth, distance, 1);

				if(audioSourceIndex >= 0)
				{
					SoundPlayer.instance.SetAudioVolumeAndPitch(
						audioSourceIndex,
						Mathf.Lerp(0f, soundData.volume, power),
						Mathf.Lerp(soundData.pitch.x, soundData.pitch.y, power));
				}
			}
			else
			{
				power = 0f;
				trsf.localScale = zero;

				if (audioSourceIndex >= 0)
				{
					SoundPlayer.instance.StopSound(ref audioSourceIndex);
				}
			}
		}

		// Timers run past 0 and then stop. A value of 0 or below means the next effect or damage
		// may fire.
		if(fxTimer >= 0)
			fxTimer -= Time.fixedDeltaTime;

		if (damageTimer >= 0)
			damageTimer -= Time.fixedDeltaTime;

		lastPositionX = trsf.position.x;
	}

	private float CastRay(float width)
	{
		float distance;
		Vector2 origin = (Vector2)trsf.position;
		Vector2 direction = trsf.up;

		int hitCount = Physics2D.RaycastNonAlloc(
			origin,
			direction,
			hit,
			data.range,
			data.blockingLayerMask.value,
			-10,
			10);

		if (hitCount > 0)
		{
			distance = hit[0].distance;

			// Blockers on layer 22 still cut the beam short but spawn no impact effect.
			if(hit[0].collider.gameObject.layer != 22) 
			{
				if(fxTimer <= 0)
				{
					if(impactFXPool != null)
						impactFXPool.ActivateAndSetPosition(hit[0].point);
		
					fxTimer = 0.025f;
				}
			}
		}
		else
		{
			distance = data.range;
		}

		// damageTimer is reset only when an IDamageable is hit, so with no target the check runs
		// every step.
		if (damageTimer <= 0)
		{
			if (data.passThrough)
			{
				// OverlapArea treats the two points as opposite corners of an axis-aligned box.
				// For an upright beam at (0,0) with width 0.5 and distance 4, the corners are
				// (0.5,0) and (-0.5,4).
				Vector2 movedLeftRight = (Vector2)(trsf.right * width);
				Vector2 topleftPoint = origin + movedLeftRight;
				Vector2 bottomrightPoint = origin - movedLeftRight + direction * (distance);

				hitCount = Physics2D.OverlapAreaNonAlloc(
					topleftPoint,
					bottomrightPoint,
					hitZone,
					data.damageLayerMask.value,
					-10,
					10);

				for (int i = 0; i < hitCount; i++)
				{
					IDamageable damageable = hitZone[i].GetComponent<IDamageable>();

					if (damageable != null)
					{
						damageable.Hit(data.damages, data.hitType, owner);

						damageTimer = data.damagesFrequency;
					}
				}
			}
			else
			{
				// The box runs from the origin to lastPositionX raised by distance plus 0.1, so it
				// covers sideways movement since the last step. For example, origin (2,0),
				// lastPositionX 1 and distance 4 give (2,0) to (1,4.1).
				Vector2 bottomrightPoint = new Vector2(lastPositionX, origin.y) + direction * (distance+0.1f);

				hitCount = Physics2D.OverlapAreaNonAlloc(
					origin,
					bottomrightPoint,
					hitZone,
					data.damageLayerMask.value,
					-10,
					10);

				for (int i = 0; i < hitCount; i++)
				{
					IDamageable damageable = hitZone[i].GetComponent<IDamageable>();

					if (damageable != null)
					{
						damageable.Hit(data.damages, data.hitType, owner);

						damageTimer = data.damagesFrequency; 
					}
				}
			}
		}

		return distance;
	}
}
