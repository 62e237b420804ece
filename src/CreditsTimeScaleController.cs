/*
 * Lets players speed up the credits by holding any controller button. The time scale eases toward
 * maxTimeScale while a button is held and back toward 1 otherwise. The same value drives the
 * music's pitch, its volume through a curve, and a glitch sound that grows louder as the music
 * grows quieter. Time.timeScale is set to 1 on Awake and on OnDestroy.
 */
using UnityEngine;
using Rewired;

public class CreditsTimeScaleController : MonoBehaviour
{
    [SerializeField] private float acceleration = default;
    [SerializeField] private float deceleration = default;
    [SerializeField] private float maxTimeScale = default;
    [SerializeField] private AnimationCurve musicVolumeCurve = default;
    [SerializeField] private SoundData glitchSound;

    private float timeScale = 1f;
    private int glitchSoundID;
    private bool controlEnabled = true;

    private void Awake()
    {
        Time.timeScale = 1f;
    }

    public void EnableControl(bool enable)
    {
        if(enable)
        {
            // -1 means no glitch sound is playing, so the next Update starts one if needed.
            glitchSoundID = -1;
        }
        controlEnabled = enable;
    }

    private void Update()
    {
        if (controlEnabled && ReInput.controllers.GetAnyButton())
        {
            // Lerp with deltaTime times a rate gives frame-based easing, and deltaTime itself
            // shrinks or grows with the time scale.
            timeScale = Mathf.Lerp(timeScale, maxTimeScale, Time.deltaTime * acceleration);
        }
        else
        {
            timeScale = Mathf.Lerp(timeScale, 1f, Time.deltaTime * deceleration);
        }

        Time.timeScale = timeScale;

        MainManager.instance.soundManager.dynamicMusicPlayer.ChangePitch(timeScale);

        float musicVolume = musicVolumeCurve.Evaluate(timeScale);
        MainManager.instance.soundManager.dynamicMusicPlayer.ChangeVolume(musicVolume);

        // Glitch sound
        float t = 1f - musicVolume;

        float volume = t * glitchSound.volume;
        float pitch = Mathf.Lerp(glitchSound.pitch.x, glitchSound.pitch.y, t);

        // The glitch is updated while it is audible, stopped when it goes silent, and started when
        // it becomes audible again.
        if (glitchSoundID >= 0)
        {
            if(volume > 0f) // UpdateSound
            {
                SoundPlayer.instance.SetAudioVolumeAndPitch(glitchSoundID, volume, pitch);
            }
            else // StopSound
            {
                SoundPlayer.instance.StopSound(ref glitchSoundID);
            }
        }
        else
        {
            if (volume > 0f) // PlaySound
            {
                glitchSoundID = SoundPlayer.instance.PlaySound(glitchSound);
                SoundPlayer.instance.SetAudioVolumeAndPitch(glitchSoundID, volume, pitch);
            }
        }
    }

    void OnDestroy()
    {
        Time.timeScale = 1f;
    }
}
