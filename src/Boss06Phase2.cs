/*
 * The second boss phase is a part that jumps between cells of two grids, one per switch side, and
 * drops grid patterns. Only overclock hits while vulnerable damage it, and each accepted hit stuns
 * it. StartPhase2 starts a loop. The loop waits a delay that pauses during stuns and shortens as
 * life drops. It may charge a life-dependent pattern, waits out any stun, then calls Switch.
 * SwitchCoroutine fades out, spawns mobs, teleports to a random cell of the other grid and damages
 * anything overlapping there before fading back in. Update decays the stun sound volume and eases
 * a global shader overclock value. On death the loops stop, mobs, projectiles and cells are
 * cleared, and the part glides to the centre and rescales.
 */
using System;
using System.Collections;
using UnityEngine;

public class Boss06Phase2 : BossPartBase
{
    [Space]
    [Header("Referencies")]
    [SerializeField] private Boss06Phase2GridManager gridManagerOn;
    [SerializeField] private Boss06Phase2GridManager gridManagerOff;

    [SerializeField] private Boss06MobSpawner mobSpawnerOn;
    [SerializeField] private Boss06MobSpawner mobSpawnerOff;

    [SerializeField] private Boss06GridPatternData[] patternDatas;

    [SerializeField] private Boss06Phase2GridManager.int2[] teleportRandomCells;

    [SerializeField] private BaseWeapon stunWeapon;
    [SerializeField] private Transform stunCannonTransfrom;

    [Space]
    [Header("Gameplay")]
    [SerializeField] private float teleportDelayBase;
    [SerializeField] private float teleportDelayIncrease;
    [SerializeField] private float stunDuration;
    [SerializeField] private float chargedPatternDuration;
    [SerializeField] private float secondaryPatternLifeRatio1;
    [SerializeField] private float secondaryPatternLifeRatio2;
    [SerializeField] private float secondaryPatternLifeRatio3;
    [SerializeField] private LayerMask teleportHitLayerMask;

    [Space]
    [Header("Destruction")]
    [SerializeField] private float goBackToCenterDuration;
    [SerializeField] private Vector3 destructionScale;
    [SerializeField] private float destructionScaleWait;
    [SerializeField] private float destructionScaleDuration;

    [Space]
    [Header("FXs & Shakes")]
    [SerializeField] private ParticleSystemController patternChargeFX;
    [SerializeField] private ParticleSystemController patternActivationFX;
    [SerializeField] private ParticleSystemController stunnedFX;
    [SerializeField] private ParticleSystemController destroyedFX;
    [SerializeField] private StackableShakeData activatePatternShake;

    [Space]
    [Header("Audio")]
    [SerializeField] private SoundData patternChargeSound;
    [SerializeField] private SoundData patternActivationSound;
    [SerializeField] private SoundData stunSound;
    [SerializeField] private float stunSoundVolumeIncrease;
    [SerializeField] private float stunSoundVolumeDecrease;
    [SerializeField] private SoundData glitchLoopSound;

    /// <summary>
    /// Fixed buffer for the teleport overlap query. At most 8 colliders are reported per teleport.
    /// </summary>
    private Collider2D[] teleportHiResults = new Collider2D[8];

    /// <summary>
    /// -1 marks that no sound is tracked.
    /// </summary>
    private int stunSoundID = -1;
    private int glitchLoopSoundID = -1;

    private Coroutine phase2Coroutine = null;
    private Coroutine stunCoroutine = null;
    private Coroutine shootStunCoroutine = null;
    private Coroutine activatePatternCoroutine = null;

    private WaitForSeconds chargePatternWait;

    private bool hasBeenHit = false;

    /// <summary>
    /// Cycles 0 to 3 over stunCannonRotations.
    /// </summary>
    private int stunCannonAngleIndex = 0;
    private Quaternion[] stunCannonRotations;
    /// <summary>
    /// Index of the previous teleport cell, passed as the excluded value when the next cell is
    /// drawn.
    /// </summary>
    private int lastCellIndex;

    private float stunSoundVolume = 0;

    private PlayersManager playersManager;
    private float overClockValue;
    private float stunTimer;

    public override int Initialize(BossBase parentPoss)
    {
        gridManagerOn.Initialize();
        gridManagerOff.Initialize();

        mobSpawnerOn.Initialize();
        mobSpawnerOff.Initialize();

        playersManager = GameManager.instance.playersManager;

        chargePatternWait = new WaitForSeconds(chargedPatternDuration);

        // Sets up the inherited BossPartBase state here: transform, owning boss, difficulty-scaled
        // life, damaged-FX emission caches, destruction data and the weapon manager.
        trsf = transform;
        boss = parentPoss;

        if (bossDestructionTransform == null)
        {
            bossDestructionTransform = trsf;
        }

        overClockBonus = 0;

        startLife = boss.SetLifeAccordingToDifficulty(life, changeLifeWithPlayersCount);

        damagedFxsLength = damagedFxs.Length;

        if (damagedFxsLength > 0)
        {
            // Arrays are allocated only when there are damaged FX, and the loop below does not run
            // otherwise.
            damagedFxsEmissionModules = new ParticleSystem.EmissionModule[damagedFxsLength];
            damagedFxsEmissionRates = new float[damagedFxsLength];
        }

        for (int i = 0; i < damagedFxsLength; i++)
        {
            damagedFxsEmissionModules[i] = damagedFxs[i].emission;
            // Caches each system's original constant emission rate. The systems are kept stopped
            // until damage.
            damagedFxsEmissionRates[i] = damagedFxs[i].emission.rateOverTime.constant;

            damagedFxs[i].Stop(false);
        }

        for (int i = 0; i < bossDestructionDatas.Length; i++)
        {
            bossDestructionDatas[i].Setup();
        }

        if (bossWeaponManager != null)
        {
            bossWeaponManager.Initialize();
        }

        // Angles of 0, 6, 12 and 6 degrees about Z, so successive stun blasts sweep 0, 6, 12, 6, 0
        // and back and forth.
        stunCannonRotations = new Quaternion[4];

        stunCannonRotations[0] = new Quaternion(0, 0, 0, 1);
        stunCannonRotations[1] = Quaternion.Euler(0, 0, 6);
        stunCannonRotations[2] = Quaternion.Euler(0, 0, 12);
        stunCannonRotations[3] = stunCannonRotations[1];

        waitHit = new WaitForSeconds(0.128f);

        gameObject.SetActive(false);

        return startLife;
    }

    public override void Enable(bool spawn)
    {
        gridManagerOn.Enable();
        gridManagerOff.Enable();

        hasBeenHit = false;
        // A random starting value, so the first teleport also excludes one cell.
        lastCellIndex = UnityEngine.Random.Range(0, teleportRandomCells.Length);

        overClockValue = 0;
        stunTimer = 0;

        // When the players' switch state is false, the start position is shifted by the boss's
        // switch offset on x only.
        if (!GameManager.instance.playersSwitchManager.GetSwitchStat())
        {
            var position = boss.GetStartPosition();
            position.x += boss.switchoffset.x;

            trsf.localPosition = position;
        }
        else
        {
            trsf.localPosition = boss.GetStartPosition();
        }

        //start sound
        stunSoundID = SoundPlayer.instance.PlaySound(stunSound);
        // The stun sound starts silent at the low end of its pitch range. Hits raise its volume
        // and Update lets it decay.
        SoundPlayer.instance.SetAudioVolumeAndPitch(stunSoundID, 0, stunSound.pitch.x);

        base.Enable(spawn);
    }

    public override void ResetBossPart()
    {
        mobSpawnerOn.ResetMobSpawner();
        mobSpawnerOff.ResetMobSpawner();

        gridManagerOn.ResetGrid();
        gridManagerOff.ResetGrid();

        phase2Coroutine = null;
        stunCoroutine = null;
        shootStunCoroutine = null;
        activatePatternCoroutine = null;

        // Restores the scale that DestroyCoroutine tweens to destructionScale.
        trsf.localScale = new Vector3(1, 1, 1);

        base.ResetBossPart();
    }

    protected override bool CheckHit(HitType hitType)
    {
        // Only overclock hits (single or AoE) get through while vulnerable. Shot hits play the
        // invulnerable sound and are rejected.
        if ((!vulnerable || (hitType != HitType.AoeOverClock && hitType != HitType.OverClock)))
        {
            // Shot hits get audible invulnerable feedback, while other rejected hit types are
            // dropped silently.
            if (hitType == HitType.Shot)
            {
                SoundPlayer.instance.PlaySound(hitInvulnerableSound);
            }

            return false;
        }

        if (!isActive)
        {
            return false;
        }

        return true;
    }

    public override void Hit(int damages, HitType hitType, Owner owner)
    {
        if (!CheckHit(hitType))
        {
            return;
        }

        // The ratio is read before ApplyHit, so the color and pitch reflect life before this hit.
        // Blue tracks remaining life, and pitch moves from pitch.x at full life toward pitch.y at
        // zero.
        float lifeRate = GetCurrentLifeRatio();

        SetSpriteRenderersColor(new Color(currentSpritesColor.r, currentSpritesColor.g, lifeRate, currentSpritesColor.a));

        float pitch = Mathf.Lerp(stunSound.pitch.y, stunSound.pitch.x, lifeRate);
        SoundPlayer.instance.SetAudioPitch(stunSoundID, pitch);

        // The volume bump scales with damage capped at remaining life. With an increase of 0.1, 5
        // damage and 3 life left, the volume rises by 0.3. Update clamps it to the sound's
        // configured volume.
        stunSoundVolume += stunSoundVolumeIncrease * Mathf.Clamp(damages, 0, currentLife);

        // A hit cancels a pattern that is still charging.
        StopPatternActivation();

        // Each hit restarts the stun timer, extending the stun. At most one StunCoroutine and one
        // ShootStunCoroutine run at a time, because their handles are checked first.
        stunTimer = stunDuration;

        if (stunCoroutine == null)
        {
            stunCoroutine = StartCoroutine(StunCoroutine());
        }

        if (shootStunCoroutine == null)
        {
            shootStunCoroutine = StartCoroutine(ShootStunCoroutine());
        }

        ApplyHit(damages, hitType, owner);
    }

    private void Update()
    {
        if (!isActive || spawning)
        {
            return;
        }

        // The stun sound volume decays linearly every frame and stays within 0 and the sound's
        // configured volume.
        stunSoundVolume -= stunSoundVolumeDecrease * Time.deltaTime;
        stunSoundVolume = Mathf.Clamp(stunSoundVolume, 0, stunSound.volume);
        SoundPlayer.instance.SetAudioVolume(stunSoundID, stunSoundVolume);

        // overClockValue ramps toward 1 over about one second while the players' overclock is
        // active and falls back otherwise. An overshoot on either side is corrected on the next
        // frame. The value drives a global shader property.
        if (playersManager.GetOverClockStatIsActive())
        {
            //player overclock
            if (overClockValue < 1)
            {
                overClockValue += Time.deltaTime;
            }
            else
            {
                overClockValue = 1;
            }
        }
        else if (overClockValue > 0)
        {
            overClockValue -= Time.deltaTime;
        }
        else
        {
            overClockValue = 0;
        }

        Shader.SetGlobalFloat(LevelBackgroundChanger.overClockBackgroundID, overClockValue);
    }

    public void StartPhase2()
    {
        phase2Coroutine = StartCoroutine(Phase2Coroutine());
    }

    private IEnumerator Phase2Coroutine()
    {
        float value = 0;

        // lifeRatio is the fraction of life lost. With startLife 100, currentLife 40, increase 2,
        // difficultyFactor2 1 and base 3, the delay is 3 / (0.6 × 2 + 1) ≈ 1.36 s. At full life it
        // is 3 / 1 = 3 s.
        float lifeRatio = 1 - ((float)currentLife / (float)startLife);

        lifeRatio *= teleportDelayIncrease;

        float delay = teleportDelayBase / (lifeRatio + GameManager.instance.difficultyFactor2);

        while (value < delay)
        {
            // The delay timer is frozen while stunned.
            if (stunCoroutine == null)
            {
                value += Time.deltaTime;
            }

            yield return null;
        }

        // The life ratios are checked from ratio3 to ratio1 and the first match wins. The middle
        // branch picks pattern 1 or 2, because the int Random.Range excludes 3.
        if (GetCurrentLifeRatio() < secondaryPatternLifeRatio3)
        {
            activatePatternCoroutine = StartCoroutine(ActivatePatternCoroutine(3));

            while (activatePatternCoroutine != null)
            {
                yield return null;
            }
        }
        else if (GetCurrentLifeRatio() < secondaryPatternLifeRatio2)
        {
            activatePatternCoroutine = StartCoroutine(ActivatePatternCoroutine(UnityEngine.Random.Range(1, 3)));

            while (activatePatternCoroutine != null)
            {
                yield return null;
            }
        }
        else if (GetCurrentLifeRatio() < secondaryPatternLifeRatio1)
        {
            activatePatternCoroutine = StartCoroutine(ActivatePatternCoroutine(1));

            while (activatePatternCoroutine != null)
            {
                yield return null;
            }
        }

        // Never teleports while stunned.
        while (stunCoroutine != null)
        {
            yield return null;
        }

        Switch();

        while (switchCoroutine != null)
        {
            yield return null;
        }

        // The coroutine restarts itself for the next cycle and stores the new handle, so OnDeath
        // can stop whichever cycle is current.
        phase2Coroutine = StartCoroutine(Phase2Coroutine());
    }

    protected override IEnumerator SwitchCoroutine()
    {
        // Mobs come from the spawner of the side being left, before the teleport.
        if (switchStat)
        {
            mobSpawnerOn.SpawnMobs();
        }
        else
        {
            mobSpawnerOff.SpawnMobs();
        }

        // Colliders stay off through the fade-out and fade-in, so the part cannot be hit
        // mid-teleport.
        EnableColliders(false);

        switchFX.SetActive(true);

        float t = 0f;

        while (t < 1)
        {
            yield return null;

            // Over 0.25 s the green channel rises to 1 while alpha falls to 0.
            SetSpriteRenderersColor(new Color(currentSpritesColor.r, t, currentSpritesColor.b, 1 - t));

            t += Time.deltaTime / 0.25f;
        }

        SetSpriteRenderersColor(new Color(currentSpritesColor.r, 1, currentSpritesColor.b, 0));

        int cellIndex = RandomUtilities.RandomIntExclude(0, teleportRandomCells.Length, lastCellIndex);
        lastCellIndex = cellIndex;

        Boss06Phase2GridManager.int2 teleportPosition = teleportRandomCells[cellIndex];

        // Teleports to the same cell coordinates on the other side's grid and flips switchStat.
        if (switchStat)
        {
            trsf.position = gridManagerOff.GetCellPosition(teleportPosition);
            switchStat = false;
        }
        else
        {
            trsf.position = gridManagerOn.GetCellPosition(teleportPosition);
            switchStat = true;
        }

        // Once the part has been hit, every teleport also charges pattern 0 at the new cell,
        // running alongside the fade-in.
        if (hasBeenHit)
        {
            activatePatternCoroutine = StartCoroutine(ActivatePatternCoroutine(0));
        }

        t = 0f;

        while (t < 1)
        {
            yield return null;

            SetSpriteRenderersColor(new Color(currentSpritesColor.r, 1 - t, currentSpritesColor.b, t));

            t += Time.deltaTime / 0.25f;
        }

        SetSpriteRenderersColor(new Color(currentSpritesColor.r, 0, currentSpritesColor.b, 1));

        Vector2 pos = trsf.position;
        // The box uses the current localScale as its size, on the teleport layer mask, with depth
        // limited to -1..1. Every IDamageable found receives int.MaxValue collision damage.
        int hitCount = Physics2D.OverlapBoxNonAlloc(pos, trsf.localScale, 0, teleportHiResults, teleportHitLayerMask, -1f, 1f);

        for (int i = 0; i < hitCount; i++)
        {
            var target = teleportHiResults[i].GetComponent<IDamageable>();

            if (target != null)
            {
                target.Hit(int.MaxValue, HitType.Collision, Owner.none);
            }
        }

        EnableColliders(true);

        // The switch counts as finished only after the pattern started above has fired or been
        // cancelled.
        while (activatePatternCoroutine != null)
        {
            yield return null;
        }

        // Clearing the handle releases the wait in Phase2Coroutine.
        switchCoroutine = null;
    }

    private IEnumerator ActivatePatternCoroutine(int pattern)
    {
        patternChargeFX.Play();
        SoundPlayer.instance.PlaySound(patternChargeSound);

        // A hit during this wait stops the coroutine through StopPatternActivation, so the pattern
        // never fires.
        yield return chargePatternWait;

        patternChargeFX.Stop();
        patternActivationFX.Play();
        SoundPlayer.instance.PlaySound(patternActivationSound);
        StackableShake.instance.Shake(activatePatternShake);

        // The pattern is placed from the part's local position on the grid of the current side.
        Boss06Phase2GridSingleton.instance.ActivatePatternAtPosition(trsf.localPosition, switchStat, patternDatas[pattern].pattern);

        // Cleared so the waiting loops in Phase2Coroutine and SwitchCoroutine can continue.
        activatePatternCoroutine = null;
    }

    private void StopPatternActivation()
    {
        if (activatePatternCoroutine != null)
        {
            StopCoroutine(activatePatternCoroutine);
            activatePatternCoroutine = null;

            patternChargeFX.Stop();
        }
    }

    private IEnumerator StunCoroutine()
    {
        // From the first stun on, each teleport triggers pattern 0, until Enable clears the flag.
        hasBeenHit = true;

        stunnedFX.Play();

        // Hit keeps resetting stunTimer, so the stun ends stunDuration after the last accepted
        // hit.
        while (stunTimer > 0)
        {
            stunTimer -= Time.deltaTime;

            yield return null;
        }

        stunnedFX.Stop();

        stunCoroutine = null;
    }

    private IEnumerator ShootStunCoroutine()
    {
        while (stunCoroutine != null)
        {
            // Blasts and steps the cannon rotation each shot. The wait counts fixed steps up to
            // the weapon's shoot rate, so a rate of 0.1 with a 0.02 step waits 5 steps.
            bossWeaponManager.Blast(0);

            stunCannonTransfrom.localRotation = stunCannonRotations[stunCannonAngleIndex];
            stunCannonAngleIndex++;
            stunCannonAngleIndex %= 4;

            for (float t = 0; t < stunWeapon.GetShootRate(); t += Time.fixedDeltaTime)
            {
                yield return boss.waitFixedUpdate;
            }
        }

        shootStunCoroutine = null;
    }

    protected override void OnDeath()
    {
        // The handles are left non-null here. ResetBossPart is what clears them.
        base.OnDeath();

        StopPatternActivation();

        if (phase2Coroutine != null)
        {
            StopCoroutine(phase2Coroutine);
        }

        if (shootStunCoroutine != null)
        {
            StopCoroutine(shootStunCoroutine);
        }

        if (stunCoroutine != null)
        {
            StopCoroutine(stunCoroutine);
        }

        GameManager.instance.DestroyAllMobs();
        GameManager.instance.DestroyAllProjectiles();

        gridManagerOn.DisableCells();
        gridManagerOff.DisableCells();

        stunnedFX.Stop();

        SoundPlayer.instance.StopSoundFadeOut(ref stunSoundID, 1);

        // Gliding back runs on its own while DestroyCoroutine continues.
        StartCoroutine(GoBackToCenterCoroutine());
    }

    protected override IEnumerator DestroyCoroutine(Owner owner)
    {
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

        // The destruction sequence is started without being awaited, so the rescale below overlaps
        // it.
        StartCoroutine(boss.PlayDestructionDataCoroutine(bossDestructionDatas, bossDestructionTransform, spriteRenderers, overClockBonus, owner, true));

        yield return new WaitForSeconds(destructionScaleWait);

        Vector3 startScale = trsf.localScale;

        float t = 0f;

        while (t < 1)
        {
            // Linear scale tween from the current scale to destructionScale over
            // destructionScaleDuration.
            trsf.localScale = Vector3.Lerp(startScale, destructionScale, t);

            yield return null;

            t += Time.deltaTime / destructionScaleDuration;
        }

        trsf.localScale = destructionScale;

        destroyedFX.Play();

        // The glitch loop keeps playing until StopGlitchLoopSound fades it out.
        glitchLoopSoundID = SoundPlayer.instance.PlaySoundFadeIn(glitchLoopSound, 2f);

        dying = false;
    }

    protected IEnumerator GoBackToCenterCoroutine()
    {
        Vector3 initialPosition = trsf.localPosition;

        Vector3 endPosition = boss.GetStartPosition();
        // On the side where switchStat is false, the centre is the start position shifted by the
        // full switch offset.
        if (!switchStat)
        {
            endPosition += boss.switchoffset;
        }

        float t = 0;

        while (t < 1)
        {
            float t2 = t * t * (3 - 2 * t);

            // The position is applied before the yield, so the first step shows t = 0 and the
            // final snap covers the remainder.
            trsf.localPosition = Vector3.LerpUnclamped(initialPosition, endPosition, t2);

            yield return boss.waitFixedUpdate;

            t += Time.fixedDeltaTime / goBackToCenterDuration;
        }

        trsf.localPosition = endPosition;
    }

    public void StopGlitchLoopSound()
    {
        SoundPlayer.instance.StopSoundFadeOut(ref glitchLoopSoundID, 10);
    }
}
