// Stand-in for the Unity engine (UnityEngine, UnityEngine.Audio): clips with a name and a length, sources that
// play (a non-looping clip stops after its length; time and timeSamples advance), a mixer that keeps its floats.
// Nothing is heard.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; set; }
        public int frequency { get; set; } = 44100;
        public int samples => Mathf.RoundToInt(length * frequency);
        public int channels { get; set; } = 2;
    }

    public class AudioSource : Behaviour
    {
        static bool hooked;
        bool paused;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool isPlaying { get; private set; }
        public float time { get; set; }
        public int timeSamples { get => clip != null ? Mathf.RoundToInt(time * clip.frequency) : 0; set => time = clip != null ? (float)value / clip.frequency : 0f; }

        public AudioSource()
        {
            if (!hooked) { Engine.FrameSimulation += AdvanceAll; hooked = true; }
        }

        void Awake() { if (playOnAwake && clip != null) Play(); }
        void OnDisable() { isPlaying = false; }

        public void Play() { if (clip == null) return; time = 0f; paused = false; isPlaying = true; }
        public void Stop() { isPlaying = false; paused = false; time = 0f; }
        public void Pause() { if (isPlaying) { isPlaying = false; paused = true; } }

        static void AdvanceAll()
        {
            // Playback time moves by unscaled frame time times the absolute pitch, so a negative
            // pitch runs forward here, where Unity plays the clip backwards.
            foreach (AudioSource s in Engine.AllGameObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<AudioSource>()).ToList())
                if (s.isPlaying && s.enabledValue) s.Advance(Time.unscaledDeltaTime * Mathf.Abs(s.pitch));
        }

        void Advance(float dt)
        {
            if (clip == null || clip.length <= 0f) { isPlaying = false; return; }
            time += dt;
            if (time < clip.length) return;
            if (loop) time %= clip.length;
            else { time = 0f; isPlaying = false; }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        /// <summary>
        /// Any name is accepted and true returned, where Unity returns false for a name the mixer
        /// does not expose.
        /// </summary>
        public bool SetFloat(string name, float value) { floats[name] = value; return true; }
        public bool GetFloat(string name, out float value) => floats.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; }
    }
}
