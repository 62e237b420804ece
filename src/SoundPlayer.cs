/*
 * Plays sounds through a fixed pool of AudioSources added at Awake and hands callers the pool
 * index as a handle. Each sound asset is keyed by its instance ID. audioSourcesByID lists the
 * sources currently assigned to each ID, oldest first, and audioSourcesLastID records the reverse
 * link so a source can leave its old ID's list when reused. Each Play method chooses a source
 * through GetAvalaibleAudioSource, then starts a coroutine that configures and plays it. Fade
 * coroutines are tracked per index, so stopping or reusing a source first cancels its fade.
 */
using UnityEngine;
using UnityEngine.Audio;
using System.Collections.Generic;

public sealed class SoundPlayer : MonoBehaviour
{
    [SerializeField] private AudioMixerGroup gameSoundPitchedGroup = null;
    [SerializeField] private AudioMixerGroup gameSoundNotPitchedGroup = null;
    [SerializeField] private AudioMixerGroup uiSoundGroup = null;

    /// <summary>
    /// This is the pool size. Every index check and pool scan in this class uses it.
    /// </summary>
    [SerializeField] private int audioSourcesCount = 0;

    /// <summary>
    /// Only the first SoundPlayer to wake sets itself here and builds the pool; any other leaves
    /// its collections unset.
    /// </summary>
    public static SoundPlayer instance;

    private AudioSource[] audioSources;
    /// <summary>
    /// This holds, for each source index, the instance ID of the sound it last played. Every entry
    /// starts at 0.
    /// </summary>
    private int[] audioSourcesLastID;
    private Dictionary<int, List<int>> audioSourcesByID; // associe les ID des derniers sons lus sur chaque audiosource

    /// <summary>
    /// These are the IDs of sounds with preventMultiplePlaysPerFrame that started this frame. The
    /// play coroutine removes each one a frame later.
    /// </summary>
    private List<int> IDsPlayedThisFrame;

    /// <summary>
    /// Each dictionary holds at most one running fade per source index, so every path that adds an
    /// entry clears that index first.
    /// </summary>
    private Dictionary<int, Coroutine> fadeInCoroutines;
    private Dictionary<int, Coroutine> fadeOutCoroutines;

    private void Awake()
    {
        if (instance == null)
        {
            instance = this;

            audioSources = new AudioSource[audioSourcesCount];
            audioSourcesLastID = new int[audioSourcesCount];

            for (int i = 0; i < audioSourcesCount; i++)
            {
                audioSources[i] = gameObject.AddComponent<AudioSource>();
            }

            audioSourcesByID = new Dictionary<int, List<int>>();

            // protect against multiple play
            IDsPlayedThisFrame = new List<int>();

            // used by fade in & out
            fadeInCoroutines = new Dictionary<int, Coroutine>();
            fadeOutCoroutines = new Dictionary<int, Coroutine>();
        }
    }

    /// <summary>
    /// Stop tout les sons.
    /// </summary>
    public void StopAllSounds()
    {
        // Stopping every coroutine also cancels the pending one-frame removals and the fades. The
        // collections they would have updated are therefore cleared by hand.
        StopAllCoroutines();

        // Reset the pairs sounds+audiosource of each id
        audioSourcesByID.Clear();

        IDsPlayedThisFrame.Clear();

        fadeInCoroutines.Clear();
        fadeOutCoroutines.Clear();

        // The index is copied because StopSound sets its ref argument to -1, which would otherwise
        // reset the loop counter.
        for (int i = 0; i < audioSources.Length; i++)
        {
            int id = i;
            StopSound(ref id);
        }
    }

    /// <summary>
    /// Récupère l'index d'un audiosource disponible
    /// </summary>
    /// <param name="id">Le numéro de l'ID</param>
    private int GetAvalaibleAudioSource(int id, int maxVoicesCount)
    {
        // The first request for an ID creates its empty list, and the list is kept even if no
        // source is found.
        if (!audioSourcesByID.ContainsKey(id))
        {
            audioSourcesByID.Add(id, new List<int>());
        }

        // On cherche un audiosource qui est disponible
        // Si le nombre de voix max n'est pas atteint pour cet id, on utilise le premier audiosource libre
        if (audioSourcesByID[id].Count < maxVoicesCount)
        {
            // Under the voice limit, the scan goes from index 0 and takes the first source that is
            // not playing. Looping or still-audible sources are never taken here.
            for (int i = 0; i < audioSourcesCount; i++)
            {
                if (!audioSources[i].isPlaying)
                {
                    int previousSoundID = audioSourcesLastID[i];

                    // On supprime le son de l'audiosource car il sera écrasé par le son suivant
                    if (audioSourcesByID.ContainsKey(previousSoundID) && audioSourcesByID[previousSoundID].Contains(i))
                    {
                        audioSourcesByID[previousSoundID].Remove(i);
                    }

                    audioSourcesLastID[i] = id;
                    audioSourcesByID[id].Add(i);
                    // Any fade left on this source would otherwise keep changing the volume of the
                    // new sound.
                    CleanUpFadeCoroutines(i);

                    return i;
                }
            }
            // This returns -1 when every source is busy, even though this ID is under its own
            // limit.
            return -1;
        }
        // Si le nombre de voix max est atteint, on réutilise le plus ancien audiosource de cet id
        // On le déplace à la fin de la liste pour jouer avec les autres audiosources

        // Pour jouer avec chaque audiosource on doit le mettre à la fin de la liste quand il est choisi
        int audioSourceIndex = audioSourcesByID[id][0];
        audioSourcesByID[id].RemoveAt(0);
        audioSourcesByID[id].Add(audioSourceIndex);

        // On enregistre le nouveau id car il sera écrasé
        audioSourcesLastID[audioSourceIndex] = id;

        CleanUpFadeCoroutines(audioSourceIndex);

        return audioSourceIndex;
    }

    public int PlaySound(SoundData data)
    {
        // The key is the asset instance, not the clip, so two SoundData assets sharing a clip get
        // separate voice limits.
        int id = data.GetInstanceID();

        // Protect the sound against multiple plays
        if (data.preventMultiplePlaysPerFrame)
        {
            // A repeat of the same asset in the same frame returns -1 before the pool is touched.
            if (IDsPlayedThisFrame.Contains(id))
            {
                return -1;
            }

            IDsPlayedThisFrame.Add(id);
        }

        int audioSourceIndex = GetAvalaibleAudioSource(id, data.maxVoicesCount);
        // Si on a trouver un audiosource qui n'est pas jouer
        if (audioSourceIndex >= 0)
        {
            // On démarre la coroutine
            StartCoroutine(PlaySoundCoroutine(id, audioSourceIndex, data));
            // StartCoroutine runs the coroutine up to its first yield at once, so the source is
            // already playing when its index is returned.
            return audioSourceIndex;
        }
        // Si aucun emplacement est disponible
        Debug.Log("No more available Audio Source !");
        if (data.preventMultiplePlaysPerFrame)
        {
            // The guard is undone when no source was found, so a retry later in this frame is not
            // blocked.
            IDsPlayedThisFrame.Remove(id);
        }
        return -1;
    }

    /// <summary>
    /// Uses the same guard and source choice as PlaySound. Only the coroutine differs: it applies
    /// the given pitch instead of a random one.
    /// </summary>
    public int PlaySoundAndOverridePitch(SoundData data, float pitch)
    {
        int id = data.GetInstanceID();

        // Protect the sound against multiple plays
        if (data.preventMultiplePlaysPerFrame)
        {
            if (IDsPlayedThisFrame.Contains(id))
            {
                return -1;
            }

            IDsPlayedThisFrame.Add(id);
        }

        int audioSourceIndex = GetAvalaibleAudioSource(id, data.maxVoicesCount);
        // Si on a trouver un audiosource qui n'est pas jouer
        if (audioSourceIndex >= 0)
        {
            // On démarre la coroutine
            StartCoroutine(PlaySoundAndOverridePitchCoroutine(id, audioSourceIndex, data, pitch));
            return audioSourceIndex;
        }
        // Si aucun emplacement est disponible
        Debug.Log("No more available Audio Source !");
        if (data.preventMultiplePlaysPerFrame)
        {
            IDsPlayedThisFrame.Remove(id);
        }
        return -1;
    }

    /// <summary>
    /// Uses the same flow as PlaySound, but the coroutine picks one clip at random from data.clips.
    /// </summary>
    public int PlayRandomSound(RandomSoundData data)
    {
        int id = data.GetInstanceID();

        // Protect the sound against multiple plays
        if (data.preventMultiplePlaysPerFrame)
        {
            if (IDsPlayedThisFrame.Contains(id))
            {
                return -1;
            }

            IDsPlayedThisFrame.Add(id);
        }

        int audioSourceIndex = GetAvalaibleAudioSource(id, data.maxVoicesCount);
        // Si on a trouver un audiosource qui n'est pas jouer
        if (audioSourceIndex >= 0)
        {
            // On démarre la coroutine
            StartCoroutine(PlayRandomSoundCoroutine(id, audioSourceIndex, data));
            return audioSourceIndex;
        }
        // Si aucun emplacement est disponible
        Debug.Log("No more available Audio Source !");
        if (data.preventMultiplePlaysPerFrame)
        {
            IDsPlayedThisFrame.Remove(id);
        }
        return -1;
    }

    /// <summary>
    /// Uses the same flow as PlayRandomSound, with the given pitch replacing the random pitch
    /// range.
    /// </summary>
    public int PlayRandomSoundAndOverridePitch(RandomSoundData data, float pitch)
    {
        int id = data.GetInstanceID();

        // Protect the sound against multiple plays
        if (data.preventMultiplePlaysPerFrame)
        {
            if (IDsPlayedThisFrame.Contains(id))
            {
                return -1;
            }

            IDsPlayedThisFrame.Add(id);
        }

        int audioSourceIndex = GetAvalaibleAudioSource(id, data.maxVoicesCount);
        // Si on a trouver un audiosource qui n'est pas jouer
        if (audioSourceIndex >= 0)
        {
            // On démarre la coroutine
            StartCoroutine(PlayRandomSoundAndOverridePitchCoroutine(id, audioSourceIndex, data, pitch));
            return audioSourceIndex;
        }
        // Si aucun emplacement est disponible
        Debug.Log("No more available Audio Source !");
        if (data.preventMultiplePlaysPerFrame)
        {
            IDsPlayedThisFrame.Remove(id);
        }
        return -1;
    }

    /// <summary>
    /// Play a sound with fade in effet
    /// </summary>
    public int PlaySoundFadeIn(SoundData data, float fadeIn)
    {
        // Fade-in plays skip the per-frame duplicate guard.
        int id = data.GetInstanceID();

        int audioSourcecIndex = GetAvalaibleAudioSource(id, data.maxVoicesCount);
        if (audioSourcecIndex >= 0)
        {
            Coroutine coroutine = StartCoroutine(PlaySoundFadeInCoroutine(audioSourcecIndex, data, fadeIn));
            // GetAvalaibleAudioSource cleared any fade left on this index, so Add cannot throw.
            fadeInCoroutines.Add(audioSourcecIndex, coroutine);
            return audioSourcecIndex;
        }
        Debug.Log("No more available Audio Source !");
        return -1;
    }

    /// <summary>
    /// The handle is passed by ref and set to -1, so a caller cannot later stop a source that has
    /// since been reused for another sound. An out-of-range handle is left unchanged.
    /// </summary>
    public void StopSound(ref int audioSourceIndex)
    {
        if (audioSourceIndex >= 0 && audioSourceIndex < audioSourcesCount)
        {
            AudioSource currentSoundPlayer = audioSources[audioSourceIndex];

            // Fades are cancelled first so none can restart the volume change after the stop.
            CleanUpFadeCoroutines(audioSourceIndex);

            if (currentSoundPlayer.isPlaying)
            {
                currentSoundPlayer.Stop();
            }

            currentSoundPlayer.clip = null;
            audioSourceIndex = -1;
        }
    }

    public void StopSoundFadeOut(ref int audioSourceIndex, float fadeOut)
    {
        if (audioSourceIndex >= 0 && audioSourceIndex < audioSourcesCount)
        {
            // A source that is already silent only clears the handle.
            if (!audioSources[audioSourceIndex].isPlaying)
            {
                audioSourceIndex = -1;
                return;
            }

            // It will call at the end audiosource.stop()
            CleanUpFadeCoroutines(audioSourceIndex);

            // The fade starts from whatever volume the source has now, not from the asset's
            // volume.
            Coroutine coroutine = StartCoroutine(StopSoundFadeOutCoroutine(audioSourceIndex, fadeOut));
            fadeOutCoroutines.Add(audioSourceIndex, coroutine);
            // The caller's handle is cleared immediately. While fading, the source still reports
            // isPlaying, so the free-source scan skips it, and round-robin reuse cancels the fade.
            audioSourceIndex = -1;
        }
    }

    public void SetAudioVolume(int audioSourceIndex, float volume)
    {
        // An out-of-range index only logs, and nothing is changed.
        if (audioSourceIndex >= 0 && audioSourceIndex < audioSourcesCount)
        {
            audioSources[audioSourceIndex].volume = volume;
            return;
        }
        Debug.Log("SET AUDIO VOLUME : Index of this AudioSource does not exit!");
    }

    public void SetAudioPitch(int audioSourceIndex, float pitch)
    {
        if (audioSourceIndex >= 0 && audioSourceIndex < audioSourcesCount)
        {
            audioSources[audioSourceIndex].pitch = pitch;
            return;
        }
        Debug.Log("SET AUDIO PITCH : Index of this AudioSource does not exit!");
    }

    public void SetAudioVolumeAndPitch(int audioSourceIndex, float volume, float pitch)
    {
        if (audioSourceIndex >= 0 && audioSourceIndex < audioSourcesCount)
        {
            audioSources[audioSourceIndex].volume = volume;
            audioSources[audioSourceIndex].pitch = pitch;
            return;
        }
        Debug.Log("SET AUDIO VOLUME AND PITCH : Index of this AudioSource does not exit!");
    }

    /// <summary>
    /// Cancelling a fade leaves the volume wherever it stopped. Each play coroutine sets the volume
    /// again.
    /// </summary>
    private void CleanUpFadeCoroutines(int audioSourceIndex)
    {
        if (fadeInCoroutines.ContainsKey(audioSourceIndex))
        {
            StopCoroutine(fadeInCoroutines[audioSourceIndex]);
            fadeInCoroutines.Remove(audioSourceIndex);
        }

        if (fadeOutCoroutines.ContainsKey(audioSourceIndex))
        {
            StopCoroutine(fadeOutCoroutines[audioSourceIndex]);
            fadeOutCoroutines.Remove(audioSourceIndex);
        }
    }

    private AudioMixerGroup GetGroup(SoundType soundType)
    {
        switch (soundType)
        {
            case SoundType.gameSoundPitched:
                return gameSoundPitchedGroup;
            case SoundType.gameSoundNotPitched:
                return gameSoundNotPitchedGroup;
            case SoundType.uiSound:
                return uiSoundGroup;
            default:
                // An unknown type returns no mixer group, so the source outputs directly to the
                // audio listener.
                return null;
        }
    }

    #region Coroutines
    private System.Collections.IEnumerator PlaySoundCoroutine(int id, int audioSourceIndex, SoundData data)
    {
        AudioSource currentSoundPlayer = audioSources[audioSourceIndex];

        currentSoundPlayer.outputAudioMixerGroup = GetGroup(data.soundType);

        currentSoundPlayer.clip = data.clip;

        currentSoundPlayer.volume = data.volume;

        // The pitch is drawn uniformly between data.pitch.x and data.pitch.y, with both ends
        // inclusive for floats.
        currentSoundPlayer.pitch = Random.Range(data.pitch.x, data.pitch.y);
        currentSoundPlayer.loop = data.loop;

        currentSoundPlayer.Play();

        if (data.preventMultiplePlaysPerFrame)
        {
            // Waiting one frame before removal makes the duplicate guard last through the rest of
            // the frame in which the sound started.
            yield return null;
            IDsPlayedThisFrame.Remove(id);
        }
    }

    private System.Collections.IEnumerator PlaySoundAndOverridePitchCoroutine(int id, int audioSourceIndex, SoundData data, float pitch)
    {
        AudioSource currentSoundPlayer = audioSources[audioSourceIndex];

        currentSoundPlayer.outputAudioMixerGroup = GetGroup(data.soundType);

        currentSoundPlayer.clip = data.clip;

        currentSoundPlayer.volume = data.volume;

        // Pitch override
        currentSoundPlayer.pitch = pitch;
        currentSoundPlayer.loop = data.loop;

        currentSoundPlayer.Play();

        if (data.preventMultiplePlaysPerFrame)
        {
            yield return null;
            IDsPlayedThisFrame.Remove(id);
        }
    }

    private System.Collections.IEnumerator PlayRandomSoundCoroutine(int id, int audioSourceIndex, RandomSoundData data)
    {
        AudioSource currentSoundPlayer = audioSources[audioSourceIndex];

        currentSoundPlayer.outputAudioMixerGroup = GetGroup(data.soundType);

        // The integer Random.Range excludes its upper bound, so the index runs from 0 to
        // randomRange-1. randomRange must not exceed the number of clips.
        currentSoundPlayer.clip = data.clips[Random.Range(0, data.randomRange)];

        currentSoundPlayer.volume = data.volume;

        currentSoundPlayer.pitch = Random.Range(data.pitch.x, data.pitch.y);
        currentSoundPlayer.loop = data.loop;

        currentSoundPlayer.Play();

        if (data.preventMultiplePlaysPerFrame)
        {
            yield return null;
            IDsPlayedThisFrame.Remove(id);
        }
    }

    private System.Collections.IEnumerator PlayRandomSoundAndOverridePitchCoroutine(int id, int audioSourceIndex, RandomSoundData data, float pitch)
    {
        AudioSource currentSoundPlayer = audioSources[audioSourceIndex];

        currentSoundPlayer.outputAudioMixerGroup = GetGroup(data.soundType);

        currentSoundPlayer.clip = data.clips[Random.Range(0, data.randomRange)];

        currentSoundPlayer.volume = data.volume;

        // pitch override
        currentSoundPlayer.pitch = pitch;
        currentSoundPlayer.loop = data.loop;

        currentSoundPlayer.Play();

        if (data.preventMultiplePlaysPerFrame)
        {
            yield return null;
            IDsPlayedThisFrame.Remove(id);
        }
    }

    private System.Collections.IEnumerator PlaySoundFadeInCoroutine(int audioSourceIndex, SoundData data, float fadeIn)
    {
        AudioSource audioSource = audioSources[audioSourceIndex];

        audioSource.outputAudioMixerGroup = GetGroup(data.soundType);

        audioSource.clip = data.clip;

        // Start at 0
        audioSource.volume = 0f;

        audioSource.pitch = Random.Range(data.pitch.x, data.pitch.y);
        audioSource.loop = data.loop;

        audioSource.Play();
        // Lerp to max value
        float currentTime = 0f;
        while (currentTime < 1)
        {
            audioSource.volume = data.volume * currentTime;
            yield return null;
            // Example: a 2-second fade at 60 fps adds about 0.0083 per frame and ends after about
            // 120 frames. A fadeIn of 0 makes the step infinite, so the loop ends after one frame.
            currentTime += Time.deltaTime / fadeIn;
        }

        // The loop exits just before reaching 1, so the final volume is set exactly.
        audioSource.volume = data.volume;
        fadeInCoroutines.Remove(audioSourceIndex);
    }

    private System.Collections.IEnumerator StopSoundFadeOutCoroutine(int audioSourceIndex, float fadeOut)
    {
        AudioSource audioSource = audioSources[audioSourceIndex];

        // Get the final sound volume
        float dataVolume = audioSource.volume;

        // The loop runs while the value is at least 0, so the last frame it applies has a volume
        // at or just above 0 before Stop.
        float currentTime = 1f;
        while (currentTime >= 0f)
        {
            audioSource.volume = dataVolume * currentTime;
            yield return null;

            currentTime -= Time.deltaTime / fadeOut;
        }

        audioSource.Stop();
        audioSource.volume = 0f;
        audioSource.clip = null;
        // The fade removes its own entry once finished, so a later fade on this index can be
        // added.
        fadeOutCoroutines.Remove(audioSourceIndex);
    }
    #endregion
}
