/*
 * Runs a boss made of two Boss05Snake objects through three phases. Each phase is a coroutine that
 * steps both snakes on every waitFixedUpdate yield until both report that phase done, then waits
 * and starts the next phase. Life per phase is gathered through AddToPhasesLife. startingPhase
 * decides both where spawning begins and how much life the gauge starts with, and the phase loops
 * raise it as the snakes are worn down.
 */
using UnityEngine;
using System.Collections;

public class Boss05 : BossBase
{
	// ----- REFERACIES -----

	[Header("Referencies")]
	[SerializeField] Boss05Snake snake1 = null;
	[SerializeField] Boss05Snake snake2 = null;
	public Boss05PathManager pathManager;


	// ----- GLOBAL -----

	[Space]
	[Header("Global")]
	public float pathOffset;


	// ----- PHASE 0 -----

	[Space]
	[Header("Phase 0")]
	public float phase0PathSpeed;
	public Vector2 phase0RandomMiddle;
	public float phase0PartShootStart;
	public float phase0PartShootEnd;
	public float phase0TailShootStart1;
	public float phase0TailShootEnd1;
	public float phase0TailLifePercentBeforeShoot;

	[SerializeField] private float phase0SpawnWait;
	[SerializeField] private StackableShakeData phase0SpawnShake;
	[SerializeField] SoundData phase0SpawnSound = null;
	private int phase0Life;


	// ----- PHASE 1 -----

	[Space]
	[Header("Phase 1")]
	public float waitBeforePhase1;
	public float phase1PathSpeed;
	public Vector2 phase1RandomMiddle;
	public float phase1HeadShootStart;
	public float phase1HeadShootEnd;
	public float phase1PartShootStart;
	public float phase1PartShootEnd;
	public float phase1TailShootStart;
	public float phase1TailShootEnd;
	public int phase1PartCountShootTreshold;
	public float phase1RemainingPartPercentBeforeShoot;
	private int phase1Life;


	// ----- PHASE 2 -----

	[Space]
	[Header("Phase 2")]
	public float waitBeforePhase2;
	public AnimationCurve phase2PathSpeedCurve;
	public Vector2 phase2RandomMiddle;
	public float phase2LaserShootStart;
	public float phase2LaserShootEnd;
	public float phase2ShootStart;
	public float phase2ShootEnd;
	public float phase2HeadLifePercentBeforeShoot;
	private int phase2Life;


    #region Main

    public override void Initialize()
	{
		base.Initialize();
		pathManager.Initialize();
		totalLife = 0;
		phase0Life = 0;
		phase1Life = 0;
		phase2Life = 0;

		snake1.Initialize(this);
		snake2.Initialize(this);

		// The counters are zeroed before the snakes initialize and summed afterwards, so any
		// AddToPhasesLife contributions made during snake setup land in totalLife.
		totalLife = phase0Life + phase1Life + phase2Life;
	}

	public void AddToPhasesLife(int _phase0Life, int _phase1Life, int _phase2Life)
    {
		phase0Life += _phase0Life;
		phase1Life += _phase1Life;
		phase2Life += _phase2Life;
    }

	public override void Enable()
	{
		base.Enable();
		// Life starts at the sum of the remaining phases. With phase lives of 100, 50 and 30,
		// starting phase 1 gives 80 and starting phase 2 gives 30.
		if (startingPhase == 0)
			currentLife = totalLife;
		else if (startingPhase == 1)
			currentLife = phase1Life + phase2Life;
		else
			currentLife = phase2Life;

		UpdateBossLifeGauge(0);
	}

	public override void ResetBoss()
	{
		base.ResetBoss();
		snake1.ResetSnake();
		snake2.ResetSnake();
	}

	protected override IEnumerator SpawnCoroutine()
	{
		yield return new WaitForSeconds(waitBeforeSpawn);

		// Only a phase 0 start gets the shake, the sound and the extra wait.
		if (startingPhase == 0)
		{
			StackableShake.instance.Shake(phase0SpawnShake);
			SoundPlayer.instance.PlaySound(phase0SpawnSound);
			yield return new WaitForSeconds(phase0SpawnWait);
			StartCoroutine(Phase0Coroutine());
		}
		else if (startingPhase == 1)
		{
			StartCoroutine(Phase1Coroutine());
		}
		else
		{
			StartCoroutine(Phase2Coroutine());
		}
	}

	#endregion


	#region Phases

	// ----- PHASE 0 -----

	private IEnumerator Phase0Coroutine()
	{
		snake1.StartPhase0(true);
		snake2.StartPhase0(false);
		while (!CheckPhase0End())
		{
			snake1.Phase0();
			snake2.Phase0();

			// Once both tails are inactive, startingPhase becomes 1. A later Enable and spawn then
			// resume from phase 1 with its life total, even before phase 0 itself finishes.
			if(!snake1.TailIsActive() && !snake2.TailIsActive())
            {
				startingPhase = 1;
            }

			yield return waitFixedUpdate;
		}

		yield return new WaitForSeconds(waitBeforePhase1);
		StartCoroutine(Phase1Coroutine());
	}

	private bool CheckPhase0End()
	{
		return (snake1.phase0Done && snake2.phase0Done);
	}

	// ----- PHASE 1 -----

	private IEnumerator Phase1Coroutine()
	{
		snake1.StartPhase1(true);
		snake2.StartPhase1(false);
		while (!CheckPhase1End())
		{
			snake1.Phase1();
			snake2.Phase1();

			// The same checkpoint for phase 2, reached when each snake has at most one part alive.
			if (snake1.GetAlivePartsCount() <= 1 && snake2.GetAlivePartsCount() <= 1)
			{
				startingPhase = 2;
			}

			yield return waitFixedUpdate;
		}

		yield return new WaitForSeconds(waitBeforePhase2);
		StartCoroutine(Phase2Coroutine());
	}

	private bool CheckPhase1End()
	{
		return (snake1.phase1Done && snake2.phase1Done);
	}

    // ----- PHASE 2 -----

    private IEnumerator Phase2Coroutine()
	{
		GameManager.instance.levelManager.ForceNextBlock(3, 0);
		snake1.StartPhase2(true, true);
		snake2.StartPhase2(false, false);

		bool bossDestroyed = false;
		while (!CheckPhase2End())
		{
			snake1.Phase2();
			snake2.Phase2();

			// The bossDestroyed guard makes DestroyBoss run once when both heads are inactive. The
			// loop keeps stepping the snakes until both report phase2Done.
			if (!snake1.HeadIsActive() && !snake2.HeadIsActive())
			{
				if(!bossDestroyed)
                {
					bossDestroyed = true;
					DestroyBoss(Owner.none);
                }
			}

			yield return waitFixedUpdate;
		}
	}

	private bool CheckPhase2End()
	{
		return (snake1.phase2Done && snake2.phase2Done);
	}

	#endregion
}
