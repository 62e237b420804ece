/*
 * Runs a three-phase boss as chained coroutines. Each coroutine waits on its phase object's
 * spawning, isActive and dying flags before starting the next. Initialize sums the life of the
 * three phases. Enable sets current life from startingPhase, counting only that phase and the
 * later ones. The coroutines raise startingPhase as each later phase begins.
 */
using System.Collections;
using UnityEngine;

public class Boss06 : BossBase
{
	public override void Initialize()
	{
		base.Initialize();
		this.phase0Life = this.phase0.Initialize(this);
		this.phase1Life = this.phase1.Initialize(this);
		this.phase2Life = this.phase2.Initialize(this);
		this.totalLife = this.phase0Life + this.phase1Life + this.phase2Life;
		// The phase 2 object stays hidden until Phase2Coroutine begins.
		this.phase2GameObject.SetActive(false);
	}

	public override void Enable()
	{
		base.Enable();
		if (this.startingPhase == 0)
		{
			// With lives of 100, 150 and 200, startingPhase 1 gives 350 and startingPhase 2 gives
			// 200.
			this.currentLife = this.totalLife;
		}
		else if (this.startingPhase == 1)
		{
			this.currentLife = this.phase1Life + this.phase2Life;
		}
		else
		{
			this.currentLife = this.phase2Life;
		}
		base.UpdateBossLifeGauge(0);
	}

	public override void ResetBoss()
	{
		base.ResetBoss();
		this.phase0.ResetBossPart();
		this.phase1.ResetBossPart();
		this.phase2.ResetBossPart();
	}

	public override void DestroyBoss(Owner owner)
	{
		base.DestroyBoss(owner);
		SteamAchievementUnlocker.instance.UnlockEndGameAchievements();
	}

	public override void PlayVictoryMusic()
	{
		MainManager.instance.soundManager.ChangeMusic(null, null, 4f, 0f);
	}

	protected override IEnumerator SpawnCoroutine()
	{
		yield return new WaitForSeconds(this.waitBeforeSpawn);
		if (this.startingPhase == 0)
		{
			base.StartCoroutine(this.Phase0Coroutine());
		}
		else if (this.startingPhase == 1)
		{
			base.StartCoroutine(this.Phase1Coroutine());
		}
		else
		{
			base.StartCoroutine(this.Phase2Coroutine());
		}
		yield break;
	}

	private IEnumerator Phase0Coroutine()
	{
		this.phase0.Enable(true);
		while (this.phase0.spawning)
		{
			yield return null;
		}
		this.phase0.StartPhase0();
		while (this.phase0.isActive)
		{
			yield return null;
		}
		base.StartCoroutine(this.Phase1Coroutine());
		yield break;
	}

	private IEnumerator Phase1Coroutine()
	{
		this.startingPhase = 1;
		// Phase 1 is enabled without spawning and with colliders on. Its spawn waits until phase 0
		// has finished dying.
		this.phase1.Enable(false);
		this.phase1.EnableColliders(true);
		while (this.phase0.dying)
		{
			yield return null;
		}
		this.phase1.Spawn();
		while (this.phase1.spawning)
		{
			yield return null;
		}
		this.phase1.StartPhase1();
		while (this.phase1.isActive)
		{
			yield return null;
		}
		this.bossManager.ChangeMusic(1);
		base.StartCoroutine(this.Phase2Coroutine());
		yield break;
	}

	private IEnumerator Phase2Coroutine()
	{
		this.phase2GameObject.SetActive(true);
		// Starting straight at phase 2 passes 6 to ChangeBackground and skips waiting for phase 1
		// to finish dying. Arriving from phase 1 passes 10 and waits.
		if (this.startingPhase == 2)
		{
			GameManager.instance.levelManager.levelBackgroundChanger.ChangeBackground(false, 6f);
		}
		else
		{
			GameManager.instance.levelManager.levelBackgroundChanger.ChangeBackground(false, 10f);
			this.startingPhase = 2;
			while (this.phase1.dying)
			{
				yield return null;
			}
		}
		this.phase2.Enable(true);
		while (this.phase2.spawning)
		{
			yield return null;
		}
		// Phase 2 becomes vulnerable once it has spawned, and StartPhase2 runs one second later
		// only if it is still active.
		this.phase2.vulnerable = true;
		yield return new WaitForSeconds(1f);
		if (this.phase2.isActive)
		{
			this.phase2.StartPhase2();
		}
		while (this.phase2.isActive)
		{
			yield return null;
		}
		// The whole boss is destroyed once the last phase is no longer active.
		this.DestroyBoss(Owner.none);
		yield break;
	}

	[SerializeField]
	private Boss06Phase0 phase0;

	[SerializeField]
	private Boss06Phase1 phase1;

	[SerializeField]
	private Boss06Phase2 phase2;

	[SerializeField]
	private GameObject phase2GameObject;

	private int phase0Life;

	private int phase1Life;

	private int phase2Life;
}
