/*
 * A boss laser ramp slides into view, sweeps its cannon between two vertical limits while firing
 * either a big laser or projectile bursts, and slides back out. Initialize must run first. It
 * builds the wait objects, takes a pooled projectile emitter, derives the shot count and burst
 * range from difficulty, and then hides the object and parks the cannon through SetInitValues. The
 * caller runs SpawnCoroutine and DeactivateCoroutine, which set and clear isActive, and the public
 * move calls do nothing while it is false. Every completed cannon move flips isUp, so consecutive
 * moves alternate between the two limits.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class Boss06Phase1LaserRamp : MonoBehaviour {

    [SerializeField] private Transform root;
    [SerializeField] private Transform cannon;

    [SerializeField] private float moveRangeMin;
    [SerializeField] private float moveRangeMax;

    [SerializeField] private bool cannonStartUp;

    [SerializeField] private Boss06BigLaser bigLaser;

    [SerializeField] private float spawnDuration;
    [SerializeField] private float loadDuration;
    [SerializeField] private Vector3 spawnStartPosition;
    [SerializeField] private Vector3 spawnEndPosition;
    [SerializeField] private AnimationCurve spawnCurve;
    [SerializeField] private StackableShakeData spawnShake;

    [SerializeField] private ParticleProjectile particleProjectile;
    [SerializeField] private Transform projectilesTransform;
    [SerializeField] private float projectilesShootDelay;
    [SerializeField] private int projectilesBurstBase;

    [SerializeField] private SoundData spawnSound;

    [HideInInspector] public bool isActive;
    [HideInInspector] public bool isShooting;
    [HideInInspector] public bool isMoving;

    private bool isUp;

    private WaitForSeconds loadWait;
    private WaitForSeconds projectilesShootWait;

    private int projectilesCount;
    private int projectilesBurstMin;
    private int projectilesBurstMax;

    private WaitForFixedUpdate wait = new WaitForFixedUpdate();

    public void Initialize()
    {
        loadWait = new WaitForSeconds(loadDuration);
        bigLaser.Initialize();

        // The serialized reference is overwritten with the instance returned by the pool, and
        // every later Shoot call goes through that instance.
        particleProjectile = GameManager.instance.particleProjectilePool.GetParticleProjectile(particleProjectile, Owner.none);
        projectilesShootWait = new WaitForSeconds(projectilesShootDelay);

        // The difficulty enum is read as an int, so difficulty 2 gives 5 shots per projectile
        // sequence.
        projectilesCount = (int)MainManager.instance.difficulty + 3;

        // The division is done in floats and then floored: with base 3 and difficulty 4, min is 3
        // + 1 = 4 and max is 3 + 2 = 5, while difficulty 1 gives 3 for both.
        projectilesBurstMin = projectilesBurstBase + Mathf.FloorToInt((int)MainManager.instance.difficulty / 4f);
        projectilesBurstMax = projectilesBurstBase + Mathf.FloorToInt((int)MainManager.instance.difficulty / 2f);

        SetInitValues();
    }

    public void ResetLaserRamp()
    {
        bigLaser.ResetBigLaser();

        SetInitValues();

        StopAllCoroutines();
    }

    private void SetInitValues()
    {
        gameObject.SetActive(false);
        root.localPosition = spawnStartPosition;

        isActive = false;
        isShooting = false;
        isMoving = false;

        // isUp has to match the cannon's starting height so that the first move heads to the
        // opposite limit.
        isUp = cannonStartUp;

        var position = cannon.localPosition;

        if (cannonStartUp)
        {
            position.y = moveRangeMax;
        }
        else
        {
            position.y = moveRangeMin;
        }

        cannon.localPosition = position;
    }

    public IEnumerator SpawnCoroutine()
    {
        isActive = true;

        gameObject.SetActive(true);

        SoundPlayer.instance.PlaySound(spawnSound);

        float t = 0;

        while (t < 1)
        {
            // Progress advances once per fixed step, so a spawnDuration of 1 with a 0.02 fixed
            // step takes 50 steps. The unclamped lerp lets the curve overshoot past the end
            // position.
            yield return wait;

            float curveT = spawnCurve.Evaluate(t);

            root.localPosition = Vector3.LerpUnclamped(spawnStartPosition, spawnEndPosition, curveT);

            t += Time.fixedDeltaTime / spawnDuration;
        }

        // The last sampled t is below 1, so the position is snapped exactly to the end.
        root.localPosition = spawnEndPosition;

        StackableShake.instance.Shake(spawnShake);
    }

    public IEnumerator DeactivateCoroutine()
    {
        // Clearing isActive first makes MoveCannon and MoveCannonAndFire ignore calls while the
        // ramp retreats.
        isActive = false;

        float t = 0;

        while (t < 1)
        {
            yield return wait;

            // Smoothstep easing: slow at both ends, at half-way speed in the middle.
            float curveT = t * t * (3 - 2 * t);
            
            root.localPosition = Vector3.LerpUnclamped(spawnEndPosition, spawnStartPosition, curveT);

            t += Time.fixedDeltaTime / spawnDuration;
        }

        root.localPosition = spawnStartPosition;

        gameObject.SetActive(false);
    }

    public void MoveCannonAndFire(float duration, bool stopLaser)
    {
        // Move requests are dropped unless the ramp has been spawned.
        if (!isActive)
        {
            return;
        }

        StartCoroutine(MoveCannonAndFireCoroutine(duration, stopLaser));
    }

    public void MoveCannon(float duration)
    {
        if (!isActive)
        {
            return;
        }

        StartCoroutine(MoveCannonCoroutine(duration));
    }

    private IEnumerator MoveCannonAndFireCoroutine(float duration, bool stopLaser)
    {
        isShooting = true;

        bigLaser.StartLaser();

        // The laser runs for the whole sweep, and useWeapon is false so no projectile burst fires
        // alongside it.
        yield return StartCoroutine(MoveCannonCoroutine(duration, false));

        if (stopLaser)
        {
            bigLaser.ForceStop();

            // isShooting stays true until the laser has finished its stopping state, not just
            // until the stop request.
            while (bigLaser.GetStat() == Boss06BigLaser.Stat.Stopping)
            {
                yield return null;
            }
        }

        isShooting = false;
    }

    private IEnumerator MoveCannonCoroutine(float duration, bool useWeapon = true)
    {
        isMoving = true;

        yield return loadWait;

        if (useWeapon)
        {
            // The burst runs in parallel and is not awaited, so the cannon starts moving as the
            // shots begin.
            StartCoroutine(ShootProjectilesCoroutine());
        }

        Vector3 startPosition = cannon.localPosition;
        Vector3 endPosition = startPosition;

        if (isUp)
        {
            endPosition.y = moveRangeMin;
        }
        else
        {
            endPosition.y = moveRangeMax;
        }

        float t = 0;

        while (t < 1)
        {
            yield return wait;

            float curveT = t * t * (3 - 2 * t);

            cannon.localPosition = Vector3.LerpUnclamped(startPosition, endPosition, curveT);

            t += Time.fixedDeltaTime / duration;
        }

        cannon.localPosition = endPosition;

        // isUp flips only when a move completes, so a move stopped partway leaves it unchanged.
        isUp = !isUp;

        isMoving = false;
    }

    private IEnumerator ShootProjectilesCoroutine()
    {
        // The int overload of Random.Range excludes its maximum, hence the +1. One burst size is
        // chosen for every shot of this sequence.
        int burst = Random.Range(projectilesBurstMin, projectilesBurstMax + 1);

        for (int i = 0; i < projectilesCount; i++)
        {
            particleProjectile.Shoot(burst, projectilesTransform);

            yield return projectilesShootWait;
        }
    }
}
