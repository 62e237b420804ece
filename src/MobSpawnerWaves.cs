/*
 * Trigger that runs a sequence of mob waves. On activation it sets a starting level speed and
 * waits. It then activates each qualifying wave's spawners with optional per-spawner delays, waits
 * until none of that wave's mobs remain, and pauses before the next wave. After the last wave it
 * sets the ending level speed. The same checkpoint rule as MobSpawner marks it done.
 */
using UnityEngine;
using System.Collections;

public class MobSpawnerWaves : Trigger {
    
    [SerializeField]
    private MobWaves[] mobWaves;

    [SerializeField]
    private float delayBeforeWaves;

    [SerializeField]
    private float delayBetweenWaves;

    [SerializeField]
    private float startLevelSpeed;

    [SerializeField]
    private float startLevelSpeedDuration;

    [SerializeField]
    private float endLevelSpeed;

    [SerializeField]
    private float endLevelSpeedDuration;

    private int mobSpawnersLength;

    public override void Enable() {

        base.Enable();
        
        if (GameManager.instance.currentCheckPoint != null) {

            if (trsf.position.y < GameManager.instance.currentCheckPoint.trsf.position.y + 4f) {

                isDone = true;
                return;
            }
        }
    }

    public override void Activate() {

        if (!GameManager.instance.stopMobSpawners) {

            base.Activate();

            StartCoroutine(WavesCoroutine());
        }
    }

    private IEnumerator WavesCoroutine() {

        GameManager.instance.levelManager.ChangeTargetSpeed(startLevelSpeed, startLevelSpeedDuration);

        yield return new WaitForSeconds(delayBeforeWaves);

        int indexStart = 0;
        int mobWavesLength = mobWaves.Length;

        // In infinite mode play starts at the last wave whose difficulty the current setting
        // meets. With wave difficulties 0, 1, 2 and current 1, the scan rejects 2 and stops at 1,
        // so only wave 1 runs, since wave 2 still fails the check below.
        if (MainManager.instance.infiniteModeEnabled) {

            for (int j = mobWavesLength - 1; j >= 0; j--) {

                var mw = mobWaves[j];

                if (MainManager.instance.difficulty >= mw.difficulty) {

                    indexStart = j;
                    break;
                }
            }
        }

        for (int i = indexStart; i < mobWavesLength; i++) {

            MobWaves mw = mobWaves[i];

            if (MainManager.instance.difficulty >= mw.difficulty) {

                mobSpawnersLength = mw.mobSpawners.Length;

                for (int j = 0; j < mobSpawnersLength; j++) {

                    mw.mobSpawners[j].Activate();

                    // delays may be shorter than the spawner list; spawners past its end are
                    // activated with no wait.
                    if (j < mw.delays.Length) {
                        yield return new WaitForSeconds(mw.delays[j]);
                    }
                }

                // Polled once per frame until every spawner in the wave reports no live mob.
                while (CheckIfWaveIsAlive(mw)) { yield return null; }

                yield return new WaitForSeconds(delayBetweenWaves);
            }
        }

        GameManager.instance.levelManager.ChangeTargetSpeed(endLevelSpeed, endLevelSpeedDuration);
    }

    private bool CheckIfWaveIsAlive(MobWaves wave) {

        int mobSpawnersLength = wave.mobSpawners.Length;

        for (int i = 0; i < mobSpawnersLength; i++) {

            if (wave.mobSpawners[i].CheckIfAnyMobIsAlive()) {
                return true;
            }
        }

        return false;
    }
}

[System.Serializable]
public class MobWaves {
    
    public MobSpawner[] mobSpawners;
    public float[] delays;
    public Difficulty difficulty;
}
