/*
 * Controls the game's audio through named parameters exposed on one AudioMixer and plays music
 * through the DynamicMusicPlayer. Volumes are kept linear and converted to decibels with
 * MathUtilities whenever they are written to the mixer. Each gradual change runs as a coroutine
 * whose handle is kept in a field. A new request stops the previous coroutine of its kind, and a
 * finished coroutine clears its own handle, so a non-null handle means that change is still
 * running. Music changes chain a fade-out and a fade-in through those handles, with currentVolume
 * as the player's master level in between.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class SoundManager : MonoBehaviour
{
    public DynamicMusicPlayer dynamicMusicPlayer;
    public AudioMixer mainAudioMixer;

    /// <summary>
    /// Primary clip of the last requested music, used to ignore repeated requests for the same
    /// piece.
    /// </summary>
    private AudioClip currentClip;
    /// <summary>
    /// The master music level passed to the player's SetVolume. An interrupted fade leaves it where
    /// it stopped, and the next fade starts from there.
    /// </summary>
    private float currentVolume;

    public float mainVolume;
    public float soundVolume;
    public float musicVolume;

    /// <summary>
    /// While true, the game sound group is muted but UI sounds keep their volume.
    /// </summary>
    private bool inMenu;

    private static string soundVolumeString = "SoundVolume";
    private static string mainVolumeString = "MainVolume";
    private static string uISoundVolumeString = "UISoundVolume";
    private static string musicVolumeString = "MusicVolume";
    private static string soundPitchString = "SoundPitch";
    private static string musicHighPassCutOff = "MusicHighPassCutOff";

    private Coroutine startMusicCoroutine;
    private Coroutine stopMusicCoroutine;
    private Coroutine changeMusicCoroutine;
    private Coroutine fadeSoundVolumeCoroutine;
    private Coroutine fadeMainVolumeCoroutine;
    private Coroutine setSoundPitchCoroutine;
    private Coroutine setMusicCutOffFrequencyCoroutine;


    private void Start()
    {
        currentVolume = 0;
        inMenu = true;
        SetVolumes();
    }

    private void OnEnable()
    {
        // Reapplies volumes whenever preferences are loaded, and unsubscribes in OnDisable.
        SaveManager.OnLoad += SetVolumes;
    }

    private void OnDisable()
    {
        SaveManager.OnLoad -= SetVolumes;
    }

    /// <summary>
    /// Restores the game sound level at once, without fading and without clearing inMenu.
    /// </summary>
    public void EnableTestMode()
    {
        mainAudioMixer.SetFloat(soundVolumeString, MathUtilities.LinearToDecibel(soundVolume));
    }

    /// <summary>
    /// Fades the game sound group to 0, or back to the preference level, over half a second of
    /// unscaled time.
    /// </summary>
    public void EnterMenu(bool enter)
    {
        if(enter)
        {
            SetSoundVolume(0, .5f);
            inMenu = true;
        }
        else
        {
            SetSoundVolume(soundVolume, .5f);
            inMenu = false;
        }
    }

    public void SetVolumes()
    {
        mainVolume = SaveManager.instance.preferences.mainVolume;
        soundVolume = SaveManager.instance.preferences.soundVolume;
        musicVolume = SaveManager.instance.preferences.musicVolume;
        if(inMenu)
        {
            mainAudioMixer.SetFloat(soundVolumeString, MathUtilities.LinearToDecibel(0));
        }
        else
        {
            mainAudioMixer.SetFloat(soundVolumeString, MathUtilities.LinearToDecibel(soundVolume));
        }
        mainAudioMixer.SetFloat(mainVolumeString, MathUtilities.LinearToDecibel(mainVolume));
        // UI sounds use soundVolume even in the menu, so menu sounds stay audible while game
        // sounds are muted.
        mainAudioMixer.SetFloat(uISoundVolumeString, MathUtilities.LinearToDecibel(soundVolume));
        mainAudioMixer.SetFloat(musicVolumeString, MathUtilities.LinearToDecibel(musicVolume));
    }

    /// <summary>
    /// Stopping the old fade first keeps one fade per parameter. The new fade reads the mixer's
    /// current value, so an interrupted fade continues from where it stopped.
    /// </summary>
    public void SetSoundVolume(float volume, float duration)
    {
        if(fadeSoundVolumeCoroutine != null)
        {
            StopCoroutine(fadeSoundVolumeCoroutine);
        }
        fadeSoundVolumeCoroutine = StartCoroutine(FadeSoundVolumeCoroutine(volume, duration));
    }

    public void SetMainVolume(float volume, float duration)
    {
        if(fadeMainVolumeCoroutine != null)
        {
            StopCoroutine(fadeMainVolumeCoroutine);
        }
        fadeMainVolumeCoroutine = StartCoroutine(FadeMainVolumeCoroutine(volume, duration));
    }

    private void StartMusic(AudioClip mainClip, AudioClip secondaryClip, float duration)
    {
        if(startMusicCoroutine != null)
        {
            StopCoroutine(startMusicCoroutine);
        }
        startMusicCoroutine = StartCoroutine(StartMusicCoroutine(mainClip, secondaryClip, duration));
    }

    private void StopMusic(float duration)
    {
        if(stopMusicCoroutine != null)
        {
            StopCoroutine(stopMusicCoroutine);
        }
        stopMusicCoroutine = StartCoroutine(StopMusicCoroutine(duration));
    }

    /// <summary>
    /// Returns early when the same primary clip is requested again, even during a change still in
    /// progress, because currentClip is set before the change finishes. A null clip after a
    /// non-null one fades the music out and starts nothing.
    /// </summary>
    public void ChangeMusic(AudioClip primaryClip, AudioClip secondaryClip, float stopDuration, float startDuration)
    {
        if(primaryClip == currentClip)
        {
            return;
        }
        // The stopped coroutines never reach their own handle reset, so the handles are cleared
        // here to keep the waits in ChangeMusicCoroutine accurate.
        if(changeMusicCoroutine != null)
        {
            StopCoroutine(changeMusicCoroutine);
            changeMusicCoroutine = null;
        }
        if(startMusicCoroutine != null)
        {
            StopCoroutine(startMusicCoroutine);
            startMusicCoroutine = null;
        }
        if(stopMusicCoroutine != null)
        {
            StopCoroutine(stopMusicCoroutine);
            stopMusicCoroutine = null;
        }
        currentClip = primaryClip;
        changeMusicCoroutine = StartCoroutine(ChangeMusicCoroutine(primaryClip, secondaryClip, stopDuration, startDuration));
    }

    public void SetSoundPitch(float pitch, float duration)
    {
        if(setSoundPitchCoroutine != null)
        {
            StopCoroutine(setSoundPitchCoroutine);
        }
        setSoundPitchCoroutine = StartCoroutine(SetSoundPitchCoroutine(pitch, duration));
    }

    /// <summary>
    /// Shares its handle with SetSoundPitch, so either call cancels the other.
    /// </summary>
    public void SetSoundPitchIgnorePause(float pitch, float duration)
    {
        if(setSoundPitchCoroutine != null)
        {
            StopCoroutine(setSoundPitchCoroutine);
        }
        setSoundPitchCoroutine = StartCoroutine(SetSoundPitchIgnorePauseCoroutine(pitch, duration));
    }

    public void SetMusicCutOffFrequency(float cutOff, float duration, float curve)
    {
        if(setMusicCutOffFrequencyCoroutine != null)
        {
            StopCoroutine(setMusicCutOffFrequencyCoroutine);
        }
        setMusicCutOffFrequencyCoroutine = StartCoroutine(SetMusicCutOffFrequencyCoroutine(cutOff, duration, curve));
    }

    public void SetMusicCutOffFrequencyIgnorePause(float cutOff, float duration, float curve)
    {
        if(setMusicCutOffFrequencyCoroutine != null)
        {
            StopCoroutine(setMusicCutOffFrequencyCoroutine);
        }
        setMusicCutOffFrequencyCoroutine = StartCoroutine(SetMusicCutOffFrequencyIgnorePauseCoroutine(cutOff, duration, curve));
    }

    private IEnumerator StartMusicCoroutine(AudioClip mainClip, AudioClip secondaryClip, float duration)
    {
        // Play resets the player's master level to 1. The loop's first pass at t = 0 sets it back
        // to startVolume within the same frame, before the first yield.
        dynamicMusicPlayer.SetVolume(currentVolume);
        dynamicMusicPlayer.SetClips(mainClip, secondaryClip);
        dynamicMusicPlayer.Play();
        float startVolume = currentVolume;
        float endVolume = 1;
        for(float t = 0; t < 1; t += Time.unscaledDeltaTime / duration)
        {
            // Smoothstep easing: t = 0.25 gives 0.15625 of the way and t = 0.5 gives 0.5. Unscaled
            // time keeps music fades running while the time scale is 0.
            currentVolume = Mathf.Lerp(startVolume, endVolume, t * t * (3f - 2f * t));
            dynamicMusicPlayer.SetVolume(currentVolume);
            yield return null;
        }
        currentVolume = endVolume;
        dynamicMusicPlayer.SetVolume(currentVolume);
        startMusicCoroutine = null;
    }

    private IEnumerator StopMusicCoroutine(float duration)
    {
        float startVolume = currentVolume;
        float endVolume = 0;
        for(float t = 0; t < 1; t += Time.unscaledDeltaTime / duration)
        {
            currentVolume = Mathf.Lerp(startVolume, endVolume, t * t * (3f - 2f * t));
            dynamicMusicPlayer.SetVolume(currentVolume);
            yield return null;
        }
        currentVolume = endVolume;
        dynamicMusicPlayer.SetVolume(currentVolume);
        // Clearing the clips makes Play return early and CrossFade do nothing until new clips are
        // set.
        dynamicMusicPlayer.Stop();
        dynamicMusicPlayer.SetClips(null, null);
        stopMusicCoroutine = null;
    }

    private IEnumerator ChangeMusicCoroutine(AudioClip mainClip, AudioClip secondaryClip, float stopDuration, float startDuration)
    {
        // Fades out only if the main source is playing, and waits for StopMusicCoroutine to clear
        // its handle before starting the new music.
        if(dynamicMusicPlayer.IsPlaying())
        { 
            StopMusic(stopDuration);
            while(stopMusicCoroutine != null)
            {
                yield return null;
            }
        }
        if(mainClip != null)
        {
            StartMusic(mainClip, secondaryClip, startDuration);
            while(startMusicCoroutine != null)
            {
                yield return null;
            }
        }
        changeMusicCoroutine = null;
    }

    private IEnumerator SetSoundPitchCoroutine(float pitch, float duration)
    {
        mainAudioMixer.GetFloat(soundPitchString, out float currentSoundPitch);
        for(float t = 0; t < 1; t += Time.unscaledDeltaTime / duration)
        {
            // While paused, the inner loop yields without advancing t, so pause time adds to the
            // duration.
            while(GameManager.instance.gamePaused)
            {
                yield return null;
            }
            mainAudioMixer.SetFloat(soundPitchString, Mathf.Lerp(currentSoundPitch, pitch, t));
            yield return null;
        }
        mainAudioMixer.SetFloat(soundPitchString, pitch);
        setSoundPitchCoroutine = null;
    }

    private IEnumerator SetSoundPitchIgnorePauseCoroutine(float pitch, float duration)
    {
        mainAudioMixer.GetFloat(soundPitchString, out float currentSoundPitch);
        for(float t = 0; t < 1; t += Time.unscaledDeltaTime / duration)
        {
            mainAudioMixer.SetFloat(soundPitchString, Mathf.Lerp(currentSoundPitch, pitch, t));
            yield return null;
        }
        mainAudioMixer.SetFloat(soundPitchString, pitch);
        setSoundPitchCoroutine = null;
    }

    private IEnumerator SetMusicCutOffFrequencyCoroutine(float cutoff, float duration, float curve)
    {
        mainAudioMixer.GetFloat(musicHighPassCutOff, out float currentCutoffFrequency);
        for(float t = 0; t < 1; t += Time.unscaledDeltaTime / duration)
        {
            while(GameManager.instance.gamePaused)
            {
                yield return null;
            }
            // Pow shapes the progress. With curve 2 and t = 0.5, a move from 10 to 1000 reaches 10
            // + 990 × 0.25 = 257.5; curve 1 is linear.
            mainAudioMixer.SetFloat(musicHighPassCutOff, Mathf.Lerp(currentCutoffFrequency, cutoff, Mathf.Pow(t, curve)));
            yield return null;
        }
        mainAudioMixer.SetFloat(musicHighPassCutOff, cutoff);
        setMusicCutOffFrequencyCoroutine = null;
    }

    private IEnumerator SetMusicCutOffFrequencyIgnorePauseCoroutine(float cutoff, float duration, float curve)
    {
        mainAudioMixer.GetFloat(musicHighPassCutOff, out float currentCutoffFrequency);
        for(float t = 0; t < 1; t += Time.unscaledDeltaTime / duration)
        {
            mainAudioMixer.SetFloat(musicHighPassCutOff, Mathf.Lerp(currentCutoffFrequency, cutoff, Mathf.Pow(t, curve)));
            yield return null;
        }
        mainAudioMixer.SetFloat(musicHighPassCutOff, cutoff);
        setMusicCutOffFrequencyCoroutine = null;
    }

    private IEnumerator FadeSoundVolumeCoroutine(float targetVolume, float duration)
    {
        // The mixer holds decibels, so the start value is converted to linear, interpolated there,
        // and converted back each frame.
        mainAudioMixer.GetFloat(soundVolumeString, out float startVolume);
        startVolume = MathUtilities.DecibelToLinear(startVolume);

        for(float t = 0; t < 1; t += Time.unscaledDeltaTime / duration)
        {
            float volume = Mathf.Lerp(startVolume, targetVolume, t);
            mainAudioMixer.SetFloat(soundVolumeString, MathUtilities.LinearToDecibel(volume));
            yield return null;
        }
        mainAudioMixer.SetFloat(soundVolumeString, MathUtilities.LinearToDecibel(targetVolume));
        fadeSoundVolumeCoroutine = null;
    }

    private IEnumerator FadeMainVolumeCoroutine(float targetVolume, float duration)
    {
        mainAudioMixer.GetFloat(mainVolumeString, out float startVolume);
        startVolume = MathUtilities.DecibelToLinear(startVolume);

        for(float t = 0; t < 1; t += Time.unscaledDeltaTime / duration)
        {
            float volume = Mathf.Lerp(startVolume, targetVolume, t);
            mainAudioMixer.SetFloat(mainVolumeString, MathUtilities.LinearToDecibel(volume));
            yield return null;
        }
        mainAudioMixer.SetFloat(mainVolumeString, MathUtilities.LinearToDecibel(targetVolume));
        fadeMainVolumeCoroutine = null;
    }
}
