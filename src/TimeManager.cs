/*
 * Controls Time.timeScale: a base speed taken from saved preferences, pausing to zero, and a
 * slow-motion effect that eases down, holds, then eases back while sound pitch and music cutoff
 * follow. currentTimeScale holds the scale to restore on unpause, so pausing during a ramp keeps
 * the value reached so far. Each public entry point stops running coroutines first, so only one
 * ramp is active at a time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

public class TimeManager : MonoBehaviour
{
    [SerializeField]
    private SoundData       slowDownSound = null;
    [SerializeField]
    private float           slowDownTimeScale;
    [SerializeField]
    private float           slowDownInDuration;
    [SerializeField]
    private float           slowDownHoldDuration;
    [SerializeField]
    private float           slowDownOutDuration;
    [SerializeField]
    private float           slowDownSoundPitch;
    [SerializeField]
    private float           slowDownMusicCutoff;
    [SerializeField]
    private float           inCurve;
    [SerializeField]
    private float           outCurve;

    private float initialTimeScale;
    private float currentTimeScale;

    private void Awake()
    {
        // A zero or negative saved speed is replaced by 1 in the preferences object, so time never
        // starts frozen or running backwards.
        if(SaveManager.instance.preferences.gameSpeed <= 0)
            SaveManager.instance.preferences.gameSpeed = 1;

        initialTimeScale = SaveManager.instance.preferences.gameSpeed;

        ResetComponent();
    }

    public void SetInitialTimeScale()
    {
        // Unlike ResetComponent, this leaves Time.timeScale alone; the new scale takes effect at
        // the next PauseTime(false) or ramp.
        StopAllCoroutines();

        initialTimeScale = SaveManager.instance.preferences.gameSpeed;
        currentTimeScale = initialTimeScale;

        MainManager.instance.soundManager.SetSoundPitchIgnorePause(1, 0.5f);
        MainManager.instance.soundManager.SetMusicCutOffFrequencyIgnorePause(10, 1, 1);
    }

    public void ResetComponent()
    {
        StopAllCoroutines();

        currentTimeScale = initialTimeScale;
        PauseTime(false);

        MainManager.instance.soundManager.SetSoundPitchIgnorePause(1, 0.5f);
        MainManager.instance.soundManager.SetMusicCutOffFrequencyIgnorePause(10, 1, 1);
    }

    public void PauseTime(bool paused)
    {
        if (paused)
            Time.timeScale = 0f;
        else
            Time.timeScale = currentTimeScale;
    }

    public void SlowDown()
    {
        SoundPlayer.instance.PlaySound(slowDownSound);

        StopAllCoroutines();
        StartCoroutine(SlowDownCoroutine());
    }

    /// <summary>
    /// Eases from the current scale to targetTimeScale over duration seconds of real time. While
    /// the game is paused it waits without advancing, so the pause's zero scale is not overwritten.
    /// </summary>
    private IEnumerator SetTimeScaleCoroutine(float targetTimeScale, float duration)
    {
        float previousTimeScale = currentTimeScale;
        float percent = 0f;

        while (percent < 1)
        {
            if (GameManager.instance.gamePaused)
            {
                yield return null;
                continue;
            }

            // Smoothstep 3p² - 2p³: p = 0.25 gives 0.156 and p = 0.5 gives 0.5, so the change
            // starts and ends slowly.
            float easedPercent = percent * percent * (3 - 2 * percent);
            currentTimeScale = Mathf.Lerp(previousTimeScale, targetTimeScale, easedPercent);

            Time.timeScale = currentTimeScale;

            // Unscaled time is used because the scale itself is changing; duration must be above
            // zero.
            percent += Time.unscaledDeltaTime / duration;
            yield return null;
        }

        // After the loop, any pause is waited out so that the exact target is not applied while
        // paused.
        while(GameManager.instance.gamePaused)
        {
            yield return null;
        }

        currentTimeScale = targetTimeScale;
        Time.timeScale = currentTimeScale;
    }

    private IEnumerator SlowDownCoroutine()
    {
        MainManager.instance.soundManager.SetSoundPitch(slowDownSoundPitch, slowDownInDuration);
        MainManager.instance.soundManager.SetMusicCutOffFrequency(slowDownMusicCutoff, slowDownInDuration, inCurve);

        yield return StartCoroutine(SetTimeScaleCoroutine(slowDownTimeScale, slowDownInDuration));
        // A real-time wait is used because scaled time runs slowly during the hold.
        yield return new WaitForSecondsRealtime(slowDownHoldDuration);

        MainManager.instance.soundManager.SetSoundPitch(1, slowDownOutDuration);
        MainManager.instance.soundManager.SetMusicCutOffFrequency(10, slowDownOutDuration, outCurve);

        yield return StartCoroutine(SetTimeScaleCoroutine(initialTimeScale, slowDownOutDuration));
    }
}
