// Stand-in for UnityEngine audio: sources keep their clip, volume, mute and play state, the listener keeps
// its global volume and pause, mixers keep their exposed float parameters; no sound is played.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1 }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] bool m_Mute;
        [SerializeField] Audio.AudioMixerGroup m_OutputAudioMixerGroup;
        bool m_Playing, m_Paused;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public bool mute { get => m_Mute; set => m_Mute = value; }
        public bool loop { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get => m_OutputAudioMixerGroup; set => m_OutputAudioMixerGroup = value; }
        /// <summary>True from Play (with a clip) until Stop or Pause.</summary>
        public bool isPlaying => m_Playing;

        public void Play() { m_Playing = m_Clip != null; m_Paused = false; }
        public void Stop() { m_Playing = false; m_Paused = false; }
        public void Pause() { if (m_Playing) { m_Playing = false; m_Paused = true; } }
        public void UnPause() { if (m_Paused) { m_Playing = true; m_Paused = false; } }
    }

    /// <summary>The global listener settings; back to volume 1, unpaused on EngineLoop.Reset.</summary>
    public static class AudioListener
    {
        static AudioListener() { EngineLoop.ResetHook += Reset; }
        static void Reset() { volume = 1f; pause = false; }
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        /// <summary>Sets an exposed parameter (decibels for volumes); always accepted here.</summary>
        public bool SetFloat(string name, float value) { m_Floats[name] = value; return true; }
        public bool GetFloat(string name, out float value) => m_Floats.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        [SerializeField] AudioMixer m_AudioMixer;
        public AudioMixer audioMixer => m_AudioMixer;
    }
}
