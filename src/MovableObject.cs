/*
 * Moves a group of elements between their start and end local positions, one full transition per
 * Activate, alternating direction each time. Initialize captures each element's start position,
 * and Enable snaps all of them to the start or end side according to startingStat.
 * ActivateCoroutine plays the transition with a looping sound whose pitch follows a curve, then
 * plays an end sound and an optional shake.
 */
using System.Collections;
using UnityEngine;

public class MovableObject : LevelComponent
{
    [SerializeField]
    bool startingStat;

    [SerializeField]
    MovableObjectElement[] movableObjectElements;

    [SerializeField]
    AnimationCurve curve;

    [SerializeField]
    float speed;

    [SerializeField]
    StackableShakeData stackableShakeData;

    [SerializeField]
    SoundData startSound;

    [SerializeField]
    SoundData loopSound;

    [SerializeField]
    AnimationCurve loopSoundPitchCurve;

    [SerializeField]
    SoundData endSound;

    /// <summary>
    /// stat is true while the elements sit at their end positions; it flips at the end of each
    /// transition.
    /// </summary>
    bool stat;
    Coroutine activateCoroutine;
    int count;

    public override void Initialize()
    {
        base.Initialize();

        count = movableObjectElements.Length;
        for(int i = 0; i < count; ++i)
        {
            movableObjectElements[i].startLocalPosition = movableObjectElements[i].trsf.localPosition;
        }
    }

    public override void Enable()
    {
        for(int i = 0; i < count; ++i)
        {
            MovableObjectElement m = movableObjectElements[i];
            if(startingStat)
            {
                stat = true;
                m.trsf.localPosition = m.endLocalPosition;
            }
            else
            {
                stat = false;
                m.trsf.localPosition = m.startLocalPosition;
            }
        }
    }

    void OnDisable()
    {
        // Unity stops coroutines when the object is deactivated, so the loop sound is stopped and
        // the coroutine reference cleared here, letting Activate start again after re-enabling.
        SoundPlayer.instance.StopSound(ref loopSoundIndex);
        activateCoroutine = null;
    }

    public override void Activate()
    {
        base.Activate();
        
        // Activations that arrive while a transition is running are ignored, not queued.
        if(activateCoroutine == null)
        {
            activateCoroutine = StartCoroutine(ActivateCoroutine());
        }
    }
    /// <summary>
    /// −1 means no loop sound is playing; pitch is only updated when the index is non-negative.
    /// </summary>
    int loopSoundIndex = -1;
    IEnumerator ActivateCoroutine()
    {
        SoundPlayer.instance.PlaySound(startSound);
        loopSoundIndex = SoundPlayer.instance.PlaySound(loopSound);

        // Advances with the physics clock: each step adds fixedDeltaTime × speed. With speed 0.5
        // and fixedDeltaTime 0.02, a transition takes 100 steps, about 2 s.
        WaitForFixedUpdate wait = new WaitForFixedUpdate();
        float timer;
        if(stat)
        {
            timer = 0.0f;
            while (timer < 1.0f)
            {
                float value = curve.Evaluate(timer);
                for(int i = 0; i < count; ++i)
                {
                    MovableObjectElement m = movableObjectElements[i];
                    // LerpUnclamped lets curve values outside 0 to 1 overshoot past either
                    // position.
                    m.trsf.localPosition = Vector3.LerpUnclamped(m.endLocalPosition, m.startLocalPosition, value);
                }
                if(loopSoundIndex >= 0)
                {
                    // The pitch curve is read backwards on the return trip, so the pitch mirrors
                    // the outward transition.
                    float pitch = loopSoundPitchCurve.Evaluate(1.0f - timer);
                    SoundPlayer.instance.SetAudioPitch(loopSoundIndex, pitch);
                }
                yield return wait;
                timer += Time.fixedDeltaTime * speed;
            }
            // Snaps to the exact positions, because the loop ends before timer reaches 1.
            for (int i = 0; i < count; ++i)
            {
                MovableObjectElement m = movableObjectElements[i];
                m.trsf.localPosition = m.startLocalPosition;
            }
        }
        else
        {
            timer = 0.0f;
            while (timer < 1.0f)
            {
                float value = curve.Evaluate(timer);
                for (int i = 0; i < count; ++i)
                {
                    MovableObjectElement m = movableObjectElements[i];
                    m.trsf.localPosition = Vector3.LerpUnclamped(m.startLocalPosition, m.endLocalPosition, value);
                }
                if (loopSoundIndex >= 0)
                {
                    float pitch = loopSoundPitchCurve.Evaluate(timer);
                    SoundPlayer.instance.SetAudioPitch(loopSoundIndex, pitch);
                }
                yield return wait;
                timer += Time.fixedDeltaTime * speed;
            }
            for (int i = 0; i < count; ++i)
            {
                MovableObjectElement m = movableObjectElements[i];
                m.trsf.localPosition = m.endLocalPosition;
            }
        }
        SoundPlayer.instance.StopSound(ref loopSoundIndex);
        SoundPlayer.instance.PlaySound(endSound);

        if(stackableShakeData != null)
        {
            StackableShake.instance.Shake(stackableShakeData);
        }

        // Flipping stat here makes the next Activate move the other way.
        stat = !stat;
        activateCoroutine = null;
    }

    /// <summary>
    /// endLocalPosition is set in the inspector; startLocalPosition is captured from the transform
    /// in Initialize.
    /// </summary>
    [System.Serializable]
    class MovableObjectElement
    {
        public Transform trsf;
        public Vector3 endLocalPosition = new Vector3(0.0f, 0.0f, 0.0f);
        [HideInInspector]
        public Vector3 startLocalPosition = new Vector3(0.0f, 0.0f, 0.0f);
    }
}
