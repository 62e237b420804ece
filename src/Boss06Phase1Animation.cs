/*
 * Animates the boss's mouth by moving each part between stored key poses. Only the left-side
 * positions are stored, and the right side is mirrored by negating x. Key 0 is the pose before the
 * spawn animation and key 1 is the pose after it; ResetAnimation picks between them with
 * spawnPlayed. Spawn, open and close run staggered transitions for each part, with shakes around a
 * key pose. In the editor, getKey and applyKey act as one-shot buttons that capture or apply
 * keys[keyIndex].
 */
using UnityEngine;
using System.Collections;

public class Boss06Phase1Animation : MonoBehaviour
{
    [System.Serializable] private class AnimKey
    {
        public Vector3[] positions;
    }
    [System.Serializable] private class ShakeKey
    {
        public StackableShakeData shake;
        public int[] steps;
    }
    [System.Serializable] private class AnimParams
    {
        /// <summary>
        /// Indices into keys for the start and end poses of a transition.
        /// </summary>
        public int key1, key2;
        public float stepDuration, waitBetweenSteps;
        public AnimationCurve curve;
        public ShakeKey[] shakeKeys;

        /// <summary>
        /// The part indices to animate, in start order; each starts waitBetweenSteps after the
        /// previous one.
        /// </summary>
        public int[] order;
    }

    [Space]
    [Header("Editor")]
    [SerializeField] private int keyIndex;
    [SerializeField] private bool getKey;
    [SerializeField] private bool applyKey;

    [Header("Referencies")]
    [SerializeField] private Boss06Phase1Parts partsOn;
    [SerializeField] private Boss06Phase1Parts partsOff;

    [Space]
    [Header("Animations")]
    [SerializeField] private AnimKey[] keys;

    [Header("Spawn")]
    [SerializeField] private AnimParams spawnAnimParams;
    [SerializeField] private float waitBeforeSpawnAnimation;
    [SerializeField] private float waitAfterShake;
    [SerializeField] private float spawnShakeAmount;
    [SerializeField] private float spawnShakeDuration;
    [SerializeField] private AnimationCurve spawnShakeCurve;
    [SerializeField] private float spawnShakeAmount2;
    [SerializeField] private float spawnShakeDuration2;
    [SerializeField] private AnimationCurve spawnShakeCurve2;
    [SerializeField] private SoundData spawnSound;
    [SerializeField] private SoundData shakeSound;

    [Header("Open")]
    [SerializeField] private AnimParams openMouthAnimParams;
    [SerializeField] private float openMouthShakeAmount;
    [SerializeField] private float openMouthShakeDuration;
    [SerializeField] private float openMouthWait;
    [SerializeField] private AnimationCurve openMouthShakeCurve;
    [SerializeField] private SoundData openSound;

    [Header("Close")]
    [SerializeField] private AnimParams closeMouthAnimParams;
    [SerializeField] private SoundData closeSound;

    /// <summary>
    /// Once true, SpawnCoroutine skips its animation and ResetAnimation poses both sets at key 1.
    /// Only Initialize clears it.
    /// </summary>
    private bool spawnPlayed = false;

    private void GetKey(int index, Boss06Phase1Parts parts)
    {
        // Captures only the left-side positions of the given set; the right side is always derived
        // by mirroring.
        keys[index].positions = new Vector3[parts.partsL.Length];
        for (int i = 0; i < keys[index].positions.Length; i++)
        {
            keys[index].positions[i] = parts.partsL[i].localPosition;
        }
    } 
    private void OnValidate()
    {
        // Each flag clears itself, so ticking it in the inspector runs the action once.
        if (getKey)
        {
            getKey = false;
            if (partsOn != null) GetKey(keyIndex, partsOn);
        }
        if (applyKey)
        {
            applyKey = false;
            if (partsOn != null) ApplyKey(keyIndex, partsOn);
            if (partsOff != null) ApplyKey(keyIndex, partsOff);
        }
    }

    public void Initialize()
    {
        spawnPlayed = false;
        ResetAnimation();
    }

    public void ResetAnimation()
    {
        if (spawnPlayed)
        {
            ApplyKey(1, partsOn);
            ApplyKey(1, partsOff);
        }
        else
        {
            ApplyKey(0, partsOn);
            ApplyKey(0, partsOff);
        }
    }


    private WaitForFixedUpdate wait = new WaitForFixedUpdate();

    public IEnumerator SpawnCoroutine()
    {
        if (!spawnPlayed)
        {
            yield return new WaitForSeconds(waitBeforeSpawnAnimation);
            
            SoundPlayer.instance.PlaySound(shakeSound);

            // Assumes each part set has at least four parts, indices 0 to 3.
            int[] partsToShake = new int[4] { 0, 1, 2, 3 };
            AnimKey refKey = keys[0];

            for (float t = 0; t < 1; t += Time.fixedDeltaTime / spawnShakeDuration)
            {
                // Each fixed step yields before applying the offset, and t advances by
                // fixedDeltaTime/spawnShakeDuration, so the shake lasts about spawnShakeDuration
                // seconds.
                yield return wait;
                float shakeAmount = spawnShakeCurve.Evaluate(t) * spawnShakeAmount;
                ShakeParts(refKey, partsOn, shakeAmount, partsToShake);
                ShakeParts(refKey, partsOff, shakeAmount, partsToShake);
            }
            
            yield return new WaitForSeconds(waitAfterShake);

            SoundPlayer.instance.PlaySound(spawnSound);
            yield return StartCoroutine(KeyToKeyTransitionCoroutine(spawnAnimParams));

            // Both roots shake around partsOn's root position and are then set back to it, so the
            // two sets end aligned.
            Vector3 refPos = partsOn.root.localPosition;
            for (float t = 0; t < 1; t += Time.fixedDeltaTime / spawnShakeDuration2)
            {
                yield return wait;
                float shakeAmount = spawnShakeCurve2.Evaluate(t) * spawnShakeAmount2;
                ShakeRoot(refPos, partsOn, shakeAmount);
                ShakeRoot(refPos, partsOff, shakeAmount);
            }

            partsOn.root.localPosition = refPos;
            partsOff.root.localPosition = refPos;
        }

        spawnPlayed = true;
    }

    public IEnumerator OpenMouthCoroutine()
    {
        SoundPlayer.instance.PlaySound(shakeSound);

        int[] partsToShake = new int[4] { 0, 1, 2, 3 };
        // The opening shake jitters the parts around key 1, the pose they hold before the mouth
        // opens.
        AnimKey refKey = keys[1];

        for (float t = 0; t < 1; t += Time.fixedDeltaTime / openMouthShakeDuration)
        {
            yield return wait;
            float shakeAmount = openMouthShakeCurve.Evaluate(t) * openMouthShakeAmount;
            ShakeParts(refKey, partsOn, shakeAmount, partsToShake);
            ShakeParts(refKey, partsOff, shakeAmount, partsToShake);
        }

        SoundPlayer.instance.PlaySound(openSound);
        yield return StartCoroutine(KeyToKeyTransitionCoroutine(openMouthAnimParams));

        yield return new WaitForSeconds(openMouthWait);
    }

    public IEnumerator CloseMouthCoroutine()
    {
        SoundPlayer.instance.PlaySound(closeSound);
        yield return StartCoroutine(KeyToKeyTransitionCoroutine(closeMouthAnimParams));
    }




    private IEnumerator KeyToKeyTransitionCoroutine(AnimParams animParams)
    {
        // Example: order {2,0,1}, stepDuration 0.5 and waitBetweenSteps 0.2 start the parts at 0,
        // 0.2 and 0.4 s. The loop ends at 0.6 s and the extra 0.3 s wait covers the last part
        // until 0.9 s.
        WaitForSeconds w = new WaitForSeconds(animParams.waitBetweenSteps);
        for(int i = 0; i < animParams.order.Length; i++)
        {
            StartCoroutine(PositionToPositionTransitionCoroutine(animParams, animParams.order[i]));
            yield return w;
        }

        if(animParams.waitBetweenSteps < animParams.stepDuration)
        {
            yield return new WaitForSeconds(animParams.stepDuration - animParams.waitBetweenSteps);
        }
    }

    private IEnumerator PositionToPositionTransitionCoroutine(AnimParams animParams, int index)
    {
        AnimKey key1, key2;
        key1 = keys[animParams.key1];
        key2 = keys[animParams.key2];

        Vector3 startL = key1.positions[index];
        Vector3 endL = key2.positions[index];

        // A part that does not move between the two keys ends at once, and its camera shake does
        // not play.
        if(startL == endL)
        {
            yield break;
        }

        Vector3 startR = MirrorVector(startL);
        Vector3 endR = MirrorVector(endL);

        for (float t = 0; t < 1; t += Time.fixedDeltaTime / animParams.stepDuration)
        {
            yield return wait;
            // The curve sets the easing; LerpUnclamped lets curve values outside 0 to 1 overshoot
            // the key positions.
            float f = animParams.curve.Evaluate(t);
            Vector3 tempL = Vector3.LerpUnclamped(startL, endL, f);
            Vector3 tempR = Vector3.LerpUnclamped(startR, endR, f);
            partsOn.partsL[index].localPosition = tempL;
            partsOn.partsR[index].localPosition = tempR;
            partsOff.partsL[index].localPosition = tempL;
            partsOff.partsR[index].localPosition = tempR;
        }

        // Snaps to the exact end pose, because t stops short of 1.
        partsOn.partsL[index].localPosition = endL;
        partsOn.partsR[index].localPosition = endR;
        partsOff.partsL[index].localPosition = endL;
        partsOff.partsR[index].localPosition = endR;

        PlayShakeCamera(index, animParams);
    }

    private void PlayShakeCamera(int index, AnimParams animParams)
    {
        // Returns on the first shake key that lists this step, so a step triggers at most one
        // camera shake.
        for (int i = 0; i < animParams.shakeKeys.Length; i++)
        {
            ShakeKey shakeKey = animParams.shakeKeys[i];
            for (int j = 0; j < shakeKey.steps.Length; j++)
            {
                if (shakeKey.steps[j] == index)
                {
                    StackableShake.instance.Shake(shakeKey.shake);
                    return;
                }
            }
        }
    }

    private void ApplyKey(int index, Boss06Phase1Parts parts)
    {
        for(int i=0; i<parts.partsL.Length; i++)
        {
            Vector3 pos = keys[index].positions[i];
            parts.partsL[i].localPosition = pos;
            parts.partsR[i].localPosition = MirrorVector(pos);
        }
    }

    private void ShakeParts(AnimKey refKey, Boss06Phase1Parts parts, float amount, int[] selectedParts)
    {
        for (int i = 0; i < selectedParts.Length; i++)
        {
            Vector3 refPos = refKey.positions[selectedParts[i]];
            // The left and right sides get separate random offsets, so a shaking pair is not
            // mirrored.
            parts.partsL[selectedParts[i]].localPosition = refPos + (RandomVector() * amount);
            parts.partsR[selectedParts[i]].localPosition = MirrorVector(refPos) + (RandomVector() * amount);
        }
    }

    private void ShakeRoot(Vector3 refPos, Boss06Phase1Parts parts, float amount)
    {
        parts.root.localPosition = refPos + (RandomVector() * amount);
    }

    private Vector3 RandomVector()
    {
        // Each offset falls in the square from -1 to 1 on x and y, scaled by the shake amount; z
        // stays unchanged.
        return new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0);
    }

    private Vector3 MirrorVector(Vector3 vector)
    {
        vector.x = -vector.x;
        return vector;
    }
}
