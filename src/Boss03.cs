/*
 * Runs a three-phase boss fight. In phase 0 the core carries a stack of cargo groups that must be
 * destroyed one at a time. In phase 1 the core's back section is the target, and in phase 2 the
 * core itself. Initialize adds up the life of every part, and Enable restores life according to
 * startingPhase. SpawnCoroutine places the core and starts the matching phase coroutine, and each
 * phase starts the next one when its part stops being active. Every loop steps the core once per
 * fixed update, and FollowBoss tunes the level scroll speed to keep the core near a target height.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Boss03 : BossBase
{
    [HeaderAttribute("Referencies")]
    //Boss Referencies
    [SerializeField]
    private Boss03Core core;
    [SerializeField]
    private Boss03CoreBack coreBack;
    [SerializeField]
    private GameObject cargosGameObject;
    [SerializeField]
    private Boss03CargoGroup[] cargoGroups;



    [Space]
    [HeaderAttribute("Phase 0")]
    //Phase 0 vars : Mainly spawn cargos to kill because at y = materialisation position, the level speed will go from fast to slow
    [SerializeField]
    private float beginPositionPhase0;
    [SerializeField]
    private float phase0LevelSpeed;
    [SerializeField]
    private float phase0CatchingLevelSpeed;
    [SerializeField]
    private StackableShakeData spawnShake;
    private int phase0Life;

    [Space]
    [HeaderAttribute("Phase 1")]
    [SerializeField]
    protected Vector3 phase1StartPosition;
    [SerializeField]
    private float phase1CoreSpeed;
    private int phase1Life;

    [Space]
    [HeaderAttribute("Phase 2")]
    [SerializeField]
    protected Vector3 phase2StartPosition;
    [SerializeField]
    private float phase2CoreSpeed;
    private int phase2Life;

    [Space]
    [HeaderAttribute("Audio")]
    [SerializeField]
    private SoundData engine01Sound;
    [SerializeField]
    private SoundData engine02Sound;
    [SerializeField]
    private SoundData engine03Sound;

    //Other
    private bool canShoot;
    /// <summary>
    /// Holds only the groups whose Initialize returned a positive life, in cargoGroups order. Index
    /// 0 sits highest, and each later group sits 2.5 units lower.
    /// </summary>
    private List<Boss03CargoGroup> currentCargoGroups = new List<Boss03CargoGroup>();

    //Main methods
    public override void Initialize()
    {
        base.Initialize();
        totalLife = 0;


        /* ----- Phase 0 ----- */
        phase2Life = core.Initialize(this);
        phase1Life = coreBack.Initialize(this);

        phase0Life = 0;
        // Groups below the required difficulty return -1 and are skipped. Kept groups are stacked
        // downward, so three kept groups sit at local y 0, -2.5 and -5. Every group, kept or not,
        // is hidden until SpawnCoroutine enables the kept ones.
        float _cargoGroupPreSetposition = 0;
        for (int i = 0; i < cargoGroups.Length; i++)
        {
            int _cargoGroupLife = cargoGroups[i].Initialize(this);
            if (_cargoGroupLife > 0)
            {
                currentCargoGroups.Add(cargoGroups[i]);
                phase0Life += _cargoGroupLife;
                cargoGroups[i].SetPosition(_cargoGroupPreSetposition);
                _cargoGroupPreSetposition -= 2.5f;
            }
            cargoGroups[i].gameObject.SetActive(false);
        }

        totalLife = phase0Life + phase1Life + phase2Life;

        //Set up constant parrent
        cargosGameObject.transform.SetParent(core.trsf);

        // Raises the spawn stopping height by the height of the stack. With 3 kept groups and a
        // serialized value of 10, the spawn loop runs until the core rises above y 17.5.
        beginPositionPhase0 += currentCargoGroups.Count * 2.5f;
    }

    public override void Enable()
    {
        base.Enable();
		
		// Starting at phase 1 leaves out cargo life, and starting at phase 2 also leaves out the
		// back section, which is hidden.
		if(startingPhase == 0)
			currentLife = phase0Life + phase1Life + phase2Life;
		else if(startingPhase == 1)
			currentLife = phase1Life + phase2Life;
		else
		{
			currentLife = phase2Life;
			coreBack.gameObject.SetActive(false);
		}
		UpdateBossLifeGauge(0);

        canShoot = false;
        // ResetBoss sets this multiplier back to 1.
        GameManager.instance.levelManager.ChangePlayerSpeedFactorMultiplier(0, 1);
    }

    public override void ResetBoss()
    {
        base.ResetBoss();
        core.ResetBossPart();
        coreBack.ResetBossPart();
        for (int i = 0; i < currentCargoGroups.Count; i++)
        {
            currentCargoGroups[i].Reset();
        }
        GameManager.instance.levelManager.ChangePlayerSpeedFactorMultiplier(1, 1);
        MainManager.instance.soundManager.dynamicMusicPlayer.CrossFade(2, 0);
    }

    //Corutine
    protected override IEnumerator SpawnCoroutine()
    {
        // Phase 0 start: the core and back section appear together with every kept cargo group.
        if (startingPhase == 0)
        {
            core.trsf.localPosition = startPosition;
            core.Enable(false);
            coreBack.Enable(false);

            for (int i = 0; i < currentCargoGroups.Count; i++)
                currentCargoGroups[i].Enable();

            yield return new WaitForSeconds(waitBeforeSpawn);

            //Spawn and go toward begin position
            core.Spawn();
            coreBack.Spawn();

            // With velocity easing toward 6, the core climbs while 6 is above the level speed,
            // because DoFixedUpdate adds velocity minus level speed.
            core.targetVelocity = 6;

           SoundPlayer.instance.PlaySound(engine01Sound);

            StackableShake.instance.Shake(spawnShake);

            // CheckPosition is true while the core's y is at or below the target, so this loop
            // runs until the core passes above beginPositionPhase0.
            while (core.CheckPosition(beginPositionPhase0))
            {
                core.DoFixedUpdate();
                yield return waitFixedUpdate;
            }

            StartCoroutine(Phase0Coroutine());
        }

        else if (startingPhase == 1)
        {
            core.trsf.localPosition = phase1StartPosition;
            core.Enable(false);
            coreBack.Enable(false);

            yield return new WaitForSeconds(waitBeforeSpawn);

            //Spawn and go toward begin position
            core.Spawn();
            coreBack.Spawn();

            StartCoroutine(Phase1Coroutine());
        }

        else
        {
            // Phase 2 start: the back section is neither enabled nor spawned, which matches Enable
            // hiding it.
            MainManager.instance.soundManager.dynamicMusicPlayer.CrossFade(2, 1);
            core.trsf.localPosition = phase2StartPosition;
            core.Enable(false);

            yield return new WaitForSeconds(waitBeforeSpawn);

            //Spawn and go toward begin position
            core.Spawn();

            StartCoroutine(Phase2Coroutine());
        }
    }

    private IEnumerator Phase0Coroutine()
    {
        //Kill mobs by getting count down slowly getting by the player
        GameManager.instance.levelManager.ChangeTargetSpeed(phase0LevelSpeed, 2);
        // Once the level speed settles at the same value, velocity minus level speed is zero and
        // the core holds its height.
        core.targetVelocity = phase0LevelSpeed;

        int currentCargoGroupsCount = currentCargoGroups.Count;
        bool musicChanged = false;
        // Groups are cleared from the lowest (last index) up to the highest.
        for (int i = currentCargoGroupsCount - 1; i >= 0; i--)
        {
            // The timer starts at 0, so the first vulnerable cargo is picked on the first step.
            // After that a new pick is made every 3 seconds of fixed time.
            float _timer = 0;
            while (!currentCargoGroups[i].isFinished)
            {
                //change groupstat to make it more dynamic
                _timer -= Time.fixedDeltaTime;
                if (_timer <= 0)
                {
                    currentCargoGroups[i].SetGroupStat();
                    _timer = 3;
                }

                core.DoFixedUpdate();
                yield return waitFixedUpdate;
            }

            if (i > 0)
            {
                // Scrolling faster than the core's phase0LevelSpeed makes its net motion negative.
                // The core and stack then sink until the next group reaches world y 7.5.
                GameManager.instance.levelManager.ChangeTargetSpeed(phase0CatchingLevelSpeed, 0.5f);
                while (!currentCargoGroups[i - 1].CheckPosition())
                {
                    core.DoFixedUpdate();
                    yield return waitFixedUpdate;
                }
                GameManager.instance.levelManager.ChangeTargetSpeed(phase0LevelSpeed, 0.5f);

                // i is the number of groups still left. With 6 groups, finishing i = 3 gives 0.5,
                // which does not cross, and finishing i = 2 gives 0.33, which triggers the
                // crossfade once.
                if (!musicChanged && ((float)i / currentCargoGroupsCount < 0.5f))
                {
                    musicChanged = true;
                    MainManager.instance.soundManager.dynamicMusicPlayer.CrossFade(2, 1);
                }
            }
        }

        // From here on, a later Enable restores only phase 1 and 2 life, and SpawnCoroutine
        // restarts at phase 1.
        startingPhase = 1;
        GameManager.instance.levelManager.ForceNextBlock(2, 0);
        GameManager.instance.levelManager.ChangeTargetSpeed(phase0CatchingLevelSpeed, 2);
        MainManager.instance.soundManager.dynamicMusicPlayer.CrossFade(2, 0);
        // The level still scrolls at catch-up speed, so the core sinks until it is at or below
        // phase1StartPosition.y.
        while (!core.CheckPosition(phase1StartPosition.y))
        {
            core.DoFixedUpdate();
            yield return waitFixedUpdate;
        }

        StartCoroutine(Phase1Coroutine());
    }

    private IEnumerator Phase1Coroutine()
    {
        //Advance until speed is really high
        core.targetVelocity = phase1CoreSpeed;
        Vector2 _speed = new Vector2(0, phase1CoreSpeed);
        // The reactor starts only after the back section finishes spawning.
        coreBack.StartCoroutine(coreBack.StartReactorCoroutine());
        SoundPlayer.instance.PlaySound(engine02Sound);

        // Each tick fires weapons 0 to 3 together.
        int[] _weaponIndexs = {0, 1, 2, 3};

        // Held back during the boss intro UI.
        while (InGameUIManager.instance.IsInBossStartCoroutine() || startingPhase == 0)
        {
            coreBack.reactor.UpdateReactor(_speed);
            FollowBoss(phase1CoreSpeed, phase1StartPosition.y);
            core.DoFixedUpdate();
            yield return waitFixedUpdate;
        }
        // The back section becomes vulnerable only after the intro gate, so it takes no damage
        // before that.
        coreBack.vulnerable = true;

        GameManager.instance.stopMobSpawners = false;
        StartCoroutine(DelayBeforeShootCoroutine(3));

        bool musicChanged = false;
        while (coreBack.isActive)
        {
            if(canShoot)
            {
                coreBack.bossWeaponManager.LookTowardPlayer(coreBack.switchStat);
                coreBack.bossWeaponManager.Shoot(_weaponIndexs);
            }

            coreBack.reactor.UpdateReactor(_speed);
            FollowBoss(phase1CoreSpeed, phase1StartPosition.y);
            core.DoFixedUpdate();

            // The music changes once, the first time the back section drops below half life.
            if (!musicChanged && coreBack.GetCurrentLifeRatio() < 0.5f)
            {
                musicChanged = true;
                MainManager.instance.soundManager.dynamicMusicPlayer.CrossFade(2, 1);
            }

            yield return waitFixedUpdate;
        }
        // Mobs, projectiles and spawners are cleared before the death sequence, so nothing else is
        // left on screen during it.
        coreBack.reactor.Stop();
        canShoot = false;

        GameManager.instance.DestroyAllMobs();

        GameManager.instance.DestroyAllProjectiles();
        GameManager.instance.stopMobSpawners = true;

        // Keeps the core moving and following while the back section's death plays out.
        while (coreBack.dying)
        {
            FollowBoss(phase1CoreSpeed, phase1StartPosition.y);
            core.DoFixedUpdate();
            yield return waitFixedUpdate;
        }

        // Makes later restarts begin at phase 2.
        startingPhase = 2;
        GameManager.instance.levelManager.ForceNextBlock(4, 0);

        StartCoroutine(Phase2Coroutine());
    }

    private IEnumerator Phase2Coroutine()
    {
        //Go toward phase 2 position
        core.targetVelocity = phase2CoreSpeed;
        Vector2 _speed = new Vector2(0, phase2CoreSpeed);
        core.StartCoroutine(core.StartReactorCoroutine());
        SoundPlayer.instance.PlaySound(engine03Sound);

        // A single entry, which defaults to weapon index 0.
        int[] _weaponIndexs = new int[1];

        // Same gate as in phase 1.
        while (InGameUIManager.instance.IsInBossStartCoroutine() || startingPhase == 1)
        {
            core.reactor.UpdateReactor(_speed);
            FollowBoss(phase2CoreSpeed, phase2StartPosition.y);
            core.DoFixedUpdate();
            yield return waitFixedUpdate;
        }
        core.vulnerable = true;

        GameManager.instance.stopMobSpawners = false;
        StartCoroutine(DelayBeforeShootCoroutine(3));
        
        while (core.isActive)
        {
            if(canShoot)
            {
                core.bossWeaponManager.LookTowardPlayer(core.switchStat);
                core.bossWeaponManager.Shoot(_weaponIndexs);
            }

            core.reactor.UpdateReactor(_speed);
            FollowBoss(phase2CoreSpeed, phase2StartPosition.y);
            core.DoFixedUpdate();
            yield return waitFixedUpdate;
        }
        core.reactor.Stop();
        canShoot = false;

        // The boss is destroyed before the core's dying state ends. The loop below only keeps the
        // core moving during that sequence.
        DestroyBoss(Owner.none);

        GameManager.instance.levelManager.ForceNextBlock(6, 0);

        while (core.dying)
        {
            FollowBoss(phase2CoreSpeed, phase2StartPosition.y);
            core.DoFixedUpdate();
            yield return waitFixedUpdate;
        }
    }

    /// <summary>
    /// Keeps the core near bossPosition by scrolling 0.5 slower or faster than the core's speed.
    /// With bossSpeed 10 and the core at or below the target, the level aims for 9.5, giving the
    /// core a net climb of 0.5 units per second. Once the core is above the target, the level aims
    /// for 10.5 and the core sinks.
    /// </summary>
    private void FollowBoss(float bossSpeed, float bossPosition)
    {
        if (core.CheckPosition(bossPosition))
        {
            GameManager.instance.levelManager.ChangeTargetSpeed(bossSpeed - 0.5f, 2);
        }
        else
        {
            GameManager.instance.levelManager.ChangeTargetSpeed(bossSpeed + 0.5f, 2);
        }
    }

    /// <summary>
    /// Runs on its own coroutine so the phase loop keeps stepping during the delay. Each phase
    /// clears canShoot again when it ends.
    /// </summary>
    private IEnumerator DelayBeforeShootCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
        canShoot = true;
    }
}
