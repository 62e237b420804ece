/*
 * Animates the shield pieces of both boss halves together, writing the same local position to each
 * partsOn and partsOff transform at every step. Spawn slides the root from closed to opened and,
 * on the first spawn only, also slides the side shields shut and then the top shields. Open lifts
 * the top shields one by one and, after waitBeforeOpen, slides the side shields apart; Close
 * mirrors this. All motion advances on fixed updates by fixedDeltaTime divided by the duration and
 * snaps to the end position when done. spawnPlayed decides whether a reset leaves the shields
 * closed or open.
 */
using System.Collections;
using UnityEngine;

public class Boss06Phase0Animation : MonoBehaviour
{
    [Header("Referencies")]
    [SerializeField]
    private Boss06Phase0Parts partsOn;

    [SerializeField]
    private Boss06Phase0Parts partsOff;

    [Space]
    [Header("Positions")]
    [SerializeField]
    private Vector3 rootClosedPosition;

    [SerializeField]
    private Vector3 rootOpenedPosition;

    [SerializeField]
    private Vector3 shieldRClosedPosition;

    [SerializeField]
    private Vector3 shieldLClosedPosition;

    [SerializeField]
    private Vector3 shieldROpenedPosition;

    [SerializeField]
    private Vector3 shieldLOpenedPosition;

    [SerializeField]
    private Vector3 topShieldClosedPosition;

    [SerializeField]
    private Vector3 topShieldOpenedPosition;

    [Space]
    [Header("Spawn Animation Timings")]
    [SerializeField]
    private float rootSpawnMoveDuration;

    [SerializeField]
    private float rootSpawnMoveWait;

    [SerializeField]
    private float shieldSpawnMoveDuration;

    [SerializeField]
    private float shieldSpawnMoveWait;

    [SerializeField]
    private float topShieldSpawnMoveDuration;

    [SerializeField]
    private float topShieldSpawnMoveWait;

    [Space]
    [Header("Open Animation Timings")]
    [SerializeField]
    private float topShieldOpenDuration;

    [SerializeField]
    private float topShieldOpenWait;

    [SerializeField]
    private float waitBeforeOpen;

    [SerializeField]
    private float shieldOpenDuration;

    [Space]
    [Header("Close Animation Timings")]
    [SerializeField]
    private float topShieldCloseDuration;

    [SerializeField]
    private float topShieldCloseWait;

    [SerializeField]
    private float shieldCloseDuration;

    [Space]
    [Header("Curves")]
    [SerializeField]
    private AnimationCurve smoothCurve;

    [SerializeField]
    private AnimationCurve accelerateCurve;

    [Space]
    [Header("Shakes")]
    [SerializeField]
    private StackableShakeData smallShake;

    [SerializeField]
    private StackableShakeData mediumShake;

    [Space]
    [Header("Sounds")]
    [SerializeField]
    private SoundData topShieldOpenSound;

    [SerializeField]
    private SoundData topShieldCloseSound;

    [SerializeField]
    private SoundData ShieldOpenSound;

    [SerializeField]
    private SoundData ShieldCloseSound;

    /// <summary>
    /// A single wait object reused by every movement step.
    /// </summary>
    private WaitForFixedUpdate wait = new WaitForFixedUpdate();

    /// <summary>
    /// Taken from partsOn only; partsOff.topShields must have at least as many entries, or the
    /// loops below index past its end.
    /// </summary>
    private int topShieldLength;

    private bool spawnPlayed;

    public void Initialize()
    {
        topShieldLength = partsOn.topShields.Length;
        spawnPlayed = false;
        ResetAnimation();
    }

    /// <summary>
    /// The root always returns to closed. Before the first spawn, the shields are placed open so
    /// SpawnCoroutine can animate them shut. After that they are placed closed, because later
    /// spawns skip that part.
    /// </summary>
    public void ResetAnimation()
    {
        partsOn.root.localPosition = rootClosedPosition;
        partsOff.root.localPosition = rootClosedPosition;
        if (spawnPlayed)
        {
            partsOn.shieldR.localPosition = shieldRClosedPosition;
            partsOff.shieldR.localPosition = shieldRClosedPosition;
            partsOn.shieldL.localPosition = shieldLClosedPosition;
            partsOff.shieldL.localPosition = shieldLClosedPosition;
            for (int i = 0; i < topShieldLength; i++)
            {
                partsOn.topShields[i].localPosition = topShieldClosedPosition;
                partsOff.topShields[i].localPosition = topShieldClosedPosition;
            }
            return;
        }
        partsOn.shieldR.localPosition = shieldROpenedPosition;
        partsOff.shieldR.localPosition = shieldROpenedPosition;
        partsOn.shieldL.localPosition = shieldLOpenedPosition;
        partsOff.shieldL.localPosition = shieldLOpenedPosition;
        for (int j = 0; j < topShieldLength; j++)
        {
            partsOn.topShields[j].localPosition = topShieldOpenedPosition;
            partsOff.topShields[j].localPosition = topShieldOpenedPosition;
        }
    }

    public IEnumerator SpawnCoroutine()
    {
        float time = 0f;
        // With a duration of 0.5 and fixedDeltaTime of 0.02, time rises by 0.04 per step, so the
        // move takes about 25 fixed updates. LerpUnclamped lets the curve overshoot past the end
        // points.
        while (time < 1f)
        {
            float progress = accelerateCurve.Evaluate(time);
            Vector3 localPosition = Vector3.LerpUnclamped(rootClosedPosition, rootOpenedPosition, progress);
            partsOn.root.localPosition = localPosition;
            partsOff.root.localPosition = localPosition;
            yield return wait;
            time += Time.fixedDeltaTime / rootSpawnMoveDuration;
        }
        StackableShake.instance.Shake(smallShake);
        // The last step inside the loop lands just short of 1, so the root is snapped to its exact
        // end position.
        partsOn.root.localPosition = rootOpenedPosition;
        partsOff.root.localPosition = rootOpenedPosition;
        // Later spawns skip this, because ResetAnimation has already put the shields in their
        // closed positions.
        if (!spawnPlayed)
        {
            yield return new WaitForSeconds(rootSpawnMoveWait);
            SoundPlayer.instance.PlaySound(ShieldCloseSound);
            yield return StartCoroutine(MoveShieldCoroutine(shieldROpenedPosition, shieldRClosedPosition, shieldLOpenedPosition, shieldLClosedPosition, shieldSpawnMoveDuration));
            yield return new WaitForSeconds(shieldSpawnMoveWait);
            yield return StartCoroutine(MoveTopShieldsCoroutine(topShieldOpenedPosition, topShieldClosedPosition, topShieldSpawnMoveDuration, topShieldSpawnMoveWait, topShieldCloseSound));
        }
        spawnPlayed = true;
    }

    public IEnumerator OpenCoroutine()
    {
        // The top shields are started without waiting. The side shields begin after
        // waitBeforeOpen, possibly while top shields are still moving, and the coroutine ends when
        // the side shields finish.
        StartCoroutine(MoveTopShieldsCoroutine(topShieldClosedPosition, topShieldOpenedPosition, topShieldOpenDuration, topShieldOpenWait, topShieldOpenSound));
        yield return new WaitForSeconds(waitBeforeOpen);
        SoundPlayer.instance.PlaySound(ShieldOpenSound);
        yield return StartCoroutine(MoveShieldCoroutine(shieldRClosedPosition, shieldROpenedPosition, shieldLClosedPosition, shieldLOpenedPosition, shieldOpenDuration));
    }

    public IEnumerator CloseCoroutine()
    {
        StartCoroutine(MoveTopShieldsCoroutine(topShieldOpenedPosition, topShieldClosedPosition, topShieldCloseDuration, topShieldCloseWait, topShieldCloseSound));
        // Close reuses the open delay, waitBeforeOpen, before the side shields move.
        yield return new WaitForSeconds(waitBeforeOpen);
        SoundPlayer.instance.PlaySound(ShieldCloseSound);
        yield return StartCoroutine(MoveShieldCoroutine(shieldROpenedPosition, shieldRClosedPosition, shieldLOpenedPosition, shieldLClosedPosition, shieldCloseDuration));
    }

    private IEnumerator MoveShieldCoroutine(Vector3 startPositionR, Vector3 endPositionR, Vector3 startPositionL, Vector3 endPositionL, float duration)
    {
        float time = 0f;
        while (time < 1f)
        {
            float progress = accelerateCurve.Evaluate(time);
            Vector3 positionR = Vector3.LerpUnclamped(startPositionR, endPositionR, progress);
            Vector3 positionL = Vector3.LerpUnclamped(startPositionL, endPositionL, progress);
            partsOn.shieldR.localPosition = positionR;
            partsOff.shieldR.localPosition = positionR;
            partsOn.shieldL.localPosition = positionL;
            partsOff.shieldL.localPosition = positionL;
            yield return wait;
            time += Time.fixedDeltaTime / duration;
        }
        // Each side-shield move ends with the medium shake and an exact snap to its end positions.
        StackableShake.instance.Shake(mediumShake);
        partsOn.shieldR.localPosition = endPositionR;
        partsOff.shieldR.localPosition = endPositionR;
        partsOn.shieldL.localPosition = endPositionL;
        partsOff.shieldL.localPosition = endPositionL;
    }

    /// <summary>
    /// Moves the top shields one at a time, playing the sound at each start and waiting delay after
    /// each, including the last. With 3 shields, a duration of 0.3 and a delay of 0.1, the whole
    /// move takes about 1.2 seconds.
    /// </summary>
    private IEnumerator MoveTopShieldsCoroutine(Vector3 startPosition, Vector3 endPosition, float duration, float delay, SoundData sound)
    {
        for (int i = 0; i < topShieldLength; i++)
        {
            SoundPlayer.instance.PlaySound(sound);
            float time = 0f;
            while (time < 1f)
            {
                float progress = smoothCurve.Evaluate(time);
                Vector3 localPosition = Vector3.LerpUnclamped(startPosition, endPosition, progress);
                partsOn.topShields[i].localPosition = localPosition;
                partsOff.topShields[i].localPosition = localPosition;
                yield return wait;
                time += Time.fixedDeltaTime / duration;
            }
            partsOn.topShields[i].localPosition = endPosition;
            partsOff.topShields[i].localPosition = endPosition;
            yield return new WaitForSeconds(delay);
        }
    }
}
