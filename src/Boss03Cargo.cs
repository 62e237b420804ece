/*
 * A single cargo pod with three states picked by its group. When active, its door opens and it
 * spawns mob waves but cannot be hurt. When vulnerable, its door closes, a vulnerable marker shows
 * and its weapon shoots. When inactive, its door closes and it does nothing. Each SetStat starts a
 * transition coroutine that stops or keeps the weapon, waits half a second, holds cargoStat at
 * inactive, moves the door through OpenDoorCoroutine, and then sets the final state.
 * SetSpecialReferencies and SetMobToSpawn must be called before any state change, because
 * spawning, the vulnerable feedback and OnDeath use what they store.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Boss03CargoMobToSpawn
{
    /// <summary>
    /// Spawn offsets are added to the cargo's world position without rotation, and spawnFrequency
    /// is the number of seconds between waves.
    /// </summary>
    public Vector3[] spawnPositions;
    public PooledObjectData mobToSpawn;
    public float spawnFrequency;
}

public class Boss03Cargo : BossPartBase
{
    [SerializeField]
    private Transform door;
    [SerializeField]
    private Vector3 doorPositionClosed;
    [SerializeField]
    private Vector3 doorPositionOpen;
    [SerializeField]
    private GameObject doorVulnerable;
    [SerializeField]
    private SoundData openDoorSound;
    [SerializeField]
    private SoundData closeDoorSound;

    [HideInInspector]
    public CargoStat cargoStat;

    private Boss03CargoGroup cargoGroup;

    private bool doorOpen;

    private WaitForSeconds waitBeforeChangeStat;

    /// <summary>
    /// Shared by every cargo: each spawned mob gets a 180 degree turn about z.
    /// </summary>
    private static Quaternion spawnRotation = Quaternion.Euler(new Vector3(0, 0, 180));
    private Vector3[] spawnPositions;
    private ObjectPool mobToSpawnPool;
    private WaitForSeconds spawnWait;

    /// <summary>
    /// These handles let a new state stop the mob spawner, and let OnDeath stop a transition or
    /// door movement that is still running.
    /// </summary>
    private Coroutine setStatCoroutine, openDoorCoroutine, spawnMobsCoroutine;
   
    public override int Initialize(BossBase parentBoss)
    {
        // The half-second wait is cached once and reused by every transition.
        waitBeforeChangeStat = new WaitForSeconds(0.5f);
        doorOpen = false;
        return base.Initialize(parentBoss);
    }
    
    public void SetSpecialReferencies(Boss03CargoGroup parentGroup)
    {
        cargoGroup = parentGroup;
    }

    public void SetMobToSpawn(Boss03CargoMobToSpawn boss03CargoMobToSpawn)
    {
        spawnPositions = boss03CargoMobToSpawn.spawnPositions;
        mobToSpawnPool = GameManager.instance.poolManager.GetPool(boss03CargoMobToSpawn.mobToSpawn, Owner.none);
        spawnWait = new WaitForSeconds(boss03CargoMobToSpawn.spawnFrequency);
    }

    public override void Enable(bool spawn)
    {
        base.Enable(spawn);
        cargoStat = CargoStat.inactive;
        // With animate false, the door snaps closed at once instead of sliding.
        SetStat(CargoStat.inactive, false);
    }

    /// <summary>
    /// Does not stop a transition that is already running. The group calls this every 3 seconds,
    /// and a full transition takes about one second.
    /// </summary>
    public void SetStat(CargoStat stat, bool animate)
    {
        switch(stat)
        {
            case CargoStat.active:
                setStatCoroutine = StartCoroutine(SetActiveCoroutine(animate));
                break;
            case CargoStat.inactive:
                setStatCoroutine = StartCoroutine(SetInactiveCoroutine(animate));
                break;
            case CargoStat.vulnerable:
                setStatCoroutine = StartCoroutine(SetVulnerableCoroutine(animate));
                break;
        }
    }

    private void SpawnMobs()
    {
        for (int i = 0; i < spawnPositions.Length; i++)
        {
            // Each wave spawns one mob per spawn offset.
            mobToSpawnPool.ActivateAndSetPositionAndRotation(trsf.position + spawnPositions[i], spawnRotation);
        }
    }

    /// <summary>
    /// The first wave spawns at once. The loop runs until SetInactiveCoroutine or
    /// SetVulnerableCoroutine stops it.
    /// </summary>
    private IEnumerator SpawnMobsCoroutine()
    {
        while(true)
        {
            SpawnMobs();
            yield return spawnWait;
        }
    }

    private IEnumerator SetActiveCoroutine(bool animate)
    {
        bossWeaponManager.StopShootImmediate();
        yield return waitBeforeChangeStat;
        cargoStat = CargoStat.inactive;
        // Yielding the started coroutine waits until the door has finished moving.
        yield return openDoorCoroutine = StartCoroutine(OpenDoorCoroutine(true, animate));
        doorVulnerable.SetActive(false);
        vulnerable = false;
        cargoStat = CargoStat.active;

        // Keeps an active cargo that is picked as active again from running a second spawner.
        if (spawnMobsCoroutine == null)
        {
            spawnMobsCoroutine = StartCoroutine(SpawnMobsCoroutine());
        }

        setStatCoroutine = null;
    }

    private IEnumerator SetInactiveCoroutine(bool animate)
    {
        if (spawnMobsCoroutine != null)
        {
            StopCoroutine(spawnMobsCoroutine);
            spawnMobsCoroutine = null;
        }

        bossWeaponManager.StopShootImmediate();
        yield return waitBeforeChangeStat;
        cargoStat = CargoStat.inactive;
        doorVulnerable.SetActive(false);
        vulnerable = false;
        yield return openDoorCoroutine = StartCoroutine(OpenDoorCoroutine(false, animate));
        cargoStat = CargoStat.inactive;
        setStatCoroutine = null;
    }

    private IEnumerator SetVulnerableCoroutine(bool animate)
    {
        if (spawnMobsCoroutine != null)
        {
            StopCoroutine(spawnMobsCoroutine);
            spawnMobsCoroutine = null;
        }

        yield return waitBeforeChangeStat;
        cargoStat = CargoStat.inactive;

        // The door closes and the feedback effect plays only when the cargo enters the vulnerable
        // state. A cargo that stays vulnerable goes straight to shooting.
        if (!doorVulnerable.activeSelf)
        {
            doorVulnerable.SetActive(true);
            yield return openDoorCoroutine = StartCoroutine(OpenDoorCoroutine(false, animate));
            cargoGroup.cargoVulnerableFeedBackPool.ActivateAndSetPosition(door.position);
        }

        cargoStat = CargoStat.vulnerable;
        vulnerable = true;
        bossWeaponManager.Shoot();
        setStatCoroutine = null;
    }

    private IEnumerator OpenDoorCoroutine(bool open, bool animate)
    {
        // When animated, the timer grows by 2 per second, so a slide takes about half a second. It
        // runs only if the door is not already in the requested state. The door object is hidden
        // while open.
        if (animate)
        {
            float timer;
            if (!open && doorOpen)
            {
                SoundPlayer.instance.PlaySound(closeDoorSound);
                door.gameObject.SetActive(true);
                timer = 0;
                while (timer < 1)
                {
                    door.localPosition = Vector3.Lerp(doorPositionOpen, doorPositionClosed, timer);
                    yield return null;
                    timer += Time.deltaTime * 2;
                }
                door.localPosition = doorPositionClosed;
                doorOpen = false;
            }
            else if (open && !doorOpen)
            {
                SoundPlayer.instance.PlaySound(openDoorSound);

                timer = 0;
                while (timer < 1)
                {
                    door.localPosition = Vector3.Lerp(doorPositionClosed, doorPositionOpen, timer);
                    yield return null;
                    timer += Time.deltaTime * 2;
                }
                door.localPosition = doorPositionOpen;
                door.gameObject.SetActive(false);
                doorOpen = true;
            }
        }
        else
        {
            if (!open)
            {
                doorOpen = false;
                door.localPosition = doorPositionClosed;
                door.gameObject.SetActive(true);
            }
            else
            {
                doorOpen = true;
                door.localPosition = doorPositionOpen;
                door.gameObject.SetActive(false);
            }
        }

        openDoorCoroutine = null;
    }

    protected override void OnDeath()
    {
        base.OnDeath();
        if (setStatCoroutine != null)
            StopCoroutine(setStatCoroutine);

        if (openDoorCoroutine != null)
            StopCoroutine(openDoorCoroutine);

        // Lets the group mark itself finished when its last cargo dies, which ends Boss03's wait
        // on that group in phase 0.
        cargoGroup.CheckIfFinished();
    }
}
