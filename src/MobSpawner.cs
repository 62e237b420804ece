/*
 * Trigger that owns the mobs placed under it and enables them when activated. Initialize destroys
 * itself and all its mobs when the selected difficulty is below the spawner's. Otherwise it
 * initializes and hides each mob, records its offset and rotation, and reparents it to the shared
 * mobs parent. Activate puts each mob back at the spawner position plus its offset and enables it,
 * either all at once or one per delay. CheckIfAnyMobIsAlive lets wave spawners wait for the group.
 */
using UnityEngine;
using System.Collections;

public class MobSpawner : Trigger {

    [SerializeField]
    private Difficulty difficulty;

    [SerializeField]
    private float delayBetweenActivations = -1f;

    private Mob[] mobsToSpawn;
    private Vector3[] startPositions;
    private Quaternion[] startRotations;

    private int count;

    private bool activating;

    public override bool Initialize() {

        mobsToSpawn = GetComponentsInChildren<Mob>();

        if (MainManager.instance.difficulty < difficulty) {

            for (int i = 0; i < mobsToSpawn.Length; i++) {

                Destroy(mobsToSpawn[i].gameObject);
            }

            Destroy(gameObject);

            return false;
        }

        startPositions = new Vector3[mobsToSpawn.Length];
        startRotations = new Quaternion[mobsToSpawn.Length];

        count = mobsToSpawn.Length;

        for (int i = 0; i < count; i++) {

            var mob = mobsToSpawn[i];

            mob.Initialize();

            mob.gameObject.SetActive(false);

            // Read while the mob is still under the spawner. Activate adds this offset to the
            // spawner's world position.
            startPositions[i] = mob.transform.localPosition;
            startRotations[i] = mob.transform.rotation;

            mob.trsf.SetParent(GameManager.instance.mobsParent);
        }

        return base.Initialize();
    }

    public override void Enable() {

        base.Enable();

        activating = false;

        if (GameManager.instance.currentCheckPoint != null) {

            // A spawner less than 4 units above the current checkpoint, or anywhere below it, is
            // marked done and does not spawn.
            if (trsf.position.y < GameManager.instance.currentCheckPoint.trsf.position.y + 4f) {

                isDone = true;
                return;
            }
        }
    }

    public override void Activate() {

        if (!GameManager.instance.stopMobSpawners) {

        	base.Activate();

            // A delay of zero or less, including the default -1, enables every mob in this one
            // call.
            if (delayBetweenActivations <= 0) {

                for (int i = 0; i < count; i++) {

                    var mob = mobsToSpawn[i];

                    mob.trsf.position = trsf.position + startPositions[i];
                    mob.trsf.rotation = startRotations[i];

                    mob.Enable();
                }

            } else {

                StartCoroutine(ActivateCoroutine());
            }
        }
    }

    private IEnumerator ActivateCoroutine() {

        activating = true;

        WaitForSeconds wait = new WaitForSeconds(delayBetweenActivations);

        for (int i = 0; i < count; i++) {

            var mob = mobsToSpawn[i];

            mob.trsf.position = trsf.position + startPositions[i];
            mob.trsf.rotation = startRotations[i];

            mob.Enable();

            yield return wait;
        }

        activating = false;
    }

    public bool CheckIfAnyMobIsAlive() {

        // Counts as alive while the staggered coroutine is still enabling mobs, so a wave is not
        // reported over early.
        if (activating) {
            return true;
        }

        for (int i = 0; i < count; i++) {

            if (mobsToSpawn[i].gameObjectActive) {
                return true;
            }
        }

        return false;
    }
}
