/*
 * Plays two music layers on two audio sources that start together, and blends between the layers
 * by moving per-source fade weights instead of restarting clips. Each source's real volume is its
 * weight in audioSourcesVolumeFades times the shared master level in currentVolume. SetVolume
 * scales the whole mix, while CrossFadeCoroutine moves the weights. Callers set clips with
 * SetClips, then call Play, then CrossFade. Play resets the weights and the master level and
 * cancels any running fade.
 */
using System.Collections;
using UnityEngine;

public class DynamicMusicPlayer : MonoBehaviour
{
    [System.Serializable]
    public struct DynamicMusic
    {
        public AudioClip primaryMusic;
        public AudioClip secondaryMusic;
    }

    /// <summary>
    /// Index 0 holds the main clip and index 1 the secondary clip, and every method indexes both
    /// directly.
    /// </summary>
    [SerializeField] private AudioSource[] audioSources;

    public float[] audioSourcesVolumeFades = new float[2];
    public int currentAudioSource;

    private float currentVolume;
    private Coroutine crossFadeCoroutine;


    private void ResetComponent()
    {
        StopAllCoroutines();
        crossFadeCoroutine = null;
        currentAudioSource = 0;
        audioSourcesVolumeFades[0] = 1.0f;
        audioSourcesVolumeFades[1] = 0.0f;
        SetVolume(1.0f);
    }

    public void SetClips(AudioClip mainClip, AudioClip secondaryClip)
    {
        audioSources[0].clip = mainClip;
        audioSources[1].clip = secondaryClip;
    }

    public void SetVolume(float volume)
    {
        currentVolume = volume;
        audioSources[0].volume = audioSourcesVolumeFades[0] * currentVolume;
        audioSources[1].volume = audioSourcesVolumeFades[1] * currentVolume;
    }

    public void Play()
    {
        if(audioSources[0].clip == null)
        {
            return;
        }
        ResetComponent();
        audioSources[0].Play();
        // The secondary layer starts at weight 0 alongside the main one, so a later crossfade
        // finds it at the same playback position.
        if(audioSources[1].clip != null)
        {
            audioSources[1].Play();
        }
    }

    public void Stop()
    {
        audioSources[0].Stop();
        audioSources[1].Stop();
    }

    public bool IsPlaying()
    {
        return audioSources[0].isPlaying;
    }

    /// <summary>
    /// targetAudioSource is only compared with currentAudioSource, and the fade always swaps to the
    /// other source. A running fade is cancelled, and the new one starts from the weights it
    /// reached.
    /// </summary>
    public void CrossFade(float duration, int targetAudioSource)
    {
        if(targetAudioSource == currentAudioSource)
        {
            return;
        }
        if(audioSources[1].clip == null)
        {
            return;
        }
        if(crossFadeCoroutine != null)
        {
            StopCoroutine(crossFadeCoroutine);
        }
        crossFadeCoroutine = StartCoroutine(CrossFadeCoroutine(duration));
    }

    public void ChangePitch(float pitch)
    {
        audioSources[0].pitch = pitch;
        audioSources[1].pitch = pitch;
    }

    public void ChangeVolume(float volume)
    {
        audioSources[0].volume = volume;
        audioSources[1].volume = volume;
    }

    /// <summary>
    /// Scales timing by 44100, floors it and compares it with the main source's sample position:
    /// timing 2 gives 88200.
    /// </summary>
    public bool GetMusicTiming(float timing)
    {
        return audioSources[0].timeSamples > Mathf.FloorToInt(timing * 44100.0f);
    }

    private IEnumerator CrossFadeCoroutine(float duration)
    {
        int previousAudioSource = currentAudioSource;
        currentAudioSource = 1 - currentAudioSource;
        float normalizedVolume1 = audioSourcesVolumeFades[previousAudioSource];
        float normalizedVolume2 = audioSourcesVolumeFades[currentAudioSource];
        // Scaled deltaTime halts the fade while the time scale is 0. With duration 2 at 60 frames
        // per second, the fade takes about 120 frames.
        for(float t = 0; t < 1; t += Time.deltaTime / duration)
        {
            audioSourcesVolumeFades[previousAudioSource] = Mathf.Lerp(normalizedVolume1, 0.0f, t);
            audioSourcesVolumeFades[currentAudioSource] = Mathf.Lerp(normalizedVolume2, 1.0f, t);
            audioSources[previousAudioSource].volume = audioSourcesVolumeFades[previousAudioSource] * currentVolume;
            audioSources[currentAudioSource].volume = audioSourcesVolumeFades[currentAudioSource] * currentVolume;
            yield return null;
        }
        audioSourcesVolumeFades[previousAudioSource] = 0.0f;
        audioSourcesVolumeFades[currentAudioSource] = 1.0f;
        audioSources[previousAudioSource].volume = audioSourcesVolumeFades[previousAudioSource] * currentVolume;
        audioSources[currentAudioSource].volume = audioSourcesVolumeFades[currentAudioSource] * currentVolume;
        crossFadeCoroutine = null;
    }
}
