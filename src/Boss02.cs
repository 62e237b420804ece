/*
 * Drives a two-core boss through a spawn animation and up to three phases, each run as a coroutine
 * that steps on fixed-update waits. Initialize adds up the life that the cores and each
 * difficulty-allowed pattern couple return into per-phase totals, and Enable picks the starting
 * life from startingPhase. After spawning, Phase0Coroutine, Phase1Coroutine and Phase2Coroutine
 * each start the next one and update startingPhase as they go. Both cores are moved, recoloured
 * and re-sprited together, with core2 kept at switchoffset from core1. Phase 2 loops until neither
 * core is active and then destroys the boss.
 */
using UnityEngine;
using System.Collections;
using Rewired;

public class Boss02 : BossBase
{
	#region Referencies
	[Header("Referencies")]
	[SerializeField] private Boss02Core core1;
	[SerializeField] private Boss02Core core2;
	#endregion

	#region Spawn
	[Space]
	[Header("Spawn Animation")]
	[SerializeField] private Vector3 beginPosition;
	[SerializeField] private float goToBeginPositionDuration;
	[SerializeField] private float lightOnDuration;
	#endregion

	#region Phases

	#region Phase0
	[Space]
	[Header("Phase 0")]
	[SerializeField] private PatternCouple[] patternCouplesPhase0;
	[SerializeField] private Sprite phase0Sprite;
	/// <summary>
	/// Life returned by the phase-0 pattern couples allowed at the current difficulty, summed in
	/// Initialize.
	/// </summary>
	private int phase0Life;

	[System.Serializable]
	private class PatternCouple
	{
		public Boss02PartsPattern pattern1;
		public Boss02PartsPattern pattern2;
		public int[] weaponsToUse;
		public int circleBurstPatternCount;
		public Difficulty difficulty;
	}
	#endregion

	#region Phase 1
	[Space]
	[Header("Phase 1")]
	[SerializeField] private PatternCouple[] patternCouplesPhase1;
	[SerializeField] private float moveSpeedPhase1;
	[SerializeField] private float moveWaitPhase1;
	[SerializeField] private Transform[] leftPositionsPhase1;
	[SerializeField] private Transform[] rightPositionsPhase1;
	[SerializeField] private Sprite phase1Sprite;
	/// <summary>
	/// Loop flag for Phase1MoveCoroutine; it is checked only between moves, so the coroutine is
	/// also stopped explicitly.
	/// </summary>
	private bool phase1Move;
	private int phase1Life;
	#endregion

	#region Phase 2
	[Space]
	[Header("Phase 2")]
	[SerializeField] private float rotationSpeedPhase2;
	[SerializeField] private float rotationAccelerationPhase2;
	[SerializeField] private float evolutionSpeedPhase2;
	[SerializeField] private Vector2 randomAmplitudePhase2;
	[SerializeField] private float amplitudeAccelerationPhase2;
	[SerializeField] private Vector2 randomMovingDelayPhase2;
	[SerializeField] private Vector2 randomStaticDelayPhase2;
	[SerializeField] private Sprite phase2Sprite;
	public float finalCoreDestructionDuration;
	private bool phase2Move;
	private int phase2Life;
	#endregion

	#endregion

	#region Generic Values
	[Space]
	[Header("Generic Values")]
	public LayerMask raysHitLayer;
	/// <summary>
	/// One cached 0.25-second wait, so callers can yield it repeatedly without allocating a new
	/// WaitForSeconds each time.
	/// </summary>
	[HideInInspector] public WaitForSeconds waitLinkDoDamage = new WaitForSeconds(0.25f);
	#endregion

	#region FX & Shakes
	[Space]
	[Header("FXs & Shakes")]
	[SerializeField] private PooledObjectData hitWallFX;
	[SerializeField] private StackableShakeData grabPartsShake;
	[SerializeField] private StackableShakeData circleBurstShake;
	[SerializeField] private StackableShakeData hitWallShake;
	[HideInInspector] public ObjectPool hitWallFXPool;
	#endregion

	#region Audio
	[Space]
	[Header("Audio")]
	[SerializeField] private SoundData spawnSound;
	[SerializeField] private SoundData transitionSound;
	[SerializeField] private SoundData electricAttackSound;
	[SerializeField] private SoundData electricChargeSound;
	[SerializeField] private SoundData grab01Sound;
	[SerializeField] private SoundData grab02Sound;
	[SerializeField] private SoundData electricLoopSound;
	[SerializeField] private SoundData rotatingSound;
	[SerializeField] private SoundData impactSound;
	/// <summary>
	/// Holds -1 until Phase1MoveCoroutine stores the id of the rotating sound, and is set back to
	/// -1 by ResetBoss.
	/// </summary>
	private int rotatingSoundID = -1;
	#endregion

	#region Weapons
	[Space]
	[Header("Weapons")]
	public ParticleProjectile projectileParts_01;
	public ParticleProjectile projectileParts_02;
	public ParticleProjectile circleBurst;
	#endregion

	#region Coroutines
	/// <summary>
	/// Non-null while the one-second shake cooldown runs, which lets GrabPartsShake drop calls that
	/// arrive during it.
	/// </summary>
	private Coroutine grabPartsShakeCoroutine;
	/// <summary>
	/// Cleared by ChangeAmplitudeCoroutine when it ends, so Phase2Coroutine starts exactly one new
	/// amplitude cycle at a time.
	/// </summary>
	private Coroutine changeAmplitudeCoroutine;
	private Coroutine phase1MoveCoroutine;
	#endregion

	#region Animation Curves
	[Space]
	[Header("Animation Curves")]
	public AnimationCurve smoothCurve;
	public AnimationCurve easeInCurve;
	public AnimationCurve waveCurve;
	#endregion

	private Color glowColor;

	/// <summary>
	/// Order matters here: the cores and patterns must be initialized for their life to be summed,
	/// and glowColor must be read before ResetBoss sets the glow alpha to zero. For example, with
	/// two phase-0 couples where only the first is allowed at the current difficulty, only that
	/// couple's patterns are initialized and counted.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();

		totalLife = 0;
		phase0Life = 0;
		phase1Life = 0;
		phase2Life = 0;
		// The values returned by the cores become the phase-2 life, because Phase2Coroutine is the
		// phase that makes the cores vulnerable.
		phase2Life += core1.Initialize(this);
		phase2Life += core2.Initialize(this);
		for (int i = 0; i < patternCouplesPhase0.Length; i++)
		{
			// A couple above the current difficulty is not initialized and adds no life.
			if (MainManager.instance.difficulty >= patternCouplesPhase0[i].difficulty)
			{
				phase0Life += patternCouplesPhase0[i].pattern1.Initialize(this, core1);
				phase0Life += patternCouplesPhase0[i].pattern2.Initialize(this, core2);
			}
		}
		for (int i = 0; i < patternCouplesPhase1.Length; i++)
		{
			if (MainManager.instance.difficulty >= patternCouplesPhase1[i].difficulty)
			{
				phase1Life += patternCouplesPhase1[i].pattern1.Initialize(this, core1);
				phase1Life += patternCouplesPhase1[i].pattern2.Initialize(this, core2);
			}
		}
		totalLife = phase0Life + phase1Life + phase2Life;

		hitWallFXPool = GameManager.instance.poolManager.GetPool(hitWallFX, Owner.none);
		// The serialized projectile references are replaced with the instances returned by the
		// shared projectile pool.
		projectileParts_01 = GameManager.instance.particleProjectilePool.GetParticleProjectile(projectileParts_01, Owner.none);
		projectileParts_02 = GameManager.instance.particleProjectilePool.GetParticleProjectile(projectileParts_02, Owner.none);
		circleBurst = GameManager.instance.particleProjectilePool.GetParticleProjectile(circleBurst, Owner.none);

		// Captures the authored glow colour, which later fades use as their rest value.
		glowColor = core1.glowSprite.color;
		ResetBoss();
	}

	public override void Enable()
	{
		base.Enable();
		// Counts only the phases still to be played. With phase lives of 10, 20 and 30,
		// startingPhase 1 gives 50, and any value other than 0 or 1 gives 30.
		if (startingPhase == 0)
			currentLife = phase0Life + phase1Life + phase2Life;
		else if (startingPhase == 1)
			currentLife = phase1Life + phase2Life;
		else
			currentLife = phase2Life;
		UpdateBossLifeGauge(0);
		core1.Enable();
		core2.Enable();
	}

	/// <summary>
	/// Puts both cores back at their start positions with black bodies, fully transparent glow and
	/// the phase-0 sprite, and hides every pattern of both phases.
	/// </summary>
	public override void ResetBoss()
    {
		base.ResetBoss();
        core1.trsf.localPosition = startPosition;
		core2.trsf.localPosition = startPosition + switchoffset;
		core1.spriteRenderer.color = new Color(0, 0, 0, 1);
		core2.spriteRenderer.color = new Color(0, 0, 0, 1);
		core1.spriteRenderer.sprite = phase0Sprite;
		core2.spriteRenderer.sprite = phase0Sprite;
		Color newColor = glowColor;
		newColor.a = 0;
		core1.glowSprite.color = newColor;
		core2.glowSprite.color = newColor;
		phase1Move = false;
		for (int i = 0; i < patternCouplesPhase0.Length; i++)
        {
			patternCouplesPhase0[i].pattern1.gameObject.SetActive(false);
			patternCouplesPhase0[i].pattern2.gameObject.SetActive(false);
		}
		for (int i = 0; i < patternCouplesPhase1.Length; i++)
		{
			patternCouplesPhase1[i].pattern1.gameObject.SetActive(false);
			patternCouplesPhase1[i].pattern2.gameObject.SetActive(false);
		}
		rotatingSoundID = -1;
	}

	/// <summary>
	/// Runs three stages: it moves the cores from startPosition to beginPosition over
	/// goToBeginPositionDuration seconds, shaped by smoothCurve. It then fades the bodies from
	/// black to blue and the glow up to 1.5 times glowColor over lightOnDuration seconds. Finally
	/// it settles the glow back to glowColor before starting the phase named by startingPhase.
	/// </summary>
	protected override IEnumerator SpawnCoroutine()
	{
		yield return new WaitForSeconds(waitBeforeSpawn);
		float value = 0;
		while (value < goToBeginPositionDuration)
		{
			Vector3 newPos = Vector3.Lerp(startPosition, beginPosition, smoothCurve.Evaluate(value / goToBeginPositionDuration));
			core1.trsf.localPosition = newPos;
			core2.trsf.localPosition = newPos + switchoffset;
			// One fixedDeltaTime is added per fixed-update wait, so the duration is measured in
			// seconds.
			value += Time.fixedDeltaTime;
			yield return waitFixedUpdate;
		}

		yield return new WaitForSeconds(0.25f);
		SoundPlayer.instance.PlaySound(spawnSound);
		value = 0;
		Color startColor = new Color(0, 0, 0, 1);
		Color endColor = new Color(0, 0, 1, 1);
		Color startColorGlow = glowColor;
		startColorGlow.a = 0;
		Color endColorGlow = glowColor;
		// Multiplying a Color by a float scales all four channels, alpha included.
		endColorGlow *= 1.5f;
		while (value < 1)
		{
			Color newColor = Color.Lerp(startColor, endColor, value);
			core1.spriteRenderer.color = newColor;
			core2.spriteRenderer.color = newColor;
			newColor = Color.Lerp(startColorGlow, endColorGlow, easeInCurve.Evaluate(value));
			core1.glowSprite.color = newColor;
			core2.glowSprite.color = newColor;
			// Normalised progress. With lightOnDuration 2 and fixedDeltaTime 0.02, the fade takes
			// 100 steps.
			value += Time.fixedDeltaTime / lightOnDuration;
			yield return waitFixedUpdate;
		}
		// Snaps to the end colour, because the loop exits after a step that stopped short of 1.
		core1.spriteRenderer.color = endColor;
		core2.spriteRenderer.color = endColor;
		value = 0;
		startColorGlow = endColorGlow;
		endColorGlow = glowColor;
		while (value < 1)
		{
			Color newColor = Color.Lerp(startColorGlow, endColorGlow, easeInCurve.Evaluate(value));
			core1.glowSprite.color = newColor;
			core2.glowSprite.color = newColor;
			// Not divided by any duration, so this glow settle always lasts about one second.
			value += Time.fixedDeltaTime;
			yield return waitFixedUpdate;
		}
		core1.glowSprite.color = endColorGlow;
		core2.glowSprite.color = endColorGlow;

		// A startingPhase outside 0 to 2 starts no phase.
		if (startingPhase == 0)
		{
			StartCoroutine(Phase0Coroutine());
		}
		else if (startingPhase == 1)
        {
			StartCoroutine(Phase1Coroutine());
		}
		else if (startingPhase == 2)
		{
			StartCoroutine(Phase2Coroutine());
		}
	}

	public void GrabPartsShake()
	{
		if (grabPartsShakeCoroutine == null)
			grabPartsShakeCoroutine = StartCoroutine(GrabPartsShakeCoroutine());
	}

	private IEnumerator GrabPartsShakeCoroutine()
	{
		StackableShake.instance.Shake(grabPartsShake);
		yield return new WaitForSeconds(1);
		grabPartsShakeCoroutine = null;
	}

	/// <summary>
	/// For each couple, it shows and enables both patterns, arms the cores with the couple's
	/// weapons and waits 2 seconds. It then steps the cores and patterns every fixed update until
	/// both patterns finish, stops shooting, fires the circle bursts and pauses. The loop stops at
	/// the first couple above the current difficulty, while Initialize counts every allowed couple,
	/// so couples must be ordered by rising difficulty for the two to agree.
	/// </summary>
	private IEnumerator Phase0Coroutine()
	{
		for (int i = 0; i < patternCouplesPhase0.Length; i++)
		{
			if(MainManager.instance.difficulty < patternCouplesPhase0[i].difficulty)
				break;
			SoundPlayer.instance.PlaySound(grab01Sound);
			patternCouplesPhase0[i].pattern1.gameObject.SetActive(true);
			patternCouplesPhase0[i].pattern1.Enable();
			patternCouplesPhase0[i].pattern2.gameObject.SetActive(true);
			patternCouplesPhase0[i].pattern2.Enable();
			core1.shoot = true;
			core2.shoot = true;
			core1.weaponsToUse = patternCouplesPhase0[i].weaponsToUse;
			core2.weaponsToUse = patternCouplesPhase0[i].weaponsToUse;
			yield return new WaitForSeconds(2);
			int electricLoopSoundID = SoundPlayer.instance.PlaySoundFadeIn(electricLoopSound, 0.5f);
			// The pitch rises 0.1 per couple: the first couple plays at 1.0 and the third at 1.2.
			SoundPlayer.instance.SetAudioPitch(electricLoopSoundID, 1 + i * 0.1f);
			// Keeps running while either pattern is unfinished.
			while (!patternCouplesPhase0[i].pattern1.patternFinished || !patternCouplesPhase0[i].pattern2.patternFinished)
			{
				core1.Phase0();
				core2.Phase0();
				patternCouplesPhase0[i].pattern1.DoFixedUpdate();
				patternCouplesPhase0[i].pattern2.DoFixedUpdate();
				yield return waitFixedUpdate;
			}
			SoundPlayer.instance.StopSoundFadeOut(ref electricLoopSoundID, 0.5f);
			core1.shoot = false;
			core2.shoot = false;
			core1.Shoot();
			core2.Shoot();
			for (int j = 0; j < patternCouplesPhase0[i].circleBurstPatternCount; j++)
            {
				StackableShake.instance.Shake(circleBurstShake);
				SoundPlayer.instance.PlaySound(electricChargeSound);
				core1.PlayCircleBurstChargeFX();
				core2.PlayCircleBurstChargeFX();
				yield return new WaitForSeconds(0.9f);
				SoundPlayer.instance.PlaySound(electricAttackSound);
				// The burst comes from core1 or core2 depending on the players' switch state.
				if (GameManager.instance.playersSwitchManager.GetSwitchStat())
				{
					circleBurst.Shoot(20, core1.trsf);
				}
				else
				{
					circleBurst.Shoot(20, core2.trsf);
				}
			}
			yield return new WaitForSeconds(0.5f);
		}
		// Lets a later Enable and SpawnCoroutine resume from phase 1 instead of replaying phase 0.
		startingPhase = 1;
		yield return new WaitForSeconds(1);
		StartCoroutine(Phase1Coroutine());
	}

	/// <summary>
	/// First spins both cores into the phase-1 sprite. For each couple it enables the patterns,
	/// waits 2 seconds, starts the movement loop and steps the patterns until both finish. It then
	/// stops moving and shooting and eases the cores back to beginPosition. The first couple is
	/// always played; the difficulty check only looks at the next one.
	/// </summary>
	private IEnumerator Phase1Coroutine()
	{
		yield return StartCoroutine(ChangeSpriteCoroutine(phase1Sprite));

		for (int i = 0; i < patternCouplesPhase1.Length; i++)
		{
			SoundPlayer.instance.PlaySound(grab02Sound);
			patternCouplesPhase1[i].pattern1.gameObject.SetActive(true);
			patternCouplesPhase1[i].pattern1.Enable();
			patternCouplesPhase1[i].pattern2.gameObject.SetActive(true);
			patternCouplesPhase1[i].pattern2.Enable();
			core1.weaponsToUse = patternCouplesPhase1[i].weaponsToUse;
			core2.weaponsToUse = patternCouplesPhase1[i].weaponsToUse;
			yield return new WaitForSeconds(2);
			phase1MoveCoroutine = StartCoroutine(Phase1MoveCoroutine());
			while (!patternCouplesPhase1[i].pattern1.patternFinished || !patternCouplesPhase1[i].pattern2.patternFinished)
			{
				patternCouplesPhase1[i].pattern1.DoFixedUpdate();
				patternCouplesPhase1[i].pattern2.DoFixedUpdate();
				yield return waitFixedUpdate;
			}
			bool breakLoop = false;
			// On the last couple, or when the next couple is above the current difficulty, the
			// boss moves on to phase 2. The break is delayed until the cores have returned to
			// their start positions.
			if (i >= patternCouplesPhase1.Length - 1)
            {
				startingPhase = 2;
			}
			else if (MainManager.instance.difficulty < patternCouplesPhase1[i + 1].difficulty)
			{
				breakLoop = true;
				startingPhase = 2;
			}
			// The coroutine must also be stopped, because it may be mid-move or mid-wait, where
			// the flag is not read.
			phase1Move = false;
			StopCoroutine(phase1MoveCoroutine);
			SoundPlayer.instance.StopSoundFadeOut(ref rotatingSoundID, 0.25f);
			core1.shoot = false;
			core1.Shoot();
			core2.shoot = false;
			core2.Shoot();
			yield return StartCoroutine(GoBackToStartPositionCoroutine());
			if (breakLoop)
            {
				break;
			}
		}
		yield return new WaitForSeconds(2f);
		StartCoroutine(Phase2Coroutine());
	}

	/// <summary>
	/// Makes both cores vulnerable, spins them in opposite directions with speeds scaled by
	/// difficultyFactor2, and enables their lasers. It then advances a shared evolution value every
	/// fixed update, feeding each active core until both are inactive, and finally destroys the
	/// boss.
	/// </summary>
	private IEnumerator Phase2Coroutine()
	{
		yield return StartCoroutine(ChangeSpriteCoroutine(phase2Sprite));

		core1.vulnerable = true;
		core2.vulnerable = true;
		// Sets each core's starting position to the same resting pair that
		// GoBackToStartPositionCoroutine returns them to.
		core1.startingPosition = beginPosition;
		core2.startingPosition = beginPosition + switchoffset;
		core1.ChangeRotation(rotationSpeedPhase2 * GameManager.instance.difficultyFactor2, rotationAccelerationPhase2);
		core2.ChangeRotation(-rotationSpeedPhase2 * GameManager.instance.difficultyFactor2, rotationAccelerationPhase2);
		core1.EnableLasers();
		core2.EnableLasers();
		float evolution = 0;
		changeAmplitudeCoroutine = null;
		phase2Move = false;
		float evolutionSpeed = evolutionSpeedPhase2 * GameManager.instance.difficultyFactor2;
		SoundPlayer.instance.PlaySound(electricChargeSound);
		core1.StartElectricLoopSound();
		core2.StartElectricLoopSound();
		while (core1.isActive || core2.isActive)
		{
			// Evolution grows by evolutionSpeed per second. With evolutionSpeedPhase2 1 and
			// difficultyFactor2 1.5, it grows by 1.5 per second, and core2 receives the negated
			// value.
			evolution += Time.fixedDeltaTime * evolutionSpeed;
			if (changeAmplitudeCoroutine == null)
				changeAmplitudeCoroutine = StartCoroutine(ChangeAmplitudeCoroutine());
			if (core1.isActive)
				core1.Phase2(evolution);
			if (core2.isActive)
				core2.Phase2(-evolution);
			yield return waitFixedUpdate;
		}

		DestroyBoss(Owner.none);
	}

	/// <summary>
	/// Alternates the cores between opposite sides on each pass. Each pass eases both cores to
	/// random target points, raising the sound pitch along the way. On arrival it shakes the
	/// screen, fires two projectiles 0.5 units outward on x and spawns the wall FX. The cores then
	/// shoot for moveWaitPhase1 seconds before the side flips.
	/// </summary>
	private IEnumerator Phase1MoveCoroutine()
	{
		phase1Move = true;
		// Picks the first side at random.
		bool left = Random.value > 0.5f;
		float speed = moveSpeedPhase1 * GameManager.instance.difficultyFactor1;
		rotatingSoundID = SoundPlayer.instance.PlaySoundFadeIn(rotatingSound, 0.5f);
		while (phase1Move)
		{
			float value = 0;
			Vector3 core1StartPosition = core1.trsf.localPosition;
			Vector3 core2StartPosition = core2.trsf.localPosition;
			Vector3 core1EndPosition;
			Vector3 core2EndPosition;
			if (left)
			{
				core1EndPosition = leftPositionsPhase1[Random.Range(0, leftPositionsPhase1.Length)].localPosition;
				// Core2's target gets switchoffset added, matching the offset it keeps from core1
				// elsewhere.
				core2EndPosition = rightPositionsPhase1[Random.Range(0, rightPositionsPhase1.Length)].localPosition + switchoffset;
			}
			else
            {
				core1EndPosition = rightPositionsPhase1[Random.Range(0, rightPositionsPhase1.Length)].localPosition;
				core2EndPosition = leftPositionsPhase1[Random.Range(0, leftPositionsPhase1.Length)].localPosition + switchoffset;
			}
			while(value < 1)
			{
				// Speed is in moves per second. With moveSpeedPhase1 0.5 and difficultyFactor1 2,
				// each move takes one second.
				value += Time.fixedDeltaTime * speed;
				float newValue = easeInCurve.Evaluate(value);
				// Pitch follows the eased progress; a curve value of 0.5 gives a pitch of 1.5.
				SoundPlayer.instance.SetAudioPitch(rotatingSoundID, 1 + newValue);
				core1.trsf.localPosition = Vector3.Lerp(core1StartPosition, core1EndPosition, newValue);
				core2.trsf.localPosition = Vector3.Lerp(core2StartPosition, core2EndPosition, newValue);
				yield return waitFixedUpdate;
			}
			SoundPlayer.instance.SetAudioPitch(rotatingSoundID, 1);
			SoundPlayer.instance.PlaySound(impactSound);
			StackableShake.instance.Shake(hitWallShake);
			Vector3 newPos1 = core1EndPosition;
			Vector3 newPos2 = core2EndPosition;
			if (left)
			{
				newPos1 -= new Vector3(0.5f, 0, 0);
				newPos2 += new Vector3(0.5f, 0, 0);
				// The first argument is the difficulty's integer value plus 5, for example 6 when
				// that value is 1.
				projectileParts_02.Shoot((int)MainManager.instance.difficulty + 5, newPos1, Quaternion.Euler(0, 0, -90));
				projectileParts_02.Shoot((int)MainManager.instance.difficulty + 5, newPos2, Quaternion.Euler(0, 0, 90));
			}
			else
			{
				newPos1 += new Vector3(0.5f, 0, 0);
				newPos2 -= new Vector3(0.5f, 0, 0);
				projectileParts_02.Shoot((int)MainManager.instance.difficulty + 5, newPos1, Quaternion.Euler(0, 0, 90));
				projectileParts_02.Shoot((int)MainManager.instance.difficulty + 5, newPos2, Quaternion.Euler(0, 0, -90));
			}
			hitWallFXPool.ActivateAndSetPosition(newPos1);
			hitWallFXPool.ActivateAndSetPosition(newPos2);
			core1.shoot = true;
			core2.shoot = true;

			value = 0;
			while(value < moveWaitPhase1)
            {
				// During the wait the cores are stepped with the same call that phase 0 uses while
				// they shoot.
				core1.Phase0();
				core2.Phase0();
				value += Time.fixedDeltaTime;
				yield return waitFixedUpdate;
			}
			core1.shoot = false;
			core2.shoot = false;
			core1.Shoot();
			core2.Shoot();
			left = !left;
		}
	}

	/// <summary>
	/// Alternates between a still stretch with amplitude 0 and a moving stretch with a random
	/// amplitude from randomAmplitudePhase2, each lasting a random delay from its own range. The
	/// first call of a phase sets amplitude 0, because Phase2Coroutine clears phase2Move
	/// beforehand.
	/// </summary>
	private IEnumerator ChangeAmplitudeCoroutine()
	{
		float newAmplitude = 0;
		if (phase2Move)
			newAmplitude = Random.Range(randomAmplitudePhase2.x, randomAmplitudePhase2.y);
		if (core1.isActive)
			core1.ChangeMovementAmplitude(newAmplitude, amplitudeAccelerationPhase2);
		if (core2.isActive)
			core2.ChangeMovementAmplitude(newAmplitude, amplitudeAccelerationPhase2);
		if (phase2Move)
			yield return new WaitForSeconds(Random.Range(randomMovingDelayPhase2.x, randomMovingDelayPhase2.y));
		else
			yield return new WaitForSeconds(Random.Range(randomStaticDelayPhase2.x, randomStaticDelayPhase2.y));
		phase2Move = !phase2Move;
		changeAmplitudeCoroutine = null;
	}

	/// <summary>
	/// Eases both cores from wherever they are back to the beginPosition pair over one second,
	/// shaped by smoothCurve.
	/// </summary>
	private IEnumerator GoBackToStartPositionCoroutine()
	{
		Vector3 startPosition1 = core1.trsf.localPosition;
		Vector3 startPosition2 = core2.trsf.localPosition;
		Vector3 endPosition1 = beginPosition;
		Vector3 endPosition2 = beginPosition + switchoffset;
		float value = 0;
		while (value < 1)
		{
			value += Time.fixedDeltaTime;
			float newValue = smoothCurve.Evaluate(value);
			core1.trsf.localPosition = Vector3.Lerp(startPosition1, endPosition1, newValue);
			core2.trsf.localPosition = Vector3.Lerp(startPosition2, endPosition2, newValue);
			yield return waitFixedUpdate;
		}
	}

	/// <summary>
	/// Over one second, it turns both cores through up to 720 degrees as shaped by smoothCurve, and
	/// drives the body and glow colours with waveCurve. It swaps the sprite once, just past the
	/// halfway point, then restores fixed colours and rotation.
	/// </summary>
	private IEnumerator ChangeSpriteCoroutine(Sprite sprite)
	{
		bool spriteChanged = false;
		SoundPlayer.instance.PlaySound(transitionSound);
		Color startColor = new Color(0, 0, 1, 1);
		Color endColor = new Color(0, 1, 1, 1);
		Color startColorGlow = glowColor;
		Color endColorGlow = glowColor * 1.5f;
		for (float i = 0; i < 1; i += Time.fixedDeltaTime)
		{
			Quaternion newRot = Quaternion.AngleAxis(smoothCurve.Evaluate(i) * 720, new Vector3(0, 0, 1));
			core1.trsf.rotation = newRot;
			core2.trsf.rotation = newRot;
			float newValue = waveCurve.Evaluate(i);
			Color newColor = Color.Lerp(startColor, endColor, newValue);
			core1.spriteRenderer.color = newColor;
			core2.spriteRenderer.color = newColor;
			newColor = Color.Lerp(startColorGlow, endColorGlow, newValue);
			core1.glowSprite.color = newColor;
			core2.glowSprite.color = newColor;
			if (!spriteChanged)
            {
				// The flag makes the swap happen once, on the first step past 0.5.
				if (i > 0.5f)
                {
					spriteChanged = true;
					core1.spriteRenderer.sprite = sprite;
					core2.spriteRenderer.sprite = sprite;
				}
			}
			yield return waitFixedUpdate;
		}
		// Restores fixed colours whatever value waveCurve ended on.
		core1.spriteRenderer.color = startColor;
		core2.spriteRenderer.color = startColor;
		core1.glowSprite.color = startColorGlow;
		core2.glowSprite.color = startColorGlow;
		// Identity rotation, which undoes the spin.
		core1.trsf.rotation = new Quaternion(0, 0, 0, 1);
		core2.trsf.rotation = new Quaternion(0, 0, 0, 1);
	}
}
