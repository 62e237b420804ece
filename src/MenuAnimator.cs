/*
 * Moves and scales a list of RectTransforms between start and end states for menu in and out
 * transitions. Animate stops any running animation, then either snaps to the final state or starts
 * AnimateCoroutine. AnimateCoroutine resets the items to their initial state, starts one coroutine
 * per item and waits on a shared counter. It then snaps to the final state and sets
 * animationFinished, which MenuBase polls. In runs go from the start state to the end state and
 * out runs go from end to start, and both sample their curve against the same start-to-end lerp.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuAnimator : MonoBehaviour
{
    #region VARIABLES STRUCTS
    [Serializable]
    public class AnimatedObject
	{
        public float inDelay;
        public float outDelay;
        /// <summary>
        /// Real-time seconds for the curve's time to go from 0 to 1; in and out both use it.
        /// </summary>
        public float animationDuration;

        public AnimationCurve inCurve;
        public AnimationCurve outCurve;

        public SoundData inSound;
        public SoundData outSound;

        public float inPitch;
        public float outPitch;
    }

    [Serializable]
    public class AnimatedRectTransform : AnimatedObject
    {
        public RectTransform rectTransform;

        public Vector2 startPosition;
        public Vector2 endPosition;

        /// <summary>
        /// The default scale of one leaves items unscaled unless it is changed.
        /// </summary>
        public Vector3 startSize = new Vector3(1, 1, 1);
        public Vector3 endSize = new Vector3(1, 1, 1);
    }
    #endregion


    [SerializeField]
    private AnimatedRectTransform[] animatedRectTransforms;

    [HideInInspector]
    public bool animationFinished;

    /// <summary>
    /// Length cached in Awake and used by every loop below.
    /// </summary>
    private int animatedRectTransformsLength;

    private int runningCoroutinesCount;


    private void Awake()
    {
        this.animatedRectTransformsLength = this.animatedRectTransforms.Length;
        for (int i = 0; i < this.animatedRectTransformsLength; i++)
        {
            AnimatedRectTransform art = this.animatedRectTransforms[i];
            art.rectTransform.anchoredPosition = art.startPosition;
            art.rectTransform.localScale = art.startSize;
        }
        // Starts true so that a poll made before any animation does not wait.
        this.animationFinished = true;
    }
    public void Animate(bool isIN, bool skip)
    {
        // StopAllCoroutines kills item coroutines before they can decrement, so the counter is
        // reset here.
        this.runningCoroutinesCount = 0;
        this.animationFinished = false;
        this.StopAllCoroutines();

        if (skip)
        {
            this.SetFinalStat(isIN);
        }
        else
        {
            this.StartCoroutine(this.AnimateCoroutine(isIN));
        }
    }


    private void SetInitialStat(bool isIN)
    {
        if (isIN)
        {
            for (int i = 0; i < this.animatedRectTransformsLength; i++)
            {
                AnimatedRectTransform art = this.animatedRectTransforms[i];
                art.rectTransform.anchoredPosition = art.startPosition;
                art.rectTransform.localScale = art.startSize;
            }
        }
        else
        {
            for (int i = 0; i < this.animatedRectTransformsLength; i++)
            {
                AnimatedRectTransform art = this.animatedRectTransforms[i];
                art.rectTransform.anchoredPosition = art.endPosition;
                art.rectTransform.localScale = art.endSize;
            }
        }
    }
    private void SetFinalStat(bool isIN)
    {
        if (isIN)
        {
            for (int i = 0; i < this.animatedRectTransformsLength; i++)
            {
                AnimatedRectTransform art = this.animatedRectTransforms[i];
                art.rectTransform.anchoredPosition = art.endPosition;
                art.rectTransform.localScale = art.endSize;
            }
        }
        else
        {
            for (int i = 0; i < this.animatedRectTransformsLength; i++)
            {
                AnimatedRectTransform art = this.animatedRectTransforms[i];
                art.rectTransform.anchoredPosition = art.startPosition;
                art.rectTransform.localScale = art.startSize;
            }
        }
    }
    private IEnumerator AnimateCoroutine(bool isIN)
    {
        this.animationFinished = false;
        this.SetInitialStat(isIN);

        for (int i = 0; i < this.animatedRectTransformsLength; i++)
        {
            // StartCoroutine runs each item until its first yield, so the counter is already
            // raised before the wait loop checks it; with zero items the loop is skipped and the
            // final state is set at once.
            this.StartCoroutine(this.AnimatedRectTransformCoroutine(this.animatedRectTransforms[i], isIN));
        }

        while (this.runningCoroutinesCount > 0)
        {
            yield return null;
        }

        this.SetFinalStat(isIN);

        this.animationFinished = true;
    }
    private IEnumerator AnimatedRectTransformCoroutine(AnimatedRectTransform art, bool isIN)
    {
        this.runningCoroutinesCount += 1;
        AnimationCurve curve;
        if (isIN)
        {
            curve = art.inCurve;
            // Delays use real time, so animations still run while timeScale is 0.
            yield return new WaitForSecondsRealtime(art.inDelay);

            // The sound plays once, after the delay, as the motion begins.
            if (art.inSound != null)
			{
                SoundPlayer.instance.PlaySoundAndOverridePitch(art.inSound, art.inPitch);
            }
        }
        else
        {
            curve = art.outCurve;
            yield return new WaitForSecondsRealtime(art.outDelay);

            if (art.outSound != null)
			{
                SoundPlayer.instance.PlaySoundAndOverridePitch(art.outSound, art.outPitch);
            }
        }

        float timer = 0;
        while (timer < 1)
        {
            // The curve is sampled before the frame's yield. For example, animationDuration 0.5 at
            // 60 fps advances timer by about 0.033 per frame, which takes about 30 frames.
            float f = curve.Evaluate(timer);

            // The unclamped lerp lets curve values outside 0 to 1 overshoot. On an out run, values
            // near 1 put the item near endPosition, where SetInitialStat placed it, and values
            // near 0 put it near startPosition, where SetFinalStat leaves it.
            art.rectTransform.anchoredPosition = Vector2.LerpUnclamped(art.startPosition, art.endPosition, f);
            art.rectTransform.localScale = Vector3.LerpUnclamped(art.startSize, art.endSize, f);

            yield return null;

            timer = timer + (Time.unscaledDeltaTime / art.animationDuration);
        }

        // When the count reaches zero, AnimateCoroutine applies the final state, which also
        // replaces the last sample taken below 1.
        this.runningCoroutinesCount -= 1;
    }


}
