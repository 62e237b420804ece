/*
 * Spawns waves of pooled mobs at one randomly chosen group of spawn points, in shuffled order.
 * Initialize must run before SpawnMobs so the pool exists. canSpawnMobs acts as a lock: the wave
 * coroutine takes it and only releases it once every mob of the wave is inactive again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Boss06MobSpawner : MonoBehaviour
{
    [System.Serializable]
    private class TransformGroup
    {
        public Transform[] transforms;
    }
    [SerializeField] private PooledObjectData mobs;
    [SerializeField] private TransformGroup[] transformGroups;
    [SerializeField] private float durationBetwweenSpawns;
    [SerializeField] private SoundData spawnSound;

    private ObjectPool pool;
    private WaitForSeconds waitBetwweenSpawns;
    private bool canSpawnMobs;
    /// <summary>
    /// Holds the current wave's mobs. A mob is removed once its GameObject is inactive, which is
    /// how it counts as gone.
    /// </summary>
    public List<GameObject> activeMobs = new List<GameObject>();

    public void Initialize()
    {
        pool = GameManager.instance.poolManager.GetPool(mobs, Owner.none);
        // With a spacing of zero or less, a whole wave spawns in one frame and no wait object is
        // created.
        if (durationBetwweenSpawns > 0)
        {
            waitBetwweenSpawns = new WaitForSeconds(durationBetwweenSpawns);
        }
        canSpawnMobs = true;
    }

    public void ResetMobSpawner()
    {
        // Stopping the wave coroutine would otherwise leave canSpawnMobs false and block all later
        // waves.
        StopAllCoroutines();
        activeMobs.Clear();
        canSpawnMobs = true;
    }

    public void SpawnMobs()
    {
        if (canSpawnMobs)
        {
            StartCoroutine(SpawnWaveCoroutine());
        }
    }
    private IEnumerator SpawnWaveCoroutine()
    {
        canSpawnMobs = false;

        // The integer Random.Range excludes its upper bound, so any group index can be picked.
        // This needs at least one group.
        Transform[] ts = transformGroups[Random.Range(0, transformGroups.Length)].transforms;
        int tsLength = ts.Length;
        activeMobs.Clear();
        // The shuffled index list makes each spawn point in the group get exactly one mob, in
        // random order. For example, three points might spawn in the order 2, 0, 1.
        List<int> randoms = new List<int>();
        for (int i = 0; i < tsLength; i++)
        {
            randoms.Add(i);
        }
        RandomUtilities.ShuffleList(randoms);
        for (int i = 0; i < tsLength; i++)
        {
            Transform t = ts[randoms[i]];
            GameObject mob = pool.ActivateAndSetPositionAndRotation(t.position, t.rotation);
            activeMobs.Add(mob);
            SoundPlayer.instance.PlaySound(spawnSound);
            if (durationBetwweenSpawns > 0)
            {
                yield return waitBetwweenSpawns;
            }
        }
        // After the last spawn, this loop polls each frame until every mob of the wave is
        // inactive.
        while (CheckAliveMobsCount() > 0)
        {
            yield return null;
        }
        canSpawnMobs = true;
    }

    private int CheckAliveMobsCount()
    {
        // The list is walked backwards so that RemoveAt does not shift the entries still to be
        // checked.
        for (int i = activeMobs.Count - 1; i >= 0; i--)
        {
            if (activeMobs[i].activeSelf == false)
            {
                activeMobs.RemoveAt(i);
            }
        }
        return activeMobs.Count;
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.grey;
        int childrenCount = transform.childCount;
        Vector3 size = new Vector3(0.2f, 0.2f, 0.2f);
        // Draws a small grey cube at each active direct child of this object in the Scene view.
        for (int i = 0; i < childrenCount; i++)
        {
            Transform t = transform.GetChild(i);
            if (t.gameObject.activeSelf)
            {
                Gizmos.DrawCube(t.position, size);
            }
        }
    }
}
