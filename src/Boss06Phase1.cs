/*
 * Runs the first phase of a boss built from two mirrored part sets, partsOn and partsOff.
 * Initialize merges their renderers, effects and colliders into the base class arrays and places
 * them according to the boss's starting phase. StartPhase1 starts a cycle that restarts itself:
 * the parts move while firing, the mouth opens and the boss is vulnerable during a charge and
 * volley, then it fades out, runs a laser pattern chosen by loopCount and fades back in. OnDeath
 * stops the current cycle through the stored handle and halts the parts, lasers, mobs and
 * projectiles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Boss06Phase1 : BossPartBase
{
    [SerializeField] private Boss06Phase1Animation boss06Phase1Animation;
    [SerializeField] private Boss06Phase1LaserGroup laserGroupOn, laserGroupOff;
    [SerializeField] private Boss06MobSpawner mobSpawnerOn, mobSpawnerOff;
    [SerializeField] private Boss06Phase1Parts partsOn, partsOff;
    [SerializeField] private Vector3 startingPosition1, startingPosition2;
    [SerializeField] private float bigShootFrequency;
    [SerializeField] private float durationAfterCharge;
    [SerializeField] private float endChargeShootSpeed;
    [SerializeField] private float durationAfterLasers;
    [SerializeField] private SoundData appearSound, disappearSound;
    [SerializeField] private SoundData chargeShoot;
    /// <summary>
    /// Set by FromPhase0 and cleared by SpawnCoroutine, so the slide-in is skipped only on the
    /// first spawn after arriving from phase 0.
    /// </summary>
    private bool fromPhase0 = false;
    /// <summary>
    /// Each cycle reassigns this when it restarts itself, so it always refers to the cycle that is
    /// running and OnDeath can stop it.
    /// </summary>
    private Coroutine phase1Coroutine = null;
    /// <summary>
    /// Counts completed cycles since Enable; it selects the laser schedule and lengthens or
    /// shortens laser timing through SetDuration.
    /// </summary>
    private int loopCount;
    /// <summary>
    /// Built once in Initialize from the serialized durations and reused on every cycle instead of
    /// being allocated each time.
    /// </summary>
    private WaitForSeconds waitAfterCharge, waitEndChargeShoot, waitAfterLasers;

    public override int Initialize(BossBase parentPoss)
    {
        #region SpriteRenderers
        // partsOn entries come first, then partsOff: with 3 and 2 renderers the array has 5
        // entries and partsOff starts at index 3. Effects and colliders use the same layout.
        int length = partsOn.spriteRenderers.Length + partsOff.spriteRenderers.Length;
        spriteRenderers = new SpriteRenderer[length];
        partsOn.spriteRenderers.CopyTo(spriteRenderers, 0);
        partsOff.spriteRenderers.CopyTo(spriteRenderers, partsOn.spriteRenderers.Length);
        #endregion
        #region DamagedFXs
        length = partsOn.damagedFXs.Length + partsOff.damagedFXs.Length;
        damagedFxs = new ParticleSystem[length];
        partsOn.damagedFXs.CopyTo(damagedFxs, 0);
        partsOff.damagedFXs.CopyTo(damagedFxs, partsOn.damagedFXs.Length);
        #endregion
        #region Colliders
        length = partsOn.colliders.Length + partsOff.colliders.Length;
        colliders2D = new Collider2D[length];
        partsOn.colliders.CopyTo(colliders2D, 0);
        partsOff.colliders.CopyTo(colliders2D, partsOn.colliders.Length);
        #endregion
        #region Waits
        waitAfterCharge = new WaitForSeconds(durationAfterCharge);
        waitEndChargeShoot = new WaitForSeconds(endChargeShootSpeed);
        waitAfterLasers = new WaitForSeconds(durationAfterLasers);
        #endregion
        boss06Phase1Animation.Initialize();
        laserGroupOn.Initialize();
        laserGroupOff.Initialize();
        mobSpawnerOn.Initialize();
        mobSpawnerOff.Initialize();
        // Both part sets start at startingPosition2, but the FromPhase0 or FromPhase1 call below
        // then overwrites the root positions to match the starting phase.
        partsOn.Initialize(startingPosition2);
        partsOff.Initialize(startingPosition2);
        if (parentPoss.startingPhase == 0)
        {
            FromPhase0();
        }
        else
        {
            FromPhase1();
        }
        // The base initialization runs only after the merged arrays are filled, and its return
        // value is passed through unchanged.
        return base.Initialize(parentPoss);
    }

    public override void ResetBossPart()
    {
        boss06Phase1Animation.ResetAnimation();
        laserGroupOn.ResetLaserGroup();
        laserGroupOff.ResetLaserGroup();
        partsOn.ResetPart();
        partsOff.ResetPart();
        mobSpawnerOn.ResetMobSpawner();
        mobSpawnerOff.ResetMobSpawner();
        // Clears the handle so OnDeath does not stop a cycle left over from before the reset.
        phase1Coroutine = null;
        // Uses the same starting-phase rule as Initialize, which restores fromPhase0 and the root
        // positions for the next spawn.
        if (boss.startingPhase == 0)
        {
            FromPhase0();
        }
        else
        {
            FromPhase1();
        }
        base.ResetBossPart();
    }

    public override void Enable(bool spawn)
    {
        // Resetting this makes a re-enabled part replay the laser schedule from the first loop.
        loopCount = 0;
        base.Enable(spawn);
    }

    private void FromPhase0()
    {
        fromPhase0 = true;
        // Coming from phase 0, the parts already sit at the spawn end point, so SpawnCoroutine has
        // no slide to perform.
        partsOn.root.localPosition = startingPosition2;
        partsOff.root.localPosition = startingPosition2;
    }

    private void FromPhase1()
    {
        fromPhase0 = false;
        // Coming from phase 1, the parts start at startingPosition1, and SpawnCoroutine slides
        // them to startingPosition2.
        partsOn.root.localPosition = startingPosition1;
        partsOff.root.localPosition = startingPosition1;
    }

    public void StartPhase1()
    {
        phase1Coroutine = StartCoroutine(Phase1Coroutine());
    }

    private IEnumerator Phase1Coroutine()
    {
        // One coin flip sends the two part sets in opposite directions.
        bool leftOrRight = Random.value < 0.5f;
        partsOn.Move(leftOrRight, 2);
        partsOff.Move(!leftOrRight, 2);
        // Weapons 0 and 1, or weapons 2 and 3, always fire as a pair.
        if (RandomUtilities.RandomBool())
        {
            bossWeaponManager.Shoot(0);
            bossWeaponManager.Shoot(1);
        }
        else
        {
            bossWeaponManager.Shoot(2);
            bossWeaponManager.Shoot(3);
        }

        mobSpawnerOn.SpawnMobs();
        mobSpawnerOff.SpawnMobs();

        float timer = 0;
        // Harder settings shorten the interval: a bigShootFrequency of 3 with a factor of 1.5
        // gives one blast every 2 seconds.
        float frequency = bigShootFrequency / GameManager.instance.difficultyFactor1;
        while (partsOn.isMoving() || partsOff.isMoving())
        {
            timer += Time.deltaTime;

            // The timer restarts after each blast, so blasts keep coming at the set interval for
            // as long as either part set is moving.
            if(timer > frequency)
            {
                // The blast index follows the players' switch state, choosing between weapon 4 and
                // weapon 5.
                if (GameManager.instance.playersSwitchManager.GetSwitchStat())
                {
                    bossWeaponManager.Blast(4);
                }
                else
                {
                    bossWeaponManager.Blast(5);
                }
                timer = 0;
            }
            yield return null;
        }
        // Stops the opening volley and any blasts before the mouth opens.
        bossWeaponManager.StopShootImmediate();

        yield return StartCoroutine(boss06Phase1Animation.OpenMouthCoroutine());
        // The boss takes damage only from the end of the open-mouth animation until
        // waitAfterCharge has passed.
        vulnerable = true;

        partsOn.Charge();
        partsOff.Charge();
        while (partsOn.isCharging() || partsOff.isCharging())
        {
            yield return null;
        }

        // Gives one volley per difficulty step plus one: a difficulty value of 2 fires 3 volleys,
        // each waiting endChargeShootSpeed.
        int shootCount = (int) MainManager.instance.difficulty + 1;
        for (int i = 0; i < shootCount; i++)
        {
            bossWeaponManager.Blast(6);
            bossWeaponManager.Blast(7);
            SoundPlayer.instance.PlaySound(chargeShoot);
            yield return waitEndChargeShoot;
        }
        yield return waitAfterCharge;

        vulnerable = false;
        yield return StartCoroutine(boss06Phase1Animation.CloseMouthCoroutine());
        // The part fades out before the lasers run, and SetInvisibleCoroutine disables its
        // colliders while it is hidden.
        yield return StartCoroutine(SetInvisibleCoroutine());

        loopCount++;

        // Both groups get the same duration, so their cannons stay in step.
        laserGroupOff.SetDuration(loopCount);
        laserGroupOn.SetDuration(loopCount);

        // Loops 1 to 4 follow a fixed build-up; loop 5 and later use random patterns only.
        if (loopCount < 5)
        {
            if (loopCount == 1)
            {
                // Both groups spawn their vertical lasers at the same time, but the cycle waits
                // only on partsOn's spawn.
                StartCoroutine(laserGroupOff.SpawnLaserVCoroutine());
                yield return StartCoroutine(laserGroupOn.SpawnLaserVCoroutine());

                // The groups fire opposite vertical cannons (On index 1, Off index 0); in loop 2
                // the indices swap and each group fires two passes.
                StartCoroutine(laserGroupOn.PatternCoroutine(1, Boss06Phase1LaserGroup.PatternType.Vertical, 1, -1));
                yield return StartCoroutine(laserGroupOff.PatternCoroutine(1, Boss06Phase1LaserGroup.PatternType.Vertical, 0, -1));
            }
            else if (loopCount == 2)
            {
                StartCoroutine(laserGroupOn.PatternCoroutine(2, Boss06Phase1LaserGroup.PatternType.Vertical, 0, -1));
                yield return StartCoroutine(laserGroupOff.PatternCoroutine(2, Boss06Phase1LaserGroup.PatternType.Vertical, 1, -1));
            }
            else if (loopCount == 3)
            {
                // Only partsOn's horizontal lasers exist in loop 3, so only that group uses the
                // Both pattern; partsOff stays vertical, and its horizontal index 0 is ignored.
                yield return StartCoroutine(laserGroupOn.SpawnLaserHCoroutine());

                StartCoroutine(laserGroupOn.PatternCoroutine(2, Boss06Phase1LaserGroup.PatternType.Both, 1, 1));
                yield return StartCoroutine(laserGroupOff.PatternCoroutine(2, Boss06Phase1LaserGroup.PatternType.Vertical, 0, 0));
            }
            else if (loopCount == 4)
            {
                // partsOff's horizontal lasers appear in loop 4, so from then on both groups can
                // use the random Both patterns.
                yield return StartCoroutine(laserGroupOff.SpawnLaserHCoroutine());

                yield return StartCoroutine(RandomPatternCoroutine());
            }
        }
        else
        {
            yield return StartCoroutine(RandomPatternCoroutine());
        }

        // The awaited coroutines may end before the other group's cannons finish, so this waits
        // until every ramp in both groups is idle.
        while (laserGroupOn.CheckIfShootingOrMoving() || laserGroupOff.CheckIfShootingOrMoving())
        {
            yield return null;
        }

        yield return waitAfterLasers;
        yield return StartCoroutine(SetVisibleCoroutine());
        // Restarts the cycle as a new coroutine and stores its handle, so OnDeath stops this cycle
        // and not an earlier one.
        phase1Coroutine = StartCoroutine(Phase1Coroutine());
    }

    /// <summary>
    /// Runs three rounds. Each round either fires complementary Both patterns or sets one group to
    /// move only while the other fires, then waits for all ramps to go idle.
    /// </summary>
    private IEnumerator RandomPatternCoroutine()
    {
        for (int i = 0; i < 3; i++)
        {
            if (Random.value < 0.5f)
            {
                int v = Random.Range(0, 2);
                int h = Random.Range(0, 2);
                StartCoroutine(laserGroupOn.PatternCoroutine(1, Boss06Phase1LaserGroup.PatternType.Both, v, h));
                // partsOff gets the opposite cannons: with v=0 and h=1 partsOn fires vertical 0
                // and horizontal 1, and partsOff fires vertical 1 and horizontal 0.
                yield return StartCoroutine(laserGroupOff.PatternCoroutine(1, Boss06Phase1LaserGroup.PatternType.Both, (1 - v), (1 - h)));

                while (laserGroupOn.CheckIfShootingOrMoving() || laserGroupOff.CheckIfShootingOrMoving())
                {
                    yield return null;
                }
            }
            else
            {
                bool switchStat = GameManager.instance.playersSwitchManager.GetSwitchStat();
                // The switch state decides which group only moves and which group fires.
                StartCoroutine(laserGroupOn.PatternCoroutine2(!switchStat));
                yield return StartCoroutine(laserGroupOff.PatternCoroutine2(switchStat));

                while (laserGroupOn.CheckIfShootingOrMoving() || laserGroupOff.CheckIfShootingOrMoving())
                {
                    yield return null;
                }
            }
        }
    }

    /// <summary>
    /// Stops the damage effects and disables the colliders before the fade, so the part cannot be
    /// hit while it fades out.
    /// </summary>
    private IEnumerator SetInvisibleCoroutine()
    {
        for (int i = 0; i < damagedFxsLength; i++)
        {
            damagedFxs[i].Stop(false);
        }

        SoundPlayer.instance.PlaySound(disappearSound);

        EnableColliders(false);

        int length = spriteRenderers.Length;
        Color cStart = new Color(0, 0, 0, 1), cEnd = new Color(0, 1, 0, 0);
        // The fade lasts about one second of frame time. Because each step yields before setting
        // the colour, the first visible colour is cStart, and the colour is set to cEnd after the
        // loop because t stops just short of 1.
        for (float t = 0; t < 1; t += Time.deltaTime)
        {
            yield return null;
           
            Color c = Color.Lerp(cStart, cEnd, t);
            SetSpriteRenderersColor(c);
        }
        SetSpriteRenderersColor(cEnd);
    }

    private IEnumerator SetVisibleCoroutine()
    {
        for (int i = 0; i < damagedFxsLength; i++)
        {
            damagedFxs[i].Play(false);
        }

        SoundPlayer.instance.PlaySound(appearSound);

        // The roots are moved back to the spawn end point while still invisible, so the part
        // reappears in a known position.
        partsOn.root.localPosition = startingPosition2;
        partsOff.root.localPosition = startingPosition2;

        int length = spriteRenderers.Length;
        Color cStart = new Color(0, 1, 0, 0), cEnd = new Color(0, 0, 0, 1);
        for (float t = 0; t < 1; t += Time.deltaTime)
        {
            yield return null;

            Color c = Color.Lerp(cStart, cEnd, t);
            SetSpriteRenderersColor(c);
        }
        SetSpriteRenderersColor(cEnd);

        // The colliders are enabled only after the fade-in finishes, which keeps the part
        // untouchable until it is fully visible.
        EnableColliders(true);
    }

    protected override IEnumerator SpawnCoroutine()
    {
        // Stays true through the slide and the spawn animation.
        spawning = true;

        if (fromPhase0)
        {
            fromPhase0 = false;
            //Do nothing, because the animation literaly moves only the position
        }
        else
        {
            // Slides over about 3 seconds of fixed steps with a smoothstep ease: at t=0.25 the
            // factor is 0.0625*2.5=0.156, and at t=0.5 it is 0.5.
            for(float t = 0; t < 1; t += Time.fixedDeltaTime / 3f)
            {
                float f = t * t * (3f - 2f * t);
                Vector3 newPos = Vector3.LerpUnclamped(startingPosition1, startingPosition2, f);
                partsOn.root.localPosition = newPos;
                partsOff.root.localPosition = newPos;
                yield return boss.waitFixedUpdate;
            }
            partsOn.root.localPosition = startingPosition2;
            partsOff.root.localPosition = startingPosition2;
        }
        
        yield return StartCoroutine(boss06Phase1Animation.SpawnCoroutine());

        spawning = false;
    }

    protected override void OnDeath()
    {
        // Drops collectables from the core of the part set that matches the players' current
        // switch state.
        if (GameManager.instance.playersSwitchManager.GetSwitchStat())
        {
            GameManager.instance.dropManager.SpawnCollectables(partsOn.coreDestructionTransform.position, collectableDropData);
        }
        else
        {
            GameManager.instance.dropManager.SpawnCollectables(partsOff.coreDestructionTransform.position, collectableDropData);
        }

        // The handle is null if StartPhase1 never ran or after a reset.
        if (phase1Coroutine != null)
        {
            StopCoroutine(phase1Coroutine);
        }

        partsOn.StopMove();
        partsOff.StopMove();
        partsOn.StopCharge();
        partsOff.StopCharge();

        laserGroupOn.DeactivateLasers();
        laserGroupOff.DeactivateLasers();

        // Clears the spawned mobs and all projectiles, so nothing from this phase stays on screen.
        GameManager.instance.DestroyAllMobs();
        GameManager.instance.DestroyAllProjectiles();
    }

    protected override IEnumerator DestroyCoroutine(Owner owner)
    {
        // Marks the part inactive and dying before OnDeath and the destruction effects run.
        isActive = false;

        dying = true;

        OnDeath();

        if (bossWeaponManager != null)
        {
            bossWeaponManager.StopShootImmediate();
        }

        for (int i = 0; i < damagedFxsLength; i++)
        {
            damagedFxs[i].Stop(false);
        }

        EnableColliders(false);

        // Moving to the center runs alongside the destruction effects and is not awaited.
        StartCoroutine(GoBackToCenterCoroutine());
        // The destruction effects for both part sets run at the same time. Only partsOff's call
        // receives overClockBonus and true, and only that call is awaited before the object is
        // deactivated.
        StartCoroutine(boss.PlayDestructionDataCoroutine(bossDestructionDatas, partsOn.coreDestructionTransform, partsOn.spriteRenderers, 0, owner, false));
        yield return StartCoroutine(boss.PlayDestructionDataCoroutine(bossDestructionDatas, partsOff.coreDestructionTransform, partsOff.spriteRenderers, overClockBonus, owner, true));
        dying = false;

        // Deactivating the GameObject also stops the centering coroutine if it is still running.
        gameObject.SetActive(false);
    }


    protected IEnumerator GoBackToCenterCoroutine()
    {
        Vector3 target1 = partsOn.root.localPosition;
        Vector3 target2 = partsOff.root.localPosition;
        Vector3 endPosition = boss.GetStartPosition();

        // Eases both part sets from their current positions to the boss start position over about
        // 5 seconds of fixed steps, using the same smoothstep as the spawn slide, then snaps them
        // to the exact end position.
        for (float t = 0; t < 1; t += Time.fixedDeltaTime / 5)
        {
            float f = t * t * (3f - 2f * t);
            partsOn.root.localPosition = Vector3.LerpUnclamped(target1, endPosition, f);
            partsOff.root.localPosition = Vector3.LerpUnclamped(target2, endPosition, f);
            yield return boss.waitFixedUpdate;
        }

        partsOn.root.localPosition = endPosition;
        partsOff.root.localPosition = endPosition;
    }


}
