/*
 * Runs one damageable core of a boss. Initialize links it to its parent Boss02, its lasers and its
 * weapons, and returns its difficulty-scaled life. Enable resets it for a new fight. The boss then
 * drives it from outside: Phase0 aims and fires the weapons, and Phase2 runs each fixed step to
 * spin the core, move it in a circle around startingPosition, set the electric loop pitch and pass
 * the step's rotation to each laser. ChangeRotation and ChangeMovementAmplitude ease the spin
 * speed and circle radius that Phase2 reads. Damage counts only while vulnerable is set, and at
 * zero life a destruction sequence drops collectables and hides the core.
 */
using UnityEngine;
using System.Collections;

public class Boss02Core : MonoBehaviour, IDamageable
{
	[SerializeField] private int life;
	public BossWeaponManager bossWeaponManager;
	public Transform weaponsTransform;

	[HideInInspector] public Transform trsf;
	[HideInInspector] public SpriteRenderer spriteRenderer;
	public SpriteRenderer glowSprite;
	[SerializeField] private ParticleSystem[] circleBurstChargeFX;
	[HideInInspector] public Collider2D[] coll2D;
	[HideInInspector] public bool vulnerable;
	[HideInInspector] public bool isActive;
	/// <summary>
	/// Set in Enable from the core's x position. It is compared with each player's switchStat to
	/// decide which players the lasers can hurt.
	/// </summary>
	public bool switchStat;
	[HideInInspector] public bool shoot;
	[HideInInspector] public int[] weaponsToUse;
	[HideInInspector] public Vector3 startingPosition;

	[SerializeField] private Boss02Laser[] lasers;
	[SerializeField] private ParticleSystem lighting;
	[SerializeField] private SoundData electricLoopSound;
	[SerializeField] private Vector2 electricLoopSoundPitchFromValues;
	[SerializeField] private Vector2 electricLoopSoundPitchToValues;
	[SerializeField] private SoundData hitInvulnerableSound;
	[SerializeField] private CollectableDropData collectableDropData;
	[SerializeField] private BossDestructionData[] bossDestructionDatas;

	private int startLife;
	private int currentLife;
	private int overClockBonus;
	private float targetRotationSpeed;
	private float rotationSpeed;
	private float rotationAcceleration;
	private float targetAmplitude;
	private float currentAmplitude;
	private float amplitudeAcceleration;
	private Boss02 boss;
	private bool dying;
	private ParticleSystem.EmissionModule emissionModule;
	private Coroutine hitCoroutine;
	private Coroutine changeRotationCoroutine;
	private Coroutine changeMovementAmplitudeCoroutine;
	private Vector3 oldPosition;
	private int electricLoopSoundID;

	public int Initialize(Boss02 parentBoss)
	{
		boss = parentBoss;
		trsf = this.transform;
		spriteRenderer = GetComponent<SpriteRenderer>();
		coll2D = GetComponents<Collider2D>();

		targetRotationSpeed *= GameManager.instance.difficultyFactor1;

		emissionModule = lighting.emission;
		for (int i = 0; i < lasers.Length; i++)
		{
			lasers[i].Initialize(parentBoss, this);
		}
		for (int i = 0; i < bossDestructionDatas.Length; i++)
		{
			bossDestructionDatas[i].Setup();
		}
		// The bonus uses the unscaled serialized life. startLife is then replaced by the
		// difficulty-scaled value.
		overClockBonus = boss.GetOverClockBonus(life);
		// calculate the core life
		startLife = boss.SetLifeAccordingToDifficulty(life, true);
		// initialize weapons
		bossWeaponManager.Initialize();
		// Returned to the caller; Enable copies it into currentLife on each reset.
		return startLife;
	}

	public void Enable()
	{
		gameObject.SetActive(true);
		glowSprite.enabled = true;
		currentLife = startLife;
		targetRotationSpeed = 0;
		rotationSpeed = 0;
		rotationAcceleration = 0;
		targetAmplitude = 0;
		currentAmplitude = 0;
		amplitudeAcceleration = 0;
		vulnerable = false;
		dying = false;
		isActive = true;
		shoot = false;
		trsf.localRotation = new Quaternion(0, 0, 0, 1);
		oldPosition = trsf.localPosition;
		// -1 means no loop sound is playing until StartElectricLoopSound stores an ID. Phase2 sets
		// the pitch on whatever ID is stored.
		electricLoopSoundID = -1;
		// Lightning emission starts at zero and grows with damage in Hit.
		emissionModule.rateOverTime = 0;
		lighting.Play(false);
		EnableColliders(true);
		switchStat = PlayersSwitchManager.GetSwitchStatFromPosition(trsf.position.x);
		for (int i = 0; i < lasers.Length; i++)
		{
			lasers[i].gameObject.SetActive(false);
		}
	}

	public void Phase0()
	{
		// Does nothing once the destruction sequence has started or the core is inactive.
		if (dying || !isActive) return;
		PlayerManager playerManager = GameManager.instance.targetFinder.GetTargetPlayer(trsf.position, switchStat);
		if (playerManager != null)
		{
			// Points the weapon mount from the core toward the chosen player. With no player, the
			// weapons are stopped instead.
			weaponsTransform.up = playerManager.trsf.localPosition - trsf.position;
			Shoot();
		}
		else
		{
			bossWeaponManager.StopShoot(weaponsToUse);
		}
	}

	public void StartElectricLoopSound()
	{
		electricLoopSoundID = SoundPlayer.instance.PlaySoundFadeIn(electricLoopSound, 0.5f);
	}

	public void Phase2(float evolution)
	{
		// rotate the core gameobject
		float deltaAngle = rotationSpeed * Time.fixedDeltaTime;
		// Rotate adds to the current angle, so rotationSpeed is in degrees per second and
		// deltaAngle is this step's sweep. The same deltaAngle goes to each laser for its hit
		// test.
		trsf.Rotate(new Vector3(0, 0, deltaAngle));

		// move it in a circle around its starting position
		float offsetX = Mathf.Sin(evolution) * currentAmplitude;
		float offsetY = Mathf.Cos(evolution) * currentAmplitude;
		trsf.localPosition = startingPosition + new Vector3(offsetX, offsetY, 0);

		// update sound
		float velocity = (trsf.localPosition - oldPosition).magnitude * Time.fixedDeltaTime;
		oldPosition = trsf.localPosition;
		float pitch = MathUtilities.RemapValueClamped(velocity, electricLoopSoundPitchFromValues.x, electricLoopSoundPitchFromValues.y, electricLoopSoundPitchToValues.x, electricLoopSoundPitchToValues.y);
		SoundPlayer.instance.SetAudioPitch(electricLoopSoundID, pitch);

		for (int i = 0; i < lasers.Length; i++)
		{
			lasers[i].DoFixedUpdate(deltaAngle);
		}
	}

	public void Shoot()
	{
		// The shoot flag chooses between firing the selected weapons and stopping them at once.
		if (shoot)
		{
			bossWeaponManager.Shoot(weaponsToUse);
		}
		else
		{
			bossWeaponManager.StopShootImmediate(weaponsToUse);
		}
	}

	public void EnableLasers()
	{
		for (int i = 0; i < lasers.Length; i++)
		{
			lasers[i].Enable();
		}
	}

	public void DisableLasers()
	{
		for (int i = 0; i < lasers.Length; i++)
		{
			lasers[i].Disable();
		}
	}

	public void Hit(int damages, HitType hitType, Owner owner)
	{
		// While invulnerable, no damage is taken. Only Shot and OverClock hits play the feedback
		// sound.
		if (!vulnerable)
		{
			if (hitType == HitType.Shot || hitType == HitType.OverClock)
			{
				if (hitInvulnerableSound != null)
				{
					SoundPlayer.instance.PlaySound(hitInvulnerableSound);
				}
			}
			return;
		}
		currentLife -= damages;

		// Fraction of life lost, squared so the lightning grows slowly at first. With half the
		// life lost, 0.25 × 50 = 12.5 particles per second.
		float lifePercent = (startLife - currentLife) / (float)startLife;
		emissionModule.rateOverTime = lifePercent * lifePercent * 50;

		if (currentLife <= 0)
		{
			// Caps the damage sent to the gauge at the life actually left. For example, life 3 hit
			// for 5 gives currentLife -2, so damages becomes 3.
			damages += currentLife;
			currentLife = 0;
			// dying keeps further hits from starting the destruction a second time.
			if (!dying)
			{
				StartCoroutine(DestroyCoroutine(owner));
			}
		}
		else
		{
			// Stopping the previous flash keeps its late color reset from cutting the new flash
			// short.
			if (hitCoroutine != null)
			{
				StopCoroutine(hitCoroutine);
			}
			hitCoroutine = StartCoroutine(HitCouroutine());
		}

		boss.UpdateBossLifeGauge(damages);
	}

	public void PlayCircleBurstChargeFX()
	{
		for (int i = 0; i < circleBurstChargeFX.Length; i++)
		{
			circleBurstChargeFX[i].Play(false);
		}
	}

	public void ChangeRotation(float rotation, float acceleration)
	{
		targetRotationSpeed = rotation;
		rotationAcceleration = acceleration;
		if (changeRotationCoroutine != null)
		{
			StopCoroutine(changeRotationCoroutine);
		}
		changeRotationCoroutine = StartCoroutine(ChangeRotationCoroutine());
	}

	public void ChangeMovementAmplitude(float amplitude, float acceleration)
	{
		targetAmplitude = amplitude;
		amplitudeAcceleration = acceleration;
		if (changeMovementAmplitudeCoroutine != null)
		{
			StopCoroutine(changeMovementAmplitudeCoroutine);
		}
		changeMovementAmplitudeCoroutine = StartCoroutine(ChangeMovementAmplitudeCoroutine());
	}

	public IEnumerator ChangeRotationCoroutine()
	{
		// Eases rotationSpeed from its value at the start to targetRotationSpeed through
		// boss.smoothCurve. Acceleration 0.5 takes about 2 seconds of fixed steps. Acceleration
		// must be positive for value to reach 1, and the loop ends exactly on the target.
		float value = 0;
		float prevRotationSpeed = rotationSpeed;
		while (value < 1)
		{
			value += Time.fixedDeltaTime * rotationAcceleration;
			rotationSpeed = Mathf.Lerp(prevRotationSpeed, targetRotationSpeed, boss.smoothCurve.Evaluate(value));
			yield return boss.waitFixedUpdate;
		}
		rotationSpeed = targetRotationSpeed;
	}

	public IEnumerator ChangeMovementAmplitudeCoroutine()
	{
		// Same easing as the rotation, applied to the circle radius that Phase2 reads.
		float value = 0;
		float prevAmplitude = currentAmplitude;
		while (value < 1)
		{
			value += Time.fixedDeltaTime * amplitudeAcceleration;
			currentAmplitude = Mathf.Lerp(prevAmplitude, targetAmplitude, boss.smoothCurve.Evaluate(value));
			yield return boss.waitFixedUpdate;
		}
		currentAmplitude = targetAmplitude;
	}

	private IEnumerator HitCouroutine()
	{
		// Marks the hit by setting only the red channel, keeping green and blue, and clears it
		// after boss.waitHit.
		spriteRenderer.color = new Color(1, spriteRenderer.color.g, spriteRenderer.color.b, 1);

		yield return boss.waitHit;

		spriteRenderer.color = new Color(0, spriteRenderer.color.g, spriteRenderer.color.b, 1);
	}

	private IEnumerator DestroyCoroutine(Owner owner)
	{
		// These flags are set first so that Phase0 and Hit stop acting on the core during the
		// sequence.
		dying = true;
		isActive = false;

		lighting.Stop(false);
		EnableColliders(false);
		DisableLasers();
		SoundPlayer.instance.StopSoundFadeOut(ref electricLoopSoundID, 0.5f);

		glowSprite.enabled = false;

		GameManager.instance.dropManager.SpawnCollectables(trsf.position, collectableDropData);

		SpriteRenderer[] spriteRenderers = new SpriteRenderer[] { spriteRenderer };
		// Waits for the boss's destruction effects to finish before hiding the core.
		yield return StartCoroutine(boss.PlayDestructionDataCoroutine(bossDestructionDatas, trsf, spriteRenderers, overClockBonus, owner, true));

		gameObject.SetActive(false);
	}

	public void EnableColliders(bool enable)
	{
		for (int i = 0; i < coll2D.Length; i++)
		{
			coll2D[i].enabled = enable;
		}
	}
}
