/*
 * Runs a three-phase boss fight: destructible modules, then four rotating pads, then a charging
 * core. Initialize sums each phase's life, Enable sets current life and visibility from
 * startingPhase, and SpawnCoroutine plays the entry and starts the matching phase coroutine. Each
 * phase coroutine starts the next one when its end condition is met. Short action coroutines
 * (move, switch, extend pads, charge) keep their Coroutine handle in a field until they finish,
 * and the phase loops only start a new action while that handle is null. currentRotationSpeed,
 * switchStat and the pads' isActive flags are shared by all of these coroutines.
 */
using UnityEngine;

public class Boss01 : BossBase
{
	[Header("Referencies")]
	[SerializeField] private Boss01Core core = null;
	public SpriteRenderer structure = null;
	[SerializeField] private Boss01Pad[] pads = null;
	[SerializeField] private Collider2D[] coreColliders = null;

	[Space]
	[Header("Spawn Animation")]
	[SerializeField] private float padsInitialeDistance = 0f;
	[SerializeField] private Vector3 beginPosition = Vector3.zero;
	[SerializeField] private float goToBeginPositionDuration = 0f;
	[SerializeField] private float beginPositionWait = 0f;	
	[SerializeField] private float padsSpawnDuration = 0f;
	[SerializeField] private float padsMoveToPositionDuration = 0f;
	[SerializeField] private float waitBeforeTurnOffLight = 0f;
	[SerializeField] private float turnOffLightsDuration = 0f;

	[Space]
	[Header("Phase 0")]
	[SerializeField] private string[] phase0Dialogue = null;
	[SerializeField] private Boss01ModulesPatternManager[] modulePatternsManagers = null;
	[SerializeField] private float waitBetweenModulePatterns = 0f;
	/// <summary>
	/// Cleared when a module pattern starts and set by FinishModulePattern; Phase0Coroutine polls
	/// it every frame to know when to move on.
	/// </summary>
	private bool							patternFinished = false;
	private int								phase0Life = 0;
	/// <summary>
	/// Life given to each module; Initialize multiplies the module count by it to get phase0Life.
	/// </summary>
	public int								moduleLife = 0;

	[Space]
	[Header("Phase 1")]
	[SerializeField] private string[] phase1Dialogue = null;
	[SerializeField] private float waitBeforePhase1 = 0f;
	[SerializeField] private float turnOnLightsDuration = 0f;
	[SerializeField] private float padsMoveToPhase1Duration = 0f;
	[SerializeField] private float padsPhase1Distance = 0f;	
	[SerializeField] private Transform[] positionsLeft = null;
	[SerializeField] private Transform[] positionsRight = null;
	[SerializeField] private Vector2 phase1ActionDelay = Vector2.zero;
	[SerializeField] private float phase1MoveSpeed = 0f;
	[SerializeField] private float phase1MoveFrequency = 0f;
	[SerializeField] float phase1SwitchFrequency = 0f;
	[SerializeField] float phase1ExtendPadsFrequency = 0f;
	[SerializeField] float padsPhase1ExtendedDistance = 0f;
	[SerializeField] float padsPhase1ExtendedDuration = 0f;
	[SerializeField] float padsPhase1ExtendedSpeed = 0f;	
	[SerializeField] float startPhase1RotationDuration = 0f;
	[SerializeField] float phase1RotationSpeed = 0f;
	[SerializeField] float phase1ExtendedRotationSpeed = 0f;
	[SerializeField] float phase1EndDuration = 0f;
	/// <summary>
	/// Weights for the phase 1 action draw. Each draw lowers the chosen weight and shares the
	/// removed amount between the other two, so their sum never changes.
	/// </summary>
	private float							phase1ActualMoveFrequency = 0f;
	private float							phase1ActualSwitchFrequency = 0f;
	private float							phase1ActualExtendPadsFrequency = 0f;
	private int								phase1Life = 0;

	[Space]
	[Header("Phase 2")]
	[SerializeField] private string[]		phase2Dialogue = null;
	[SerializeField] private float			waitBeforePhase2 = 0f;
	[SerializeField] private float			startPhase2RotationDuration = 0f;
	[SerializeField] private float			phase2RotationSpeed = 0f;
	[SerializeField] private float			phase2ShootDuration = 0f;
	[SerializeField] private float			phase2ChargeRotationSpeed = 0f;
	[SerializeField] private float			phase2ChargeDelayDuration = 0f;
	[SerializeField] private float			phase2ChargeSpeed = 0f;
	public float							returnToCenterDuration = 0f;
	public float							finalCoreDestructionDuration = 0f;
	private bool							chargePlayers = false;
	private int								phase2Life = 0;

	[Space]
	[Header("Generic Values")]
	[SerializeField] private string[] deathDialogue = null;
	/// <summary>
	/// Progress per second for GoToPositionCoroutine and the charge lerp, which both add
	/// Time.fixedDeltaTime * moveSpeed to a 0..1 value. At moveSpeed 2 a move lasts 0.5 s.
	/// </summary>
	private float										moveSpeed = 0f;
	/// <summary>
	/// Minimum (x) and maximum (y) random wait in seconds before a move, switch or pad extension.
	/// It is divided by difficultyFactor1, so higher factors give shorter waits.
	/// </summary>
	private Vector2										actionDelay = Vector2.zero;
	/// <summary>
	/// Side of the next move. It is set at random in Enable and flipped after every completed move,
	/// so moves alternate between the left and right position sets.
	/// </summary>
	private bool										goLeft = false;
	/// <summary>
	/// While true, the phase 1 loop starts no new action and skips its pad-destroyed check, and
	/// StopMovementCoroutine keeps the pads invulnerable.
	/// </summary>
	private bool										stopMovement = false;
	/// <summary>
	/// Degrees per second applied around Z on every fixed step by whichever coroutine is spinning
	/// the boss. It also drives the rotating sound's pitch in phase 2.
	/// </summary>
	private float										currentRotationSpeed = 0f;

	[Space]
	[Header("FXs & Shakes")]
	[SerializeField] private StackableShakeData			padSpawnShake = null;
	[SerializeField] private GameObject					switchFX = null;

	[Space]
	[Header("Audio")]
	[SerializeField] private SoundData					metal01Sound = null;
	[SerializeField] private SoundData					metal02Sound = null;
	[SerializeField] private SoundData					electricityStartSound = null;
	[SerializeField] private SoundData					electricitySound = null;
	[SerializeField] private SoundData					padSpawnSound = null;
	[SerializeField] private SoundData					modulesSpawnSound = null;
	[SerializeField] private SoundData					spawnVoiceSound = null;
	[SerializeField] private SoundData					attackVoiceSound = null;
	[SerializeField] private SoundData					rotatingSound = null;
	[SerializeField] private Vector2					rotatingSoundPitchFromValues = Vector2.zero;
	[SerializeField] private Vector2					rotatingSoundPitchToValues = Vector2.zero;
	/// <summary>
	/// A value of -1 means no sound is tracked. StopSound and StopSoundFadeOut take these by ref.
	/// </summary>
	int electricitySoundID = -1;
	int rotatingSoundID = -1;

	[Space]
	[Header("Weapons")]
	[SerializeField] private PooledObjectData			mine = null;
	private ObjectPool									minePool = null;

	[Space]
	[Header("Animation Curves")]
	[SerializeField] private AnimationCurve				smoothCurve = null;
	[SerializeField] private AnimationCurve				accelerationCurve = null;
	[SerializeField] private AnimationCurve				dampedAccelerationCurve = null;
	[SerializeField] private AnimationCurve				waveCurve = null;
	[SerializeField] private AnimationCurve				chargeCurve = null;

	/// <summary>
	/// Non-null only while the matching coroutine runs. Each coroutine sets its own handle back to
	/// null on its last line, and the phase loops read the handles as busy flags.
	/// </summary>
	private Coroutine goToPositionCoroutine = null;
	private Coroutine switchCoroutine = null;
	private Coroutine extendPadsCoroutine = null;
	private Coroutine chargeCoroutine = null;

	#region Instanciation

	/// <summary>
	/// Builds the life pool from the three phases. Module managers above the current difficulty are
	/// deactivated and add nothing. Example: two eligible managers returning 3 and 4 with
	/// moduleLife 10 give phase0Life 70.
	/// </summary>
	public override void Initialize()
	{
		base.Initialize();

		trsf.localPosition = startPosition;

		int modulesLife = 0;
		for (int i = 0; i < modulePatternsManagers.Length; ++i)
		{
			if ((int)modulePatternsManagers[i].difficulty <= (int)MainManager.instance.difficulty)
			{
				modulesLife += modulePatternsManagers[i].Initialize(this);
			}
			else
			{
				modulePatternsManagers[i].gameObject.SetActive(false);
			}
		}
		minePool = GameManager.instance.poolManager.GetPool(mine, Owner.none);
		phase0Life = modulesLife * moduleLife;

		phase1Life = 0;
		// Assumes exactly four pads. Indices 0 to 3 are used throughout this class.
		for (int i = 0; i < 4; ++i)
		{
			phase1Life += pads[i].Initialize(this);
		}

		phase2Life = core.Initialize(this);

		// totalLife always covers all three phases, whatever startingPhase is, so the gauge scale
		// stays the same when the fight starts later.
		totalLife = phase0Life + phase1Life + phase2Life;
	}

	/// <summary>
	/// Current life only counts the phases still ahead. Example: with 70, 400 and 300 for phases 0,
	/// 1 and 2 and startingPhase 1, currentLife is 700.
	/// </summary>
	public override void Enable()
	{
		base.Enable();

		core.Enable();

		if (startingPhase == 0)
		{
			currentLife = phase0Life + phase1Life + phase2Life;
		}
		else if (startingPhase == 1)
		{
			currentLife = phase1Life + phase2Life;
		}
		else
		{
			currentLife = phase2Life;
		}
		UpdateBossLifeGauge(0);

		// The pads only exist in phases 0 and 1. A phase 2 start hides them and shows the
		// structure already black, ready for Phase2Coroutine's fade to blue.
		if (startingPhase < 2)
		{
			for (int i = 0; i < 4; ++i)
			{
				pads[i].gameObject.SetActive(true);
				structure.enabled = false;
				pads[i].Enable();
			}
		}
		else
		{
			for (int i = 0; i < 4; ++i)
			{
				pads[i].gameObject.SetActive(false);
				structure.enabled = true;
				structure.color = new Color(0f, 0f, 0f, 1f);
			}
		}

		if (Random.value > 0.5f)
		{
			goLeft = true;
		}
		else
		{
			goLeft = false;
		}

		stopMovement = false;
	}

	/// <summary>
	/// Returns the boss to its start pose and clears every module manager that Initialize kept
	/// active, using the same difficulty filter.
	/// </summary>
	public override void ResetBoss()
	{
		base.ResetBoss();

		for (int i = 0; i < modulePatternsManagers.Length; ++i)
		{
			if ((int)modulePatternsManagers[i].difficulty <= (int)MainManager.instance.difficulty)
			{
				modulePatternsManagers[i].Clear();
			}
		}

		trsf.localPosition = startPosition;
		trsf.localRotation = new Quaternion(0f, 0f, 0f, 1f);

		// StopAllCoroutines does not clear the stored handles. Nulling them is required, otherwise
		// the phase loops would treat stale handles as running actions and never start new ones.
		StopAllCoroutines();
		if (goToPositionCoroutine != null)
		{
			goToPositionCoroutine = null;
		}
		if (switchCoroutine != null)
		{
			switchCoroutine = null;
		}
		if (extendPadsCoroutine != null)
		{
			extendPadsCoroutine = null;
		}
		if (chargeCoroutine != null)
		{
			chargeCoroutine = null;
		}
		SetPadsLineRenderers(false);

		// Forgets the tracked sound IDs so later pitch or stop calls do not reach sounds from the
		// previous run.
		electricitySoundID = -1;
		rotatingSoundID = -1;
	}

	#endregion

	#region Spawn
	/// <summary>
	/// Entry sequence. Movement steps on fixed updates, while colour fades step per frame with
	/// Time.deltaTime. At the end it starts the phase coroutine chosen by startingPhase.
	/// </summary>
	protected override System.Collections.IEnumerator SpawnCoroutine()
	{
		yield return new WaitForSeconds(waitBeforeSpawn);

		float value = 0f;
		while (value < goToBeginPositionDuration)
		{
			trsf.localPosition = Vector3.Lerp(startPosition, beginPosition, smoothCurve.Evaluate(value / goToBeginPositionDuration));
			value += Time.fixedDeltaTime;
			yield return waitFixedUpdate;
		}

		SoundPlayer.instance.PlaySound(spawnVoiceSound);

		yield return new WaitForSeconds(beginPositionWait);

		if (startingPhase <= 1)
		{
			// Pads start on the four diagonals at padsInitialeDistance, mirrored by
			// SetPadsPosition, and fade from transparent green to opaque blue while the core goes
			// from black to blue.
			Vector3 startPos = new Vector3(padsInitialeDistance, padsInitialeDistance, 0f);
			SetPadsPosition(startPos);
			for (int i = 0; i < 4; ++i)
			{
				pads[i].spriteRenderer.enabled = true;
			}
			Color coreStartColor = new Color(0f, 0f, 0f, 1f);
			Color startColor = new Color(0f, 1f, 0f, 0f);
			Color endColor = new Color(0f, 0f, 1f, 1f);
			SoundPlayer.instance.PlaySound(padSpawnSound);
			value = 0f;
			while (value < padsSpawnDuration)
			{
				float smoothValue = smoothCurve.Evaluate(value / padsSpawnDuration);
				core.spriteRenderer.color = Color.Lerp(coreStartColor, endColor, smoothValue);
				Color color = Color.Lerp(startColor, endColor, smoothValue);
				SetSpritesColor(color, false);
				value += Time.deltaTime;
				yield return null;
			}
			SetSpritesColor(endColor, false);

			SoundPlayer.instance.PlaySound(electricityStartSound);
			electricitySoundID = SoundPlayer.instance.PlaySoundFadeIn(electricitySound, 0.5f);
			value = 0f;
			// The pads slide to the center while the electricity pitch rises from 0.5 to 1 with
			// the curve. Line renderers are redrawn every step because the pads keep moving.
			while (value < padsMoveToPositionDuration)
			{
				float acceleratedValue = accelerationCurve.Evaluate(value / padsMoveToPositionDuration);
				Vector3 currentPos = Vector3.Lerp(startPos, vector3Zero, acceleratedValue);
				SetPadsPosition(currentPos);
				SetPadsLineRenderers(true);
				SoundPlayer.instance.SetAudioPitch(electricitySoundID, 0.5f + acceleratedValue * 0.5f);
				value += Time.fixedDeltaTime;
				yield return waitFixedUpdate;
			}
			SetPadsLineRenderers(false);
			SoundPlayer.instance.StopSoundFadeOut(ref electricitySoundID, 0.5f);

			SoundPlayer.instance.PlaySound(metal01Sound);
			StackableShake.instance.Shake(padSpawnShake);
			// Snaps the pads exactly to the center after the loop, since the last curve step may
			// stop short of it.
			for (int i = 0; i < 4; ++i)
			{
				pads[i].trsf.localPosition = vector3Zero;
			}
			structure.enabled = true;
			// Only the pad colliders are turned on here. The core colliders are left untouched.
			EnableColliders(true, false);

			// Only a phase 0 start dims the pads, core and structure to black. Phase1Coroutine
			// lights them again when called with fromPhase0 true.
			if (startingPhase == 0)
			{
				yield return new WaitForSeconds(waitBeforeTurnOffLight);

				value = 0f;
				startColor = new Color(0f, 0f, 1f, 1f);
				endColor = new Color(0f, 0f, 0f, 1f);
				while (value < turnOffLightsDuration)
				{
					float smoothValue = smoothCurve.Evaluate(value / turnOffLightsDuration);
					Color color = Color.Lerp(startColor, endColor, smoothValue);
					SetSpritesColor(color, true);
					value += Time.deltaTime;
					yield return null;
				}
				SetSpritesColor(endColor, true);
			}
		}

		if (startingPhase == 0)
		{
			StartCoroutine(Phase0Coroutine());
		}
		else if (startingPhase == 1)
		{
			StartCoroutine(Phase1Coroutine(false));
		}
		else if (startingPhase == 2)
		{
			StartCoroutine(Phase2Coroutine());
		}
	}
	#endregion

	#region First Phase : Modules

	/// <summary>
	/// Runs each eligible module manager in array order. It enables the manager, waits its
	/// waitBeforeUpdate, then calls DoUpdate every frame until FinishModulePattern is called, then
	/// pauses waitBetweenModulePatterns.
	/// </summary>
	private System.Collections.IEnumerator Phase0Coroutine() //Modules
	{
		for (int i = 0; i < modulePatternsManagers.Length; ++i)
		{
			if ((int)modulePatternsManagers[i].difficulty <= (int)MainManager.instance.difficulty)
			{
				patternFinished = false;
				SoundPlayer.instance.PlaySound(modulesSpawnSound);
				modulePatternsManagers[i].Enable();
				yield return new WaitForSeconds(modulePatternsManagers[i].waitBeforeUpdate);
				while (!patternFinished)
				{
					modulePatternsManagers[i].DoUpdate();
				    yield return null;
				}
				yield return new WaitForSeconds(waitBetweenModulePatterns);
			}
		}

		//End phase 0
		startingPhase = 1;
		// Enable and SpawnCoroutine read startingPhase, so the value just stored decides where
		// they begin if they run again.
		StartCoroutine(Phase1Coroutine(true));
	}

	/// <summary>
	/// Ends the current pattern's update loop in Phase0Coroutine. It has no effect when no pattern
	/// is running, because the flag is cleared before each pattern starts.
	/// </summary>
	public void FinishModulePattern()
	{
		patternFinished = true;
	}

	#endregion

	#region Second Phase : Big pads

	/// <summary>
	/// Pad phase. It spreads the pads, spins up, then draws random actions until every pad is
	/// inactive. After that it brings the boss back to switchStat true with identity rotation at
	/// beginPosition, and starts phase 2.
	/// </summary>
	private System.Collections.IEnumerator Phase1Coroutine(bool fromPhase0)
	{
		yield return new WaitForSeconds(waitBeforePhase1);

		float value = 0f;
		if (fromPhase0)
		{
			Color startColor = new Color(0f, 0f, 0f, 1f);
			Color endColor = new Color(0f, 0f, 1f, 1f);
			while (value < turnOnLightsDuration)
			{
				float smoothValue = smoothCurve.Evaluate(value / turnOnLightsDuration);
				Color color = Color.Lerp(startColor, endColor, smoothValue);
				SetSpritesColor(color, true);
				value += Time.deltaTime;
				yield return null;
			}
			SetSpritesColor(endColor, true);
		}

		Vector3 endPos = new Vector3(padsPhase1Distance, padsPhase1Distance, 0f);
		SoundPlayer.instance.PlaySound(metal02Sound);
		value = 0f;
		// LerpUnclamped lets damped-curve values above 1, if the curve has any, push the pads past
		// endPos before they settle. The final SetPadsPosition snaps them to endPos exactly.
		while (value < padsMoveToPhase1Duration)
		{
			float acceleratedValue = dampedAccelerationCurve.Evaluate(value / padsMoveToPhase1Duration);
			Vector3 currentPos = Vector3.LerpUnclamped(vector3Zero, endPos, acceleratedValue);
			SetPadsPosition(currentPos);
			value += Time.fixedDeltaTime;
			yield return waitFixedUpdate;			
		}
		SetPadsPosition(endPos);

		// The pads only become damageable once they have reached their phase 1 distance.
		SetPadsVulnerable(true);
		value = 0f;
		while (value < startPhase1RotationDuration)
		{
			currentRotationSpeed = Mathf.Lerp(0f, phase1RotationSpeed, smoothCurve.Evaluate(value / startPhase1RotationDuration));
			trsf.Rotate(new Vector3(0f, 0f, currentRotationSpeed * Time.fixedDeltaTime));
			value += Time.fixedDeltaTime;
			yield return waitFixedUpdate;
		}
		currentRotationSpeed = phase1RotationSpeed;
		// Speed is multiplied by difficultyFactor1 and both wait bounds are divided by it.
		// Example: factor 1.5 turns a 2 to 4 s wait range into about 1.33 to 2.67 s.
		moveSpeed = phase1MoveSpeed * GameManager.instance.difficultyFactor1;
		actionDelay = phase1ActionDelay / GameManager.instance.difficultyFactor1;
		phase1ActualSwitchFrequency = phase1SwitchFrequency;
		phase1ActualExtendPadsFrequency = phase1ExtendPadsFrequency;
		phase1ActualMoveFrequency = phase1MoveFrequency;

		// Weapon index 0 keeps firing for the whole pad phase until StopShootImmediate after the
		// loop.
		int[] phase1Weapon = new int[1] { 0 };
		bossWeaponManager.Shoot(phase1Weapon);
		while (true)
		{
			trsf.Rotate(new Vector3(0f, 0f, currentRotationSpeed * Time.fixedDeltaTime));
			if (!stopMovement)
			{
				// A new action is drawn only when no switch, extension or move is running, so at
				// most one of them is active at a time.
				if (switchCoroutine == null && extendPadsCoroutine == null && goToPositionCoroutine == null)
				{
					// Weighted draw over the ranges [0, switch], (switch, switch+extend] and the
					// rest for a move. Example: weights 100/100/100 and randval 60 pick a switch.
					// Switch then drops to 50 and extend and move each rise to 125, so repeats of
					// the same action get less likely.
					float frequencyMax = phase1ActualSwitchFrequency + phase1ActualExtendPadsFrequency + phase1ActualMoveFrequency;
					float randval = Random.Range(0f, frequencyMax);
					if (randval <= phase1ActualSwitchFrequency)
					{
						// The reduction stops at zero. If switch is 30, only 30 is removed and 15
						// goes to each other weight.
						float newFrequencyForCurrent = Mathf.Max(0f, phase1ActualSwitchFrequency - 50f);
						float offset = (phase1ActualSwitchFrequency - newFrequencyForCurrent) / 2f;
						phase1ActualSwitchFrequency = newFrequencyForCurrent;
						phase1ActualExtendPadsFrequency += offset;
						phase1ActualMoveFrequency += offset;
						switchCoroutine = StartCoroutine(SwitchCoroutine(true, false));
					}
					else if (randval <= (frequencyMax - phase1ActualMoveFrequency))
					{
						float newFrequencyForCurrent = Mathf.Max(0f, phase1ActualExtendPadsFrequency - 50f);
						float offset = (phase1ActualExtendPadsFrequency - newFrequencyForCurrent) / 2f;
						phase1ActualExtendPadsFrequency = newFrequencyForCurrent;
						phase1ActualSwitchFrequency += offset;
						phase1ActualMoveFrequency += offset;
						extendPadsCoroutine = StartCoroutine(ExtendPadsCoroutine());
					}
					else
					{
						float newFrequencyForCurrent = Mathf.Max(0f, phase1ActualMoveFrequency - 50f);
						float offset = (phase1ActualMoveFrequency - newFrequencyForCurrent) / 2f;
						phase1ActualMoveFrequency = newFrequencyForCurrent;
						phase1ActualSwitchFrequency += offset;
						phase1ActualExtendPadsFrequency += offset;
						goToPositionCoroutine = StartCoroutine(GoToPositionCoroutine());
					}
				}

				// The phase ends when no pad reports isActive. This check is skipped while
				// stopMovement is set.
				bool isDestroyed = true;
				for (int i = 0; i < 4; ++i)
				{
					if (pads[i].isActive)
					{
						isDestroyed = false;
						break;
					}
				}
				if (isDestroyed)
				{
					break;
				}
			}
			yield return waitFixedUpdate;
		}

		// Stops the pad weapon and electricity sound, and cancels any pad extension so it cannot
		// keep moving pads or changing the rotation speed.
		startingPhase = 2;
		bossWeaponManager.StopShootImmediate();
		SoundPlayer.instance.StopSound(ref electricitySoundID);
		if (extendPadsCoroutine != null)
		{
			StopCoroutine(extendPadsCoroutine);
			extendPadsCoroutine = null;
		}

		// Spins for about one more second, then waits for any running switch or move to finish
		// before changing switch state.
		for (float elapsed = 0f; elapsed < 1f; elapsed += Time.fixedDeltaTime)
		{
			trsf.Rotate(new Vector3(0f, 0f, currentRotationSpeed * Time.fixedDeltaTime));
			yield return waitFixedUpdate;
		}
		while (switchCoroutine != null || goToPositionCoroutine != null)
		{
			trsf.Rotate(new Vector3(0f, 0f, currentRotationSpeed * Time.fixedDeltaTime));
			yield return waitFixedUpdate;
		}
		
		// Phase 2 always begins from switchStat true, so a final non-instant switch is forced when
		// needed.
		if (!switchStat)
		{
			switchCoroutine = StartCoroutine(SwitchCoroutine(false, false));
		}

		while (switchCoroutine != null)
		{
			trsf.Rotate(new Vector3(0f, 0f, currentRotationSpeed * Time.fixedDeltaTime));
			yield return waitFixedUpdate;
		}

		// Eases rotation back to identity and position back to beginPosition from wherever the pad
		// phase left them.
		value = 0f;
		Quaternion currentRotation = trsf.localRotation;
		Quaternion endRotation = new Quaternion(0f, 0f, 0f, 1f);
		Vector3 currentPosition = trsf.localPosition;
		while (value < phase1EndDuration)
		{
			float acceleratedValue = smoothCurve.Evaluate(value / phase1EndDuration);
			trsf.localRotation = Quaternion.Lerp(currentRotation, endRotation, acceleratedValue);
			trsf.localPosition = Vector3.Lerp(currentPosition, beginPosition, acceleratedValue);
			value += Time.fixedDeltaTime;
			yield return waitFixedUpdate;
		}

		StartCoroutine(Phase2Coroutine());
	}
	#endregion

	#region Third Phase : Core

	/// <summary>
	/// Core phase. The core lights up and becomes vulnerable, the boss spins up with a rising sound
	/// pitch, and charges repeat back to back until core.isActive turns false. Then destruction
	/// runs.
	/// </summary>
	private System.Collections.IEnumerator Phase2Coroutine() //Big boss
	{
		yield return new WaitForSeconds(waitBeforePhase2);

		float value = 0f;
		Color endColor = new Color(0f, 0f, 1f, 1f);
		Color startColor = new Color(0f, 0f, 0f, 1f);
		// Fixed 0.25 s fade of the core from black to blue.
		while (value < 0.25f)
		{
			float smoothValue = smoothCurve.Evaluate(value / 0.25f);
			Color color = Color.Lerp(startColor, endColor, smoothValue);
			core.spriteRenderer.color = color;
			value += Time.deltaTime;
			yield return null;
		}

		// chargePlayers starts true, so the first charge goes at a player. ChargeCoroutine flips
		// it after each charge.
		core.vulnerable = true;
		chargePlayers = true;

		rotatingSoundID = SoundPlayer.instance.PlaySoundFadeIn(rotatingSound, 0.5f);

		value = 0f;
		while (value < startPhase2RotationDuration)
		{
			currentRotationSpeed = Mathf.Lerp(0f, phase2RotationSpeed, accelerationCurve.Evaluate(value / startPhase2RotationDuration));
			trsf.Rotate(new Vector3(0f, 0f, currentRotationSpeed * Time.fixedDeltaTime));
			UpdateRotatingSound();
			value += Time.fixedDeltaTime;
			yield return waitFixedUpdate;
		}
		currentRotationSpeed = phase2RotationSpeed;

		// Sets the charge speed for ChargeCoroutine's 0..1 lerp, scaled by difficultyFactor2.
		moveSpeed = phase2ChargeSpeed * GameManager.instance.difficultyFactor2;

		// Only one charge runs at a time. A new one starts on the first fixed step after the
		// previous one clears its handle.
		while (core.isActive)
		{
			trsf.Rotate(new Vector3(0f, 0f, currentRotationSpeed * Time.fixedDeltaTime));
			UpdateRotatingSound();

			if (chargeCoroutine == null)
			{
				chargeCoroutine = StartCoroutine(ChargeCoroutine());
			}

			yield return waitFixedUpdate;
		}

		// DestroyCoroutine runs on this component, and DestroyBoss is called in the same step
		// without waiting for it.
		bossWeaponManager.StopShootImmediate();
		core.vulnerable = false;
		StartCoroutine(DestroyCoroutine());
		DestroyBoss(Owner.none);
	}

	/// <summary>
	/// Picks the target before waiting, then eases the boss there over 1/moveSpeed seconds.
	/// </summary>
	private System.Collections.IEnumerator GoToPositionCoroutine()
	{
		Vector3 targetPosition;
		if (goLeft)
		{
			if (switchStat)
			{
				// Integer Random.Range excludes its upper bound, so one of the first three entries
				// is chosen. When switchStat is false, switchoffset is added to the target.
				targetPosition = positionsLeft[Random.Range(0, 3)].position;
			}
			else
			{
				targetPosition = positionsLeft[Random.Range(0, 3)].position + switchoffset;
			}
		}
		else
		{
			if (switchStat)
			{
				targetPosition = positionsRight[Random.Range(0, 3)].position;
			}
			else
			{
				targetPosition = positionsRight[Random.Range(0, 3)].position + switchoffset;
			}
		}

		// Random wait drawn between the bounds in actionDelay.
		yield return new WaitForSeconds(Random.Range(actionDelay.x, actionDelay.y));

		Vector3 intialPosition = trsf.localPosition;
		float value = 0f;
		// Progress rises by Time.fixedDeltaTime * moveSpeed each step. The position is set to the
		// target afterwards so the last step lands exactly.
		while (value < 1f)
		{
			trsf.localPosition = Vector3.Lerp(intialPosition, targetPosition, smoothCurve.Evaluate(value));
			value += Time.fixedDeltaTime * moveSpeed;
			yield return waitFixedUpdate;
		}
		trsf.localPosition = targetPosition;
		goLeft = !goLeft;

		goToPositionCoroutine = null;
	}

	/// <summary>
	/// One charge cycle. It drops mines, switches to the target player's state if needed, fires
	/// weapon 1, spins up, rushes at a player or at beginPosition, then spins back down.
	/// </summary>
	private System.Collections.IEnumerator ChargeCoroutine()
	{
		SpawnMines(false);
		PlayerManager target = GameManager.instance.targetFinder.GetTargetPlayerAnySwitchStat(trsf.localPosition, switchStat);

		// A switch is only started when none is running. Yielding the StartCoroutine result makes
		// this coroutine wait until the switch has finished.
		if (target != null && switchCoroutine == null && switchStat != target.switchStat)
		{
			yield return switchCoroutine = StartCoroutine(SwitchCoroutine(false, true));
		}

		//Shoot
		int[] weaponsUsed = new int[] { 1 };
		bossWeaponManager.Shoot(weaponsUsed);
		float value = 0f;
		while (value < phase2ShootDuration)
		{
			value += Time.deltaTime;
			yield return null;
		}
		bossWeaponManager.StopShootImmediate(weaponsUsed);

		//Charge
		float delay = phase2ChargeDelayDuration / GameManager.instance.difficultyFactor3;
		// Spin-up length is phase2ChargeDelayDuration divided by difficultyFactor3. The same
		// length is used for the spin-down after the rush.
		value = 0f;
		while (value < delay)
		{
			currentRotationSpeed = Mathf.Lerp(phase2RotationSpeed, phase2ChargeRotationSpeed, accelerationCurve.Evaluate(value / delay));
			value += Time.fixedDeltaTime;
			yield return waitFixedUpdate;
		}
		currentRotationSpeed = phase2ChargeRotationSpeed;

		// Targets are alternated: when chargePlayers is false the charge goes to beginPosition.
		Vector3 targetPosition = beginPosition;
		target = GameManager.instance.targetFinder.GetTargetPlayerAnySwitchStat(trsf.localPosition, switchStat);
		if (chargePlayers && target != null)
		{
			targetPosition = target.trsf.localPosition;
			// switchoffset is removed when the target's switchStat is false and added back below
			// when the boss's is false. After the switch to the target's state the two adjustments
			// cancel, and the charge aims at the player's own position.
			if (!target.switchStat)
			{
				targetPosition -= switchoffset;
			}

			if (switchCoroutine == null && switchStat != target.switchStat)
			{
				yield return switchCoroutine = StartCoroutine(SwitchCoroutine(false, true));
			}
		}

		// With no target, or on an alternate charge, this offset alone adjusts beginPosition to
		// the boss's current switch state.
		if (!switchStat)
		{
			targetPosition += switchoffset;
		}

		SoundPlayer.instance.PlaySound(attackVoiceSound);

		Vector3 intialPosition = trsf.localPosition;
		value = 0f;
		// LerpUnclamped with chargeCurve lets the rush overshoot or pull back when the curve
		// leaves 0..1. It takes 1/moveSpeed seconds.
		while (value < 1f)
		{
			trsf.localPosition = Vector3.LerpUnclamped(intialPosition, targetPosition, chargeCurve.Evaluate(value));
			value += Time.fixedDeltaTime * moveSpeed;
			yield return waitFixedUpdate;
		}

		// Runs the spin-up curve backwards from delay to 0, easing the speed from charge speed
		// back to phase2RotationSpeed.
		value = delay;
		while (value > 0f)
		{
			currentRotationSpeed = Mathf.Lerp(phase2RotationSpeed, phase2ChargeRotationSpeed, accelerationCurve.Evaluate(value / delay));
			value -= Time.fixedDeltaTime;
			yield return waitFixedUpdate;
		}
		currentRotationSpeed = phase2RotationSpeed;

		chargePlayers = !chargePlayers;

		chargeCoroutine = null;
	}

	/// <summary>
	/// Swaps the boss to the other switch state. Colliders turn off, everything fades out over 0.25
	/// s, the boss moves by switchoffset, then everything fades back in over 0.25 s. instantSwitch
	/// only skips the random wait.
	/// </summary>
	private System.Collections.IEnumerator SwitchCoroutine(bool spawnMines, bool instantSwitch)
	{
		if (!instantSwitch)
		{
			yield return new WaitForSeconds(Random.Range(actionDelay.x, actionDelay.y));
		}

		if (spawnMines)
		{
			SpawnMines(true);
		}

		// Core and pad colliders stay off for the whole switch, so nothing on the boss can be hit
		// mid-switch.
		EnableColliders(false, true);
		switchFX.SetActive(true);

		// Alpha falls from 1 to 0 while green rises by the same amount, keeping red and blue as
		// they were.
		float value = 1f;
		while (value > 0f)
		{
			float curAlpha = 1f - value;
			core.spriteRenderer.color = new Color(core.spriteRenderer.color.r, curAlpha, core.spriteRenderer.color.b, value);
			structure.color = core.spriteRenderer.color;
			for (int i = 0; i < 4; ++i)
			{
				pads[i].spriteRenderer.color = new Color(pads[i].spriteRenderer.color.r, curAlpha, pads[i].spriteRenderer.color.b, value);
			}

			value -= Time.deltaTime / 0.25f;
			yield return null;
		}

		// Leaving state true adds switchoffset and leaving state false subtracts it, so two
		// switches bring the boss back to the same place.
		if (switchStat)
		{
			trsf.localPosition = trsf.localPosition + switchoffset;
			switchStat = false;
		}
		else
		{
			trsf.localPosition = trsf.localPosition - switchoffset;
			switchStat = true;
		}

		// Here the value is advanced and the frame yielded before the colour is written, so the
		// last write uses a value at or just past 1.
		value = 0f;
		while (value < 1f)
		{
			value += Time.deltaTime / 0.25f;
			yield return null;
			float curAlpha = 1f - value;
			core.spriteRenderer.color = new Color(core.spriteRenderer.color.r, curAlpha, core.spriteRenderer.color.b, value);
			structure.color = core.spriteRenderer.color;
			for (int i = 0; i < 4; ++i)
			{
				// Only active pads fade back in. Inactive pads keep the transparent colour from
				// the fade-out.
				if (pads[i].isActive)
				{
					pads[i].spriteRenderer.color = new Color(pads[i].spriteRenderer.color.r, curAlpha, pads[i].spriteRenderer.color.b, value);
				}
			}
		}

		// Colliders return on the core and all four pads.
		EnableColliders(true, true);

		switchCoroutine = null;
	}

	/// <summary>
	/// Death sequence. The boss glides to 2 units below beginPosition while still spinning, fades
	/// out the rotating sound, winds the spin down, then waits 3 seconds.
	/// </summary>
	private System.Collections.IEnumerator DestroyCoroutine()
	{
		Vector3 intialPosition = trsf.localPosition;
		// switchoffset is added when switchStat is false, the same convention the charge and move
		// targets use.
		Vector3 targetPosition = beginPosition - new Vector3(0f, 2f, 0f);
		if
			(!switchStat) targetPosition += switchoffset;

		float value = 0f;
		while (value < returnToCenterDuration)
		{
			trsf.localPosition = Vector3.Lerp(intialPosition, targetPosition, smoothCurve.Evaluate(value / returnToCenterDuration));
			trsf.Rotate(new Vector3(0f, 0f, currentRotationSpeed * Time.fixedDeltaTime));
			yield return waitFixedUpdate;
			value += Time.fixedDeltaTime;
		}

		SoundPlayer.instance.StopSoundFadeOut(ref rotatingSoundID, 0.5f);

		value = 0f;
		// The rotation speed follows smoothCurve evaluated from 1 down to 0 over
		// finalCoreDestructionDuration.
		while (value < finalCoreDestructionDuration)
		{
			currentRotationSpeed = smoothCurve.Evaluate(1f - value / finalCoreDestructionDuration);
			trsf.Rotate(new Vector3(0f, 0f, currentRotationSpeed * Time.fixedDeltaTime));
			yield return waitFixedUpdate;
			value += Time.fixedDeltaTime;
		}

		yield return new WaitForSeconds(3f);
	}

	/// <summary>
	/// Cancels any running move or charge, keeps the pads invulnerable every frame while
	/// stopMovement stays true, then makes them vulnerable again.
	/// </summary>
	private System.Collections.IEnumerator StopMovementCoroutine()
	{
		if (goToPositionCoroutine != null)
		{
			StopCoroutine(goToPositionCoroutine);
			goToPositionCoroutine = null;
		}
		if (chargeCoroutine != null)
		{
			StopCoroutine(chargeCoroutine);
			chargeCoroutine = null;
		}
		// Vulnerability is written every frame so that anything setting it meanwhile is overridden
		// until the stop ends.
		while (stopMovement)
		{
			SetPadsVulnerable(false);
			yield return null;
		}
		SetPadsVulnerable(true);
	}
	#endregion

	#region Methods

	/// <summary>
	/// Calling with true starts a StopMovementCoroutine on each call. Calling with false only
	/// clears the flag, which ends the loop of every such coroutine.
	/// </summary>
	public void StopMovement(bool stop)
	{
		if (stop)
		{
			stopMovement = true;
			StartCoroutine(StopMovementCoroutine());
		}
		else
		{
			stopMovement = false;
		}
	}

	/// <summary>
	/// Spawns mines from the pool. With spawnFromPads it puts one at the center of each active pad.
	/// Otherwise it places them around the boss at a count set by difficulty.
	/// </summary>
	private void SpawnMines(bool spawnFromPads)
	{
		int i;
		if (spawnFromPads)
		{
			for (i = 0; i < 4; ++i)
			{
				if (pads[i].isActive)
				{
					minePool.ActivateAndSetPosition(pads[i].centerTransform.position);
				}
			}
		}
		else
		{
			float rad = 0f;
			Vector3 switchShift = new Vector3(0f, 0f, 0f);
			// When the boss's switch state differs from the players', the center is moved by the
			// same offset a switch would apply, giving the position the boss would have in the
			// players' state.
			if (switchStat != GameManager.instance.playersSwitchManager.GetSwitchStat())
			{
				if (switchStat)
				{
					switchShift = switchoffset;
				}
				else
				{
					switchShift = -switchoffset;
				}
			}
			Vector3 centerPoint = trsf.localPosition + switchShift;

			int difficulty = (int)MainManager.instance.difficulty;
			// A difficulty above 1 gives a ring of that many mines at radius 2. Example:
			// difficulty 3 puts them at angles 120, 240 and 360 degrees, i.e. about (1.73, -1),
			// (-1.73, -1) and (0, 2) from the center. Difficulty 1 gives one mine at the center
			// and 0 gives none.
			if (difficulty > 1)
			{
				for (i = 0; i < difficulty; ++i)
				{
					rad += 2f * Mathf.PI / difficulty;
					Vector3 spawnPos = centerPoint + new Vector3(Mathf.Sin(rad), Mathf.Cos(rad), 0f) * 2f;
					minePool.ActivateAndSetPosition(spawnPos);
				}
			}
			else if (difficulty > 0)
			{
				minePool.ActivateAndSetPosition(centerPoint);
			}
		}
	}

	/// <summary>
	/// Pushes the pads out, holds them there while the rotation speed follows the wave curve, then
	/// pulls them back in. The out and in moves each take 1/padsPhase1ExtendedSpeed seconds, and
	/// the hold lasts padsPhase1ExtendedDuration seconds.
	/// </summary>
	private System.Collections.IEnumerator ExtendPadsCoroutine()
	{
		yield return new WaitForSeconds(Random.Range(actionDelay.x, actionDelay.y));

		SoundPlayer.instance.PlaySound(metal02Sound);
		SoundPlayer.instance.PlaySound(electricityStartSound);
		electricitySoundID = SoundPlayer.instance.PlaySound(electricitySound);

		float value = 0f;
		Vector3 startPos = new Vector3(padsPhase1Distance, padsPhase1Distance, 0f);
		Vector3 endPos = new Vector3(padsPhase1ExtendedDistance, padsPhase1ExtendedDistance, 0f);

		// Electricity pitch rises from 0.5 to 1 on the way out. Line renderers are redrawn every
		// step because the pads move.
		while (value < 1f)
		{
			float acceleratedValue = accelerationCurve.Evaluate(value);
			Vector3 currentPos = Vector3.LerpUnclamped(startPos, endPos, acceleratedValue);
			SetPadsPosition(currentPos);
			SetPadsLineRenderers(true);
			SoundPlayer.instance.SetAudioPitch(electricitySoundID, 0.5f + acceleratedValue * 0.5f);
			value += Time.fixedDeltaTime * padsPhase1ExtendedSpeed;
			yield return waitFixedUpdate;
		}
		SetPadsPosition(endPos);

		value = 0f;
		// During the hold, rotation blends between phase1RotationSpeed and
		// phase1ExtendedRotationSpeed by the wave value, and pitch goes from 1 up to 1.25.
		while (value < 1f)
		{
			float waveValue = waveCurve.Evaluate(value);
			SetPadsLineRenderers(true);
			currentRotationSpeed = Mathf.Lerp(phase1RotationSpeed, phase1ExtendedRotationSpeed, waveValue);
			SoundPlayer.instance.SetAudioPitch(electricitySoundID, 1f + waveValue * 0.25f);
			value += Time.fixedDeltaTime / padsPhase1ExtendedDuration;
			yield return waitFixedUpdate;
		}
		currentRotationSpeed = phase1RotationSpeed;

		// Return move with the pitch falling from 1 back to 0.5. After the loop the pads are
		// snapped to startPos, a shake plays and the lines are cleared.
		value = 0f;
		while (value < 1f)
		{
			float acceleratedValue = accelerationCurve.Evaluate(value);
			Vector3 currentPos = Vector3.LerpUnclamped(endPos, startPos, acceleratedValue);
			SetPadsPosition(currentPos);
			SetPadsLineRenderers(true);
			SoundPlayer.instance.SetAudioPitch(electricitySoundID, 0.5f + (1f - acceleratedValue) * 0.5f);
			value += Time.fixedDeltaTime * padsPhase1ExtendedSpeed;
			yield return waitFixedUpdate;
		}

		SoundPlayer.instance.PlaySound(metal01Sound);
		SoundPlayer.instance.StopSound(ref electricitySoundID);

		SetPadsPosition(startPos);
		StackableShake.instance.Shake(padSpawnShake);
		SetPadsLineRenderers(false);

		extendPadsCoroutine = null;
	}
	#endregion

	#region Utility

	/// <summary>
	/// The pads always get the colour. The core and structure only get it when applyToCore is true.
	/// </summary>
	private void SetSpritesColor(Color color, bool applyToCore)
	{
		if (applyToCore)
		{
			core.spriteRenderer.color = color;
			structure.color = color;
		}
		for (int i = 0; i < 4; ++i)
		{
			pads[i].spriteRenderer.color = color;
		}
	}

	/// <summary>
	/// The pad colliders are always set. The core colliders only change when applyToCore is true.
	/// </summary>
	private void EnableColliders(bool enable, bool applyToCore)
	{
		if (applyToCore)
		{
			for (int i = 0; i < coreColliders.Length; ++i)
			{
				coreColliders[i].enabled = enable;
			}
		}
		for (int i = 0; i < 4; ++i)
		{
			pads[i].coll2D.enabled = enable;
		}
	}

	/// <summary>
	/// Mirrors one offset into four quadrants. Example: (3, 3) puts pad 0 at (3, 3), pad 1 at (3,
	/// -3), pad 2 at (-3, -3) and pad 3 at (-3, 3). Inactive pads are left where they are.
	/// </summary>
	private void SetPadsPosition(Vector3 pos) //X, Y only (Z is assigned to 0)
	{
		if (pads[0].isActive)
		{
			pads[0].trsf.localPosition = new Vector3(pos.x, pos.y, 0f);
		}
		if (pads[1].isActive)
		{
			pads[1].trsf.localPosition = new Vector3(pos.x, -pos.y, 0f);
		}
		if (pads[2].isActive)
		{
			pads[2].trsf.localPosition = new Vector3(-pos.x, -pos.y, 0f);
		}
		if (pads[3].isActive)
		{
			pads[3].trsf.localPosition = new Vector3(-pos.x, pos.y, 0f);
		}
	}

	private void SetPadsVulnerable(bool vulnerable)
	{
		for (int i = 0; i < 4; ++i)
		{
			pads[i].vulnerable = vulnerable;
		}
	}

	/// <summary>
	/// Only active pads have their line redrawn or cleared.
	/// </summary>
	private void SetPadsLineRenderers(bool enable)
	{
		if (enable)
		{
			for (int i = 0; i < 4; ++i)
			{
				if (pads[i].isActive)
				{
					pads[i].lineRenderer.RedrawLine(true, false);
				}
			}
		}
		else
		{
			for (int i = 0; i < 4; ++i)
			{
				if (pads[i].isActive)
				{
					pads[i].lineRenderer.Clear(false);
				}
			}
		}
	}

	/// <summary>
	/// Maps the current rotation speed from the rotatingSoundPitchFromValues range onto the
	/// rotatingSoundPitchToValues range with MathUtilities.RemapValueClamped, and applies the
	/// result as the rotating sound's pitch.
	/// </summary>
	private void UpdateRotatingSound()
	{
		float pitch = MathUtilities.RemapValueClamped(currentRotationSpeed, rotatingSoundPitchFromValues.x, rotatingSoundPitchFromValues.y, rotatingSoundPitchToValues.x, rotatingSoundPitchToValues.y);
		SoundPlayer.instance.SetAudioPitch(rotatingSoundID, pitch);
	}
	#endregion
}
