/*
 * An escort that slides down from 5 units above its placed position, fades its eye in and then
 * becomes vulnerable. Its attack loop is driven from outside: each UpdateLoopCoroutine run does
 * one step and then clears updateLoopCoroutine, so the caller knows it can start the next. A step
 * either blasts one mob from a randomly shifted spawn point and waits, or fires the big laser and
 * resets the count. Death stops the laser and any pending step, retracts the escort while
 * destruction plays, and then disables it.
 */
using System.Collections;
using UnityEngine;

public class Boss06Phase0SideKick : BossPartBase
{
    [SerializeField]
    private SpriteRenderer eyeSprite;

    [SerializeField]
    private float retractDuration;

    [SerializeField]
    private float mobSpawnRandomPosition;

    [SerializeField]
    private Transform spawnTransform;

    [SerializeField]
    private Boss06BigLaser bigLaser;

    private Vector3 openedPosition;

    private Vector3 closedPosition;

    private Vector3 spawnTransformStartPosition;

    private int mobsSpawned;

    [HideInInspector]
    public Coroutine updateLoopCoroutine;

    public override int Initialize(BossBase parentPoss)
    {
        base.Initialize(parentPoss);
        bigLaser.Initialize();
        eyeSprite.gameObject.SetActive(value: false);
        openedPosition = trsf.localPosition;
        closedPosition = openedPosition;
        // The placed position is the opened one; closed is 5 units higher in local y, so (2, 3, 0)
        // gives (2, 8, 0).
        closedPosition.y += 5f;
        trsf.localPosition = closedPosition;
        spawnTransformStartPosition = spawnTransform.localPosition;
        // Escorts come back every cycle and their life is not in the boss's total, so their hits
        // stay off the gauge.
        updateBossLifeGauge = false;
        return startLife;
    }

    public override void ResetBossPart()
    {
        bigLaser.ResetBigLaser();
        eyeSprite.gameObject.SetActive(value: false);
        trsf.localPosition = closedPosition;
        updateLoopCoroutine = null;
        spawnTransform.localPosition = spawnTransformStartPosition;
        base.ResetBossPart();
    }

    public void SetMobsSpawned(int count)
    {
        mobsSpawned = count;
    }

    public IEnumerator UpdateLoopCoroutine(int mobSpawnBeforeBigLaser, float spawnFrequency)
    {
        // With a limit of 12 and starting counts of 4, 8 and 12, the escorts blast 8, 4 and 0 mobs
        // before their first laser.
        if (mobsSpawned < mobSpawnBeforeBigLaser)
        {
            // Shifts the spawn point sideways by up to mobSpawnRandomPosition either way, always
            // measured from the stored start position so offsets do not accumulate.
            float offsetX = Random.Range(0f - mobSpawnRandomPosition, mobSpawnRandomPosition);
            Vector3 localPosition = spawnTransformStartPosition;
            localPosition.x += offsetX;
            spawnTransform.localPosition = localPosition;
            bossWeaponManager.Blast(0);
            mobsSpawned++;
            yield return new WaitForSeconds(spawnFrequency);
        }
        else
        {
            mobsSpawned = 0;
            bigLaser.gameObject.SetActive(value: true);
            yield return bigLaser.StartCoroutine(bigLaser.StartLaserCoroutine());
            yield return bigLaser.StartCoroutine(bigLaser.StopLaserCoroutine());
        }
        // Clearing the handle lets UpdateSideKicks start the next step.
        updateLoopCoroutine = null;
    }

    protected override IEnumerator SpawnCoroutine()
    {
        spawning = true;
        if (spawnSound != null)
        {
            SoundPlayer.instance.PlaySound(spawnSound);
        }
        // The eye starts fully transparent so it can fade in after the slide.
        Color eyeColor = new Color(0f, 0f, 0f, 0f);
        eyeSprite.color = eyeColor;
        EnableColliders(enable: true);
        yield return StartCoroutine(MoveCoroutine(spawnDuration, closedPosition, openedPosition));
        eyeSprite.gameObject.SetActive(value: true);
        // Alpha rises by twice the frame time, so the fade takes about half a second.
        for (float alpha = 0f; alpha < 1f; alpha += Time.deltaTime * 2f)
        {
            eyeColor.a = alpha;
            eyeSprite.color = eyeColor;
            yield return null;
        }
        vulnerable = true;
        spawning = false;
    }

    protected override IEnumerator DestroyCoroutine(Owner owner)
    {
        isActive = false;
        dying = true;
        OnDeath();
        bigLaser.ForceStop();
        if (updateLoopCoroutine != null)
        {
            StopCoroutine(updateLoopCoroutine);
            updateLoopCoroutine = null;
        }
        if (bossWeaponManager != null)
        {
            bossWeaponManager.StopShootImmediate();
        }
        for (int i = 0; i < damagedFxsLength; i++)
        {
            damagedFxs[i].Stop(withChildren: false);
        }
        EnableColliders(enable: false);
        StartCoroutine(MoveCoroutine(retractDuration, openedPosition, closedPosition));
        // The retract move runs alongside the destruction sequence, and only the destruction is
        // awaited.
        yield return StartCoroutine(boss.PlayDestructionDataCoroutine(bossDestructionDatas, bossDestructionTransform, spriteRenderers, overClockBonus, owner, true));
        dying = false;
        base.gameObject.SetActive(value: false);
        StopAllCoroutines();
    }

    private IEnumerator MoveCoroutine(float duration, Vector3 startPosition, Vector3 endPosition)
    {
        float time = 0f;
        while (time < 1f)
        {
            // Smoothstep easing, 3t² − 2t³: time 0.25 gives 0.15625 and 0.5 gives 0.5, so motion
            // starts and ends slowly.
            float t = time * time * (3f - 2f * time);
            trsf.localPosition = Vector3.Lerp(startPosition, endPosition, t);
            yield return boss.waitFixedUpdate;
            time += Time.fixedDeltaTime / duration;
        }
        trsf.localPosition = endPosition;
    }
}
