/*
 * Runs a boss built from two mirrored halves, root and oppositeRoot, that move, rotate and take
 * damage in lockstep; GetSwitchStat from the players switch manager picks which half gets
 * side-specific effects such as voices, drops and blasts. SpawnCoroutine moves both halves into
 * place, spawns the faces and starts the phase named by startingPhase. Phase 0 fights through the
 * shields, phase 1 rotates between faces until all are inactive, and phase 2 rolls between roll
 * points until currentLife reaches zero. Each phase loop runs forever and is ended by a watcher
 * coroutine, which stops it and starts the next phase. A non-null setFaceCoroutine means a
 * rotation is in progress, and every loop waits on it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public sealed class Boss04 : BossBase
{
	[Header("Referencies")]
	[SerializeField]
	private Transform root;

	[SerializeField]
	private Transform oppositeRoot;

	[SerializeField]
	private Transform rotationTransform;

	[SerializeField]
	private Transform oppositeRotationTransform;

	[SerializeField]
	private Boss04Face[] faces;

	[SerializeField]
	private Boss04Face[] oppositeFaces;

	[SerializeField]
	private Boss04Shield shield;

	[SerializeField]
	private Boss04Shield oppositeShield;

	[SerializeField]
	private BossWeaponManager oppositeBossWeaponManager;

	[SerializeField]
	private LevelComponentTrigger[] commutatorTriggers;

	[Space]
	[Header("Spawn Animation")]
	[SerializeField]
	private float goToBeginPositionDuration;

	[SerializeField]
	private Vector3 beginPosition;

	[SerializeField]
	private float faceSpawnWait;

	[Space]
	[Header("Phase 0")]
	[SerializeField]
	private Vector2 phase0FaceDuration;

	[SerializeField]
	private float phase0WaitBetweenFaces;

	[SerializeField]
	private int phase0NeonDamages;

	/// <summary>
	/// Sum of both shields' life from Initialize; phase1Life and phase2Life below are built the
	/// same way, and together they make totalLife.
	/// </summary>
	private int phase0Life;

	private Coroutine phase0Coroutine;

	[Space]
	[Header("Phase 1")]
	[SerializeField]
	private Vector2 phase1FaceDuration;

	[SerializeField]
	private float phase1WaitBetweenFaces;

	private int inactiveFacesCount;

	private int phase1Life;

	private Coroutine phase1Coroutine;

	[Space]
	[Header("Phase 2")]
	[SerializeField]
	private int phase2StartLife;

	[SerializeField]
	private int phase2Weapon;

	[SerializeField]
	private Vector2 phase2FaceDuration;

	[SerializeField]
	private Boss04RollPoint phase2StartingRollPoint;

	[SerializeField]
	private float rollDuration;

	[SerializeField]
	private Vector3 finalDestructionDurations;

	private int phase2Life;

	private Boss04RollPoint phase2CurrentRollPoint;

	[Space]
	[Header("Destruction")]
	[SerializeField]
	private CollectableDropData collectableDropData;

	[SerializeField]
	private BossDestructionData[] bossDestructionDatas;

	[Space]
	[Header("FXs & Shakes")]
	[SerializeField]
	private StackableShakeData hitShieldShake;

	[SerializeField]
	private StackableShakeData rollShake;

	[Space]
	[Header("Audio")]
	[SerializeField]
	private SoundData rotation01Sound;

	[SerializeField]
	private SoundData rotation02Sound;

	[SerializeField]
	private SoundData rotation03Sound;

	[SerializeField]
	private SoundData rotation03EndSound;

	[SerializeField]
	private RandomSoundData voiceHitRandomSound;

	[SerializeField]
	private RandomSoundData voiceSadRandomSound;

	[Space]
	[Header("Animation Curves")]
	[SerializeField]
	private AnimationCurve faceRotationCurve;

	[SerializeField]
	private AnimationCurve rollCurve;

	private int facesCount;

	/// <summary>
	/// Index into faces and oppositeFaces of the face currently shown; both halves always show the
	/// same index.
	/// </summary>
	public int currentFace;

	/// <summary>
	/// The vulnerability SetVulnerableFace gives the current face; rotations and rolls save it,
	/// clear it, and restore it afterwards.
	/// </summary>
	private bool vulnerable;

	/// <summary>
	/// Non-null while SetFaceCoroutine runs; the phase loops and CheckShieldDeath poll it to wait
	/// for a rotation to finish.
	/// </summary>
	private Coroutine setFaceCoroutine;

	public override void Initialize()
	{
		base.Initialize();

		// Shield and face Initialize calls return their life, so the phase totals are sums; for
		// example, shields returning 50 each give phase0Life 100.
		phase0Life = shield.Initialize(this);
		phase0Life += oppositeShield.Initialize(this);

		phase1Life = 0;
		facesCount = faces.Length;
		for (int i = 0; i < facesCount; i++)
		{
			phase1Life += faces[i].Initialize(this);
			phase1Life += oppositeFaces[i].Initialize(this);

			// Each face gets the shield on its own half.
			faces[i].shield = shield;
			oppositeFaces[i].shield = oppositeShield;
		}

		phase2Life = SetLifeAccordingToDifficulty(phase2StartLife, changeLifeWithPlayersCount: true);

		totalLife = phase0Life + phase1Life + phase2Life;

		root.localPosition = startPosition;
		oppositeRoot.localPosition = startPosition;
		rotationTransform.rotation = new Quaternion(0f, 0f, 0f, 1f);

		for (int destructionDataIndex = 0; destructionDataIndex < bossDestructionDatas.Length; destructionDataIndex++)
		{
			bossDestructionDatas[destructionDataIndex].Setup();
		}

		oppositeBossWeaponManager.Initialize();
	}

	public override void Enable()
	{
		base.Enable();

		oppositeBossWeaponManager.Enable();

		for (int i = 0; i < facesCount; i++)
		{
			faces[i].Enable(spawn: false);
			oppositeFaces[i].Enable(spawn: false);
		}

		if (startingPhase == 0)
		{
			// The life gauge skips the phases before startingPhase: starting at phase 1 leaves out
			// phase0Life, and starting at phase 2 leaves only phase2Life.
			currentLife = totalLife;
		}
		else if (startingPhase == 1)
		{
			currentLife = phase1Life + phase2Life;
			shield.gameObject.SetActive(value: false);
			oppositeShield.gameObject.SetActive(value: false);
		}
		else
		{
			currentLife = phase2Life;
			shield.gameObject.SetActive(value: false);
			oppositeShield.gameObject.SetActive(value: false);
		}

		UpdateBossLifeGauge(0);

		// Both halves start turned to face 0's angle, which matches currentFace = 0 below.
		Quaternion rotation = Quaternion.Euler(faces[0].angle);
		rotationTransform.localRotation = rotation;
		oppositeRotationTransform.localRotation = rotation;

		currentFace = 0;
	}

	public override void ResetBoss()
	{
		base.ResetBoss();
		oppositeBossWeaponManager.StopShootImmediate();

		for (int i = 0; i < facesCount; i++)
		{
			faces[i].ResetBossPart();
			oppositeFaces[i].ResetBossPart();
		}

		shield.ResetBossPart();
		oppositeShield.ResetBossPart();

		root.localPosition = startPosition;
		oppositeRoot.localPosition = startPosition;

		// Only the handles are cleared here, so the next run does not wait on a value left over
		// from this one.
		setFaceCoroutine = null;
		phase0Coroutine = null;
		phase1Coroutine = null;
	}

	public override void DestroyBoss(Owner owner)
	{
		base.DestroyBoss(owner);

		for (int i = 0; i < facesCount; i++)
		{
			faces[i].phase2Vulnerable = false;
			StartCoroutine(faces[i].FinalDestructionCoroutine(finalDestructionDurations.x, finalDestructionDurations.y, finalDestructionDurations.z));

			oppositeFaces[i].phase2Vulnerable = false;
			StartCoroutine(oppositeFaces[i].FinalDestructionCoroutine(finalDestructionDurations.x, finalDestructionDurations.y, finalDestructionDurations.z));
		}

		// Collectables drop at the half that GetSwitchStat selects: true picks root, false picks
		// oppositeRoot.
		if (GameManager.instance.playersSwitchManager.GetSwitchStat())
			GameManager.instance.dropManager.SpawnCollectables(root.position, collectableDropData);
		else
			GameManager.instance.dropManager.SpawnCollectables(oppositeRoot.position, collectableDropData);

		// Destruction plays on both halves, with true for root and false for oppositeRoot, the
		// same pairing FaceShoot uses.
		StartCoroutine(PlayDestructionDataCoroutine(bossDestructionDatas, root, null, 0, owner, true));
		StartCoroutine(PlayDestructionDataCoroutine(bossDestructionDatas, oppositeRoot, null, 0, owner, false));
	}

	/// <summary>
	/// Only the currentFace pair gets the shared vulnerable flag and active colliders. Every other
	/// face has its colliders off, and the current face keeps colliders on even while vulnerable is
	/// false.
	/// </summary>
	private void SetVulnerableFace()
	{
		for (int i = 0; i < facesCount; i++)
		{
			if (i == currentFace)
			{
				faces[i].vulnerable = vulnerable;
				faces[i].EnableColliders(enable: true);

				oppositeFaces[i].vulnerable = vulnerable;
				oppositeFaces[i].EnableColliders(enable: true);
			}
			else
			{
				faces[i].vulnerable = false;
				faces[i].EnableColliders(enable: false);

				oppositeFaces[i].vulnerable = false;
				oppositeFaces[i].EnableColliders(enable: false);
			}
		}
	}

	/// <summary>
	/// With random, Random.Range(0, 2) returns 0 or 1, so one of the first two weaponIndexs is
	/// used. With onlyOneface, only the half matching the switch stat fires; otherwise both halves
	/// fire.
	/// </summary>
	private void StartShoot(bool random, bool onlyOneface)
	{
		int weaponIndex;
		int oppositeWeaponIndex;

		if (random)
		{
			weaponIndex = faces[currentFace].weaponIndexs[UnityEngine.Random.Range(0, 2)];
			oppositeWeaponIndex = oppositeFaces[currentFace].weaponIndexs[UnityEngine.Random.Range(0, 2)];
		}

		else
		{
			weaponIndex = faces[currentFace].weaponIndexs[0];
			oppositeWeaponIndex = oppositeFaces[currentFace].weaponIndexs[0];
		}

		bool stat = GameManager.instance.playersSwitchManager.GetSwitchStat();

		if (onlyOneface)
		{
			if (stat)
				FaceShoot(faces[currentFace], bossWeaponManager, weaponIndex, stat, true);
			else
				FaceShoot(oppositeFaces[currentFace], oppositeBossWeaponManager, oppositeWeaponIndex, stat, false);
		}

		else
		{
			FaceShoot(faces[currentFace], bossWeaponManager, weaponIndex, stat, true);
			FaceShoot(oppositeFaces[currentFace], oppositeBossWeaponManager, oppositeWeaponIndex, stat, false);
		}
	}

	/// <summary>
	/// An active face fires its own weapon, and an inactive one fires its inactiveWeaponIndex. A
	/// voice plays only when the face's half matches the players' switch stat (true for faces,
	/// false for oppositeFaces).
	/// </summary>
	private void FaceShoot(Boss04Face face, BossWeaponManager weaponManager, int weaponIndex, bool playersSwitchStat, bool faceSwitchStat)
	{
		if (face.isActive)
		{
			weaponManager.Shoot(weaponIndex);

			if (playersSwitchStat == faceSwitchStat)
				face.PlayVoice();
		}

		else
		{
			weaponManager.Shoot(face.inactiveWeaponIndex);

			if (playersSwitchStat == faceSwitchStat)
				SoundPlayer.instance.PlayRandomSound(voiceSadRandomSound);
		}
	}

	private void StopShoot()
	{
		bossWeaponManager.StopShootImmediate();
		oppositeBossWeaponManager.StopShootImmediate();
	}

	/// <summary>
	/// Candidates are the active primary faces other than the current one. For example, with six
	/// faces, currentFace 2 and faces 0 and 4 inactive, the candidates are 1, 3 and 5. With no
	/// candidate, no rotation starts and setFaceCoroutine stays null, so waiting loops continue at
	/// once.
	/// </summary>
	private void SetRandomFace()
	{
		List<int> possibleFaces = new List<int>();
		for (int i = 0; i < facesCount; i++)
		{
			if (i != currentFace && faces[i].isActive)
			{
				possibleFaces.Add(i);
			}
		}

		if (possibleFaces.Count > 0)
		{
			setFaceCoroutine = StartCoroutine(SetFaceCoroutine(possibleFaces));
		}
	}

	protected override IEnumerator SpawnCoroutine()
	{
		yield return new WaitForSeconds(waitBeforeSpawn);

		vulnerable = false;
		SetVulnerableFace();

		// Smoothstep easing in fixed steps; for example, a fixedDeltaTime of 0.02 and a duration
		// of 1 give about 50 steps.
		for (float f = 0f; f < 1f; f += Time.fixedDeltaTime / goToBeginPositionDuration)
		{
			Vector3 localPos = Vector3.Lerp(startPosition, beginPosition, f * f * (3f - 2f * f));
			root.localPosition = localPos;
			oppositeRoot.localPosition = localPos;

			yield return waitFixedUpdate;
		}

		// f stops just below 1, so the position is snapped to beginPosition here.
		root.localPosition = beginPosition;
		oppositeRoot.localPosition = beginPosition;

		yield return new WaitForSeconds(0.25f);

		for (int i = 0; i < facesCount; i++)
		{
			faces[i].Spawn();
			oppositeFaces[i].Spawn();
		}

		yield return new WaitForSeconds(faceSpawnWait);

		// Any startingPhase other than 0, 1 or 2 starts no phase. The phase 2 coroutine is not
		// stored.
		if (startingPhase == 0)
		{
			phase0Coroutine = StartCoroutine(Phase0Coroutine());
		}

		else if (startingPhase == 1)
		{
			phase1Coroutine = StartCoroutine(Phase1Coroutine(fromPhase0: false));
		}

		else if (startingPhase == 2)
		{
			StartCoroutine(Phase2Coroutine(fromPhase1: false));
		}
	}

	private IEnumerator Phase0Coroutine()
	{
		GameManager.instance.levelManager.ForceNextBlock(2, 0);

		shield.Enable(spawn: true);
		oppositeShield.Enable(spawn: true);

		yield return new WaitForSeconds(1f);

		shield.vulnerable = true;
		oppositeShield.vulnerable = true;

		// Runs beside this loop and stops it with StopCoroutine when both shields are gone.
		StartCoroutine(CheckShieldDeath());

		// Threshold on the primary shield's life ratio. A difficulty cast to 0 gives 0.5, 1 gives
		// 0.7 and 2 gives 0.9. Above the threshold only one half shoots; at or below it, both
		// shoot.
		float difficultyRatio = 0.5f + (int)MainManager.instance.difficulty / 5f;

		while (true)
		{
			if (shield.GetCurrentLifeRatio() > difficultyRatio)
				StartShoot(false, true);
			else
				StartShoot(false, false);

			float faceDuration = UnityEngine.Random.Range(phase0FaceDuration.x, phase0FaceDuration.y);
			float timer = 0f;

			while (timer < faceDuration)
			{
				bossWeaponManager.LookTowardPlayer(true);
				bossWeaponManager.UpdateCannonsMovement();
				oppositeBossWeaponManager.LookTowardPlayer(false);
				oppositeBossWeaponManager.UpdateCannonsMovement();

				timer += Time.deltaTime;
				yield return null;
			}

			StopShoot();
			// Higher difficultyFactor1 shortens the pause; a factor of 2 halves it.
			yield return new WaitForSeconds(phase0WaitBetweenFaces / GameManager.instance.difficultyFactor1);

			SetRandomFace();

			while (setFaceCoroutine != null)
				yield return null;
		}
	}

	private IEnumerator CheckShieldDeath()
	{
		while (shield.isActive || oppositeShield.isActive)
			yield return null;

		// Enable and SpawnCoroutine read startingPhase, so from now on they treat the fight as
		// being in phase 1.
		startingPhase = 1;

		for (int i = 0; i < facesCount; i++)
		{
			faces[i].destroyFaceCoroutine = StartCoroutine(faces[i].DestroyFaceCoroutine(1f, 3f));
			oppositeFaces[i].destroyFaceCoroutine = StartCoroutine(oppositeFaces[i].DestroyFaceCoroutine(1f, 3f));
		}

		// This stops the phase 0 loop but not a rotation it started, so the wait on
		// setFaceCoroutine below is still needed.
		StopCoroutine(phase0Coroutine);
		phase0Coroutine = null;

		StopShoot();

		GameManager.instance.DestroyAllProjectiles();

		for (int i = 0; i < commutatorTriggers.Length; i++)
			commutatorTriggers[i].enabled = false;

		while (setFaceCoroutine != null)
			yield return null;

		// Only the first face's destroy coroutine handle is polled before phase 1 starts.
		while (faces[0].destroyFaceCoroutine != null)
			yield return null;

		phase1Coroutine = StartCoroutine(Phase1Coroutine(fromPhase0: true));
	}

	public void HitShield()
	{
		// Both shields take the same phase0NeonDamages, so the two halves lose life together.
		shield.Hit(phase0NeonDamages, HitType.Shot, Owner.none);
		oppositeShield.Hit(phase0NeonDamages, HitType.Shot, Owner.none);

		SoundPlayer.instance.PlayRandomSound(voiceHitRandomSound);
		StackableShake.instance.Shake(hitShieldShake);
	}

	private IEnumerator Phase1Coroutine(bool fromPhase0)
	{
		// The block passed to ForceNextBlock depends on whether phase 1 follows phase 0 or is the
		// starting phase.
		if (fromPhase0)
		{
			GameManager.instance.levelManager.ForceNextBlock(4, 0);
		}

		else
		{
			GameManager.instance.levelManager.ForceNextBlock(5, 0);
		}

		GameManager.instance.levelManager.ChangeTargetSpeed(5f, 3f);

		for (int i = 0; i < facesCount; i++)
		{
			faces[i].SetFaceSprite(faces[i].spriteID);
			oppositeFaces[i].SetFaceSprite(oppositeFaces[i].spriteID);
		}

		// The fight opens with a rotation and becomes vulnerable only after it ends.
		SetRandomFace();

		while (setFaceCoroutine != null)
			yield return null;

		vulnerable = true;
		SetVulnerableFace();

		StartCoroutine(CheckIfAllFacesAreDeadCoroutine());

		// A difficulty cast to 0 gives 2, so one half shoots until two faces are inactive. A
		// difficulty of 2 gives 0, so both halves always shoot. inactiveFacesCount is refreshed
		// each frame by CheckIfAllFacesAreDeadCoroutine.
		int difficultyRatio = 2 - (int)MainManager.instance.difficulty;

		while (true)
		{
			if (setFaceCoroutine != null)
			{
				yield return null;
				continue;
			}

			if (inactiveFacesCount < difficultyRatio)
				StartShoot(false, true);
			else
				StartShoot(false, false);

			float faceDuration = UnityEngine.Random.Range(phase1FaceDuration.x, phase1FaceDuration.y);
			float timer = 0f;

			while (timer < faceDuration)
			{
				// If the current face on either half starts dying, vulnerability is dropped and
				// the cycle ends early.
				if (faces[currentFace].dying || oppositeFaces[currentFace].dying)
				{
					vulnerable = false;
					SetVulnerableFace();
					break;
				}

				// Weapon 13 on each half fires only while some player is in that half's switch
				// stat.
				if (GameManager.instance.playersSwitchManager.CheckIfAnyPlayerInSwitchStat(true))
					bossWeaponManager.Shoot(13);

				else
					bossWeaponManager.StopShoot(13);

				if (GameManager.instance.playersSwitchManager.CheckIfAnyPlayerInSwitchStat(false))
					oppositeBossWeaponManager.Shoot(13);
				else
					oppositeBossWeaponManager.StopShoot(13);

				bossWeaponManager.LookTowardPlayer(true);
				bossWeaponManager.UpdateCannonsMovement();
				oppositeBossWeaponManager.LookTowardPlayer(false);
				oppositeBossWeaponManager.UpdateCannonsMovement();

				timer += Time.deltaTime;
				yield return null;
			}

			StopShoot();
			// Waiting on the nested coroutine lets it handle a face that dies during the pause; it
			// always restores vulnerability at the end.
			yield return StartCoroutine(WaitBetweenFacesCoroutine(phase1WaitBetweenFaces / GameManager.instance.difficultyFactor1));

			SetRandomFace();

			while (setFaceCoroutine != null)
				yield return null;
		}
	}

	private IEnumerator CheckIfAllFacesAreDeadCoroutine()
	{
		inactiveFacesCount = GetInactiveFacesCount();

		// The phase ends when every face is inactive. Only the primary faces are counted, because
		// each mirror face is expected to match.
		while (inactiveFacesCount < facesCount)
		{
			yield return null;

			inactiveFacesCount = GetInactiveFacesCount();
		}

		// Enable and SpawnCoroutine now treat the fight as being in phase 2.
		startingPhase = 2;

		vulnerable = false;
		SetVulnerableFace();

		StopShoot();

		StopCoroutine(phase1Coroutine);
		phase1Coroutine = null;

		// Phase 2 starts only after every face on both halves has stopped dying.
		while (CheckIfAnyFaceIsDying())
			yield return null;

		StartCoroutine(Phase2Coroutine(fromPhase1: true));
	}

	/// <summary>
	/// Pauses for duration seconds while watching the current face. If it starts dying,
	/// vulnerability is hidden until dying ends, and the pause then stops early. Either way the
	/// current face becomes vulnerable again on exit.
	/// </summary>
	private IEnumerator WaitBetweenFacesCoroutine(float duration)
	{
		float timer = 0f;

		while (timer < duration)
		{
			if (faces[currentFace].dying || oppositeFaces[currentFace].dying)
			{
				vulnerable = false;
				SetVulnerableFace();

				while (faces[currentFace].dying || oppositeFaces[currentFace].dying)
					yield return null;

				break;
			}

			timer += Time.deltaTime;
			yield return null;
		}

		vulnerable = true;
		SetVulnerableFace();
	}

	private int GetInactiveFacesCount()
	{
		int count = 0;

		for (int i = 0; i < facesCount; i++)
		{
			if (!faces[i].isActive)
			{
				// A primary face that is inactive while its mirror is still active is logged but
				// counted anyway.
				if (faces[i].mirrorFace.isActive)
				{
					Debug.LogWarning("Faces " + i + " are not sync for isActive");
				}

				count++;
			}
		}

		return count;
	}

	private bool CheckIfAnyFaceIsDying()
	{
		for (int i = 0; i < facesCount; i++)
		{
			if (faces[i].dying)
				return true;

			if (oppositeFaces[i].dying)
				return true;
		}

		return false;
	}

	/// <summary>
	/// All colliders on both halves are turned off here, unlike SetVulnerableFace, which keeps the
	/// current face's colliders on.
	/// </summary>
	private void EndPhase2()
	{
		for (int i = 0; i < facesCount; i++)
		{
			faces[i].vulnerable = false;
			faces[i].EnableColliders(enable: false);

			oppositeFaces[i].vulnerable = false;
			oppositeFaces[i].EnableColliders(enable: false);
		}

		StopShoot();
	}

	private IEnumerator Phase2Coroutine(bool fromPhase1)
	{
		// When phase 2 follows phase 1, the block and speed changes set at the start of phase 1
		// remain in effect.
		if (!fromPhase1)
		{
			GameManager.instance.levelManager.ForceNextBlock(5, 0);
			GameManager.instance.levelManager.ChangeTargetSpeed(5f, 3f);
		}

		yield return new WaitForSeconds(1f);

		for (int i = 0; i < facesCount; i++)
		{
			// phase2Vulnerable is the per-face flag that DestroyBoss clears again.
			faces[i].phase2Vulnerable = true;
			oppositeFaces[i].phase2Vulnerable = true;
		}

		vulnerable = true;
		SetVulnerableFace();

		phase2CurrentRollPoint = phase2StartingRollPoint;

		bool moveHorizontal = true;

		// currentLife is only read here; it is checked after every roll and every frame of
		// shooting, so the phase ends through EndPhase2 as soon as it reaches zero.
		while (currentLife > 0)
		{
			yield return StartCoroutine(RollCoroutine(moveHorizontal));
			if (currentLife <= 0)
			{
				EndPhase2();
				yield break;
			}

			// Only the half that GetSwitchStat selects blasts, using the current face's
			// inactiveWeaponIndex.
			if (GameManager.instance.playersSwitchManager.GetSwitchStat())
				bossWeaponManager.Blast(faces[currentFace].inactiveWeaponIndex);
			else
				oppositeBossWeaponManager.Blast(oppositeFaces[currentFace].inactiveWeaponIndex);

			// Rolls alternate between horizontal and vertical neighbours.
			moveHorizontal = !moveHorizontal;

			oppositeBossWeaponManager.Shoot(phase2Weapon);
			bossWeaponManager.Shoot(phase2Weapon);

			float faceDuration = UnityEngine.Random.Range(phase2FaceDuration.x, phase2FaceDuration.y);
			float timer = 0f;

			while (timer < faceDuration)
			{
				if (currentLife <= 0)
				{
					EndPhase2();
					yield break;
				}

				timer += Time.deltaTime;
				yield return null;
			}

			StopShoot();
		}
	}

	/// <summary>
	/// Rotates both halves from the current face's Euler angle to a random candidate in up to two
	/// 0.5 s sweeps, X first and then Y. For example, going from (0,90,0) to (90,0,0) passes
	/// through the intermediate (90,90,0). Any Z difference is not animated and is only applied by
	/// the final snap.
	/// </summary>
	private IEnumerator SetFaceCoroutine(List<int> possibleFaces)
	{
		// Saved because all faces are made non-vulnerable, with colliders on, during the turn; the
		// saved value is restored at the end.
		bool currentlyVulnerable = vulnerable;

		for (int i = 0; i < facesCount; i++)
		{
			faces[i].vulnerable = false;
			faces[i].EnableColliders(enable: true);

			oppositeFaces[i].vulnerable = false;
			oppositeFaces[i].EnableColliders(enable: true);
		}

		int newFace = possibleFaces[UnityEngine.Random.Range(0, possibleFaces.Count)];

		Vector3 start = faces[currentFace].angle;
		Vector3 end = faces[newFace].angle;

		Vector3 diff = end - start;

		Vector3 intermediate = new Vector3(end.x, start.y, start.z);

		bool xDiff = !Mathf.Approximately(diff.x, 0f);
		bool yDiff = !Mathf.Approximately(diff.y, 0f);

		// A two-axis turn plays rotation01Sound for its X sweep; a single-axis turn plays
		// rotation02Sound.
		if (xDiff)
		{
			if (xDiff && yDiff)
				SoundPlayer.instance.PlaySound(rotation01Sound);
			else
				SoundPlayer.instance.PlaySound(rotation02Sound);

			for (float f = 0f; f < 1f; f += Time.fixedDeltaTime / 0.5f)
			{
				// LerpUnclamped lets faceRotationCurve overshoot past the intermediate angle if
				// the curve goes above 1.
				Quaternion rotation = Quaternion.Euler(Vector3.LerpUnclamped(start, intermediate, faceRotationCurve.Evaluate(f)));
				rotationTransform.localRotation = rotation;
				oppositeRotationTransform.localRotation = rotation;
				yield return waitFixedUpdate;
			}

			Quaternion intermediateRotation = Quaternion.Euler(intermediate);
			rotationTransform.localRotation = intermediateRotation;
			oppositeRotationTransform.localRotation = intermediateRotation;
		}

		if (yDiff)
		{
			SoundPlayer.instance.PlaySound(rotation02Sound);

			for (float f = 0f; f < 1f; f += Time.fixedDeltaTime / 0.5f)
			{
				Quaternion rotation = Quaternion.Euler(Vector3.LerpUnclamped(intermediate, end, faceRotationCurve.Evaluate(f)));
				rotationTransform.localRotation = rotation;
				oppositeRotationTransform.localRotation = rotation;
				yield return waitFixedUpdate;
			}
		}

		// The snap corrects the last fixed step falling short of 1 and applies the Z component.
		Quaternion endRotation = Quaternion.Euler(end);
		rotationTransform.localRotation = endRotation;
		oppositeRotationTransform.localRotation = endRotation;

		currentFace = newFace;
		vulnerable = currentlyVulnerable;
		SetVulnerableFace();

		// Clearing the handle is the signal the waiting phase loops poll for, so it must come
		// after currentFace and vulnerability are updated.
		setFaceCoroutine = null;
	}

	private IEnumerator RollCoroutine(bool horizontal)
	{
		bool currentlyVulnerable = vulnerable;

		for (int i = 0; i < facesCount; i++)
		{
			faces[i].vulnerable = false;
			faces[i].EnableColliders(enable: true);

			oppositeFaces[i].vulnerable = false;
			oppositeFaces[i].EnableColliders(enable: true);
		}

		Boss04RollPoint targetRollPoint = phase2CurrentRollPoint.GetRandomNeighbour(horizontal);

		// Higher difficultyFactor1 gives faster rolls; for example, a rollDuration of 1 with a
		// factor of 2 takes 0.5 s.
		float duration = rollDuration / GameManager.instance.difficultyFactor1;

		// This local hides the inherited startPosition field that Initialize and ResetBoss use.
		Vector3 startPosition = phase2CurrentRollPoint.position;
		Vector3 endPosition = targetRollPoint.position;

		Vector3 diff = endPosition - startPosition;

		Quaternion startRotation = rotationTransform.localRotation;
		Quaternion endRotation = startRotation;

		// An X displacement turns the cube about Y, and a Y displacement turns it about X. The
		// sign follows the direction of travel, so the cube appears to roll rather than slide. A
		// roll with no X or Y change keeps the rotation. The axes are the root's (applied on the left).
		if (!Mathf.Approximately(diff.x, 0f))
		{
			endRotation = Quaternion.AngleAxis(-90f * Mathf.Sign(diff.x), new Vector3(0f, 1f, 0f)) * endRotation;
		}

		else if (!Mathf.Approximately(diff.y, 0f))
		{
			endRotation = Quaternion.AngleAxis(90f * Mathf.Sign(diff.y), new Vector3(1f, 0f, 0f)) * endRotation;
		}

		SoundPlayer.instance.PlaySound(rotation03Sound);

		for (float f = 0f; f < 1f; f += Time.fixedDeltaTime / duration)
		{
			float t = rollCurve.Evaluate(f);

			Vector3 position = Vector3.Lerp(startPosition, endPosition, t);
			// Position and rotation share the same curve value, so the move and the turn finish
			// together.
			Quaternion rotation = Quaternion.Lerp(startRotation, endRotation, t);

			root.localPosition = position;
			oppositeRoot.localPosition = position;
			rotationTransform.localRotation = rotation;
			oppositeRotationTransform.localRotation = rotation;

			yield return waitFixedUpdate;
		}

		SoundPlayer.instance.PlaySound(rotation03EndSound);

		root.localPosition = endPosition;
		oppositeRoot.localPosition = endPosition;
		rotationTransform.localRotation = endRotation;
		oppositeRotationTransform.localRotation = endRotation;

		phase2CurrentRollPoint = targetRollPoint;

		// currentFace becomes the first face whose IsFacing returns true; if none does, it keeps
		// its old value.
		for (int i = 0; i < facesCount; i++)
		{
			if (faces[i].IsFacing())
			{
				currentFace = i;
				break;
			}
		}

		vulnerable = currentlyVulnerable;
		SetVulnerableFace();

		StackableShake.instance.Shake(rollShake);
		SoundPlayer.instance.PlayRandomSound(voiceSadRandomSound);
	}
}
