/*
 * Runs the first phase of a boss whose two halves, partsOn and partsOff, are moved and fired in
 * lockstep, escorted by side kicks that spawn mobs and fire their own lasers. After the spawn
 * animation, EnableSideKicks starts the escorts, and the Phase0Coroutine started by StartPhase0
 * waits until no escort is active or dying. It then opens the shields, makes the core vulnerable
 * while both big lasers fire, closes the shields and brings the escorts back. Each finished cycle
 * raises the difficulty: turrets appear after the first and second cycles, and the mob spawn
 * interval steps through mobSpawnFrequencies.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Boss06Phase0 : BossPartBase
{
    public Boss06Phase0SideKick[] sideKicks;

    [SerializeField]
    private Boss06Phase0Animation boss06Phase0Animation;

    [SerializeField]
    private Boss06Phase0Parts partsOn;

    [SerializeField]
    private Boss06Phase0Parts partsOff;

    [SerializeField]
    private float waitBeforeBigLaser;

    [SerializeField]
    private int mobSpawnBeforeSideKicksBigLaser;

    /// <summary>
    /// Spawn intervals per cycle: x from Enable, y after the first cycle, z after the second, and w
    /// from the third on, since later cycles leave the value unchanged.
    /// </summary>
    [SerializeField]
    private Vector4 mobSpawnFrequencies;

    private int sideKicksCount;

    private Coroutine phase0Coroutine;

    private float mobSpawnFrequency;

    /// <summary>
    /// Number of completed open, fire and close cycles since Enable; it selects the turrets and
    /// spawn interval in Phase0Coroutine.
    /// </summary>
    private int loopCount;

    public override int Initialize(BossBase parentPoss)
    {
        // Merges both halves' renderers, damage effects and colliders into the base-class arrays,
        // partsOn first and partsOff after it. With 3 on renderers and 2 off, the array holds 5
        // and the off ones sit at indices 3 and 4. This lets the base class flash and toggle both
        // halves as one part.
        int spriteRenderersCount = partsOn.spriteRenderers.Length + partsOff.spriteRenderers.Length;
        spriteRenderers = new SpriteRenderer[spriteRenderersCount];
        partsOn.spriteRenderers.CopyTo(spriteRenderers, 0);
        partsOff.spriteRenderers.CopyTo(spriteRenderers, partsOn.spriteRenderers.Length);
        int damagedFxsCount = partsOn.damagedFXs.Length + partsOff.damagedFXs.Length;
        damagedFxs = new ParticleSystem[damagedFxsCount];
        partsOn.damagedFXs.CopyTo(damagedFxs, 0);
        partsOff.damagedFXs.CopyTo(damagedFxs, partsOn.damagedFXs.Length);
        int collidersCount = partsOn.colliders.Length + partsOff.colliders.Length;
        colliders2D = new Collider2D[collidersCount];
        partsOn.colliders.CopyTo(colliders2D, 0);
        partsOff.colliders.CopyTo(colliders2D, partsOn.colliders.Length);
        boss06Phase0Animation.Initialize();
        sideKicksCount = sideKicks.Length;
        for (int i = 0; i < sideKicksCount; i++)
        {
            sideKicks[i].Initialize(parentPoss);
        }
        partsOn.Initialize();
        partsOff.Initialize();
        return base.Initialize(parentPoss);
    }

    public override void Enable(bool spawn)
    {
        // Starts each enable at the first difficulty level.
        mobSpawnFrequency = mobSpawnFrequencies.x;
        loopCount = 0;
        base.Enable(spawn);
    }

    public override void ResetBossPart()
    {
        boss06Phase0Animation.ResetAnimation();
        for (int i = 0; i < sideKicksCount; i++)
        {
            sideKicks[i].ResetBossPart();
        }
        partsOn.ResetPart();
        partsOff.ResetPart();
        phase0Coroutine = null;
        dying = false;
        base.ResetBossPart();
    }

    public void EnableSideKicks()
    {
        // Staggers the escorts so they reach their big laser at different times. With 12 mobs and
        // 3 side kicks, mobsPerSideKick is 4 and the starting counts are 4, 8, 12, shuffled among them.
        // Integer division drops any remainder.
        int mobsPerSideKick = mobSpawnBeforeSideKicksBigLaser / sideKicksCount;
        List<int> startingMobCounts = new List<int>();
        for (int i = 0; i < sideKicksCount; i++)
        {
            startingMobCounts.Add(i * mobsPerSideKick + mobsPerSideKick);
        }
        for (int j = 0; j < sideKicksCount; j++)
        {
            // Draws without replacement, so each starting count goes to exactly one escort in
            // random order.
            int index = Random.Range(0, startingMobCounts.Count);
            // The count is set before ResetBossPart, which leaves mobsSpawned untouched, so the
            // stagger survives the reset.
            sideKicks[j].SetMobsSpawned(startingMobCounts[index]);
            sideKicks[j].ResetBossPart();
            sideKicks[j].Enable(spawn: true);
            startingMobCounts.RemoveAt(index);
        }
    }

    /// <summary>
    /// Starts one UpdateLoopCoroutine step for each escort that is active, done spawning and idle.
    /// Each step either blasts one mob and waits, or fires its laser. It returns true while any
    /// escort is still active or still playing its destruction. Phase0Coroutine therefore only
    /// proceeds once every escort has been destroyed.
    /// </summary>
    private bool UpdateSideKicks()
    {
        bool result = false;
        for (int i = 0; i < sideKicksCount; i++)
        {
            Boss06Phase0SideKick boss06Phase0SideKick = sideKicks[i];
            if (boss06Phase0SideKick.isActive && !boss06Phase0SideKick.spawning && boss06Phase0SideKick.updateLoopCoroutine == null)
            {
                boss06Phase0SideKick.updateLoopCoroutine = boss06Phase0SideKick.StartCoroutine(boss06Phase0SideKick.UpdateLoopCoroutine(mobSpawnBeforeSideKicksBigLaser, mobSpawnFrequency));
            }
            if (boss06Phase0SideKick.isActive || boss06Phase0SideKick.dying)
            {
                result = true;
            }
        }
        return result;
    }

    public void StartPhase0()
    {
        phase0Coroutine = StartCoroutine(Phase0Coroutine());
    }

    private IEnumerator Phase0Coroutine()
    {
        while (UpdateSideKicks())
        {
            yield return null;
        }
        yield return StartCoroutine(boss06Phase0Animation.OpenCoroutine());
        // The core can be damaged only between the shields opening and closing.
        vulnerable = true;
        yield return new WaitForSeconds(waitBeforeBigLaser);
        partsOn.bigLaser.gameObject.SetActive(value: true);
        partsOff.bigLaser.gameObject.SetActive(value: true);
        // The on laser is started without waiting, while the off laser is yielded on, so both fire
        // together and the phase resumes when the off half's coroutine ends. The stop step follows
        // the same pattern.
        partsOn.bigLaser.StartCoroutine(partsOn.bigLaser.StartLaserCoroutine());
        yield return partsOff.bigLaser.StartCoroutine(partsOff.bigLaser.StartLaserCoroutine());
        partsOn.bigLaser.StartCoroutine(partsOn.bigLaser.StopLaserCoroutine());
        yield return partsOff.bigLaser.StartCoroutine(partsOff.bigLaser.StopLaserCoroutine());
        vulnerable = false;
        yield return StartCoroutine(boss06Phase0Animation.CloseCoroutine());
        loopCount++;
        // Example: after the first cycle loopCount is 1, so the on turrets spawn and the interval
        // becomes y. After the second, the off turrets spawn and the interval becomes z. From the
        // fourth cycle on, nothing changes.
        if (loopCount < 4)
        {
            if (loopCount == 1)
            {
                partsOn.SpawnTurrets();
                mobSpawnFrequency = mobSpawnFrequencies.y;
            }
            else if (loopCount == 2)
            {
                partsOff.SpawnTurrets();
                mobSpawnFrequency = mobSpawnFrequencies.z;
            }
            else if (loopCount == 3)
            {
                mobSpawnFrequency = mobSpawnFrequencies.w;
            }
        }
        EnableSideKicks();
        // Restarts itself as a fresh coroutine and stores the new handle, so OnDeath always stops
        // the cycle that is currently running.
        phase0Coroutine = StartCoroutine(Phase0Coroutine());
    }

    protected override IEnumerator SpawnCoroutine()
    {
        spawning = true;
        if (spawnSound != null)
        {
            SoundPlayer.instance.PlaySound(spawnSound);
        }
        EnableColliders(enable: true);
        yield return StartCoroutine(boss06Phase0Animation.SpawnCoroutine());
        // The escorts start only after the spawn animation, so their mob loop begins with the boss
        // in place.
        EnableSideKicks();
        spawning = false;
    }

    protected override void OnDeath()
    {
        // Collectables drop at the core of whichever half matches the players' switch state.
        if (GameManager.instance.playersSwitchManager.GetSwitchStat())
        {
            GameManager.instance.dropManager.SpawnCollectables(partsOn.coreDestructionTransform.position, collectableDropData);
        }
        else
        {
            GameManager.instance.dropManager.SpawnCollectables(partsOff.coreDestructionTransform.position, collectableDropData);
        }
        // Stopping the loop and force-stopping both lasers keeps a cycle from continuing after
        // death. Mobs and projectiles are then cleared from the field.
        if (phase0Coroutine != null)
        {
            StopCoroutine(phase0Coroutine);
        }
        partsOn.bigLaser.ForceStop();
        partsOff.bigLaser.ForceStop();
        GameManager.instance.DestroyAllMobs();
        GameManager.instance.DestroyAllProjectiles();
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
            damagedFxs[i].Stop(withChildren: false);
        }
        EnableColliders(enable: false);
        // Both halves play their destruction together. Only the awaited partsOff call receives
        // overClockBonus and the true flag; the partsOn call gets 0 and false. The object is
        // disabled once the off half's sequence finishes.
        StartCoroutine(boss.PlayDestructionDataCoroutine(bossDestructionDatas, partsOn.coreDestructionTransform, partsOn.spriteRenderers, 0, owner, false));
        yield return StartCoroutine(boss.PlayDestructionDataCoroutine(bossDestructionDatas, partsOff.coreDestructionTransform, partsOff.spriteRenderers, overClockBonus, owner, true));
        dying = false;
        base.gameObject.SetActive(value: false);
    }
}
