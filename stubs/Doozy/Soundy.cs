// Stand-in for Doozy Soundy: SoundyManager plays a clip on a new persistent object with an AudioSource and a SoundyController, which follows its target and, once a non-looping clip has run its length, stops and is recycled (destroyed) unless locked; nothing is heard.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

namespace Doozy.Engine.Soundy
{
    public static class SoundyManager
    {
        static readonly List<SoundyController> s_Controllers = new List<SoundyController>();

        static SoundyManager() { EngineLoop.ResetHook += s_Controllers.Clear; }

        /// <summary>Host side: the controllers alive now (playing, paused, or stopped and locked).</summary>
        public static IReadOnlyList<SoundyController> Controllers { get { s_Controllers.RemoveAll(c => c == null); return s_Controllers; } }

        /// <summary>A 2D sound with no instance limit; null when the clip is missing.</summary>
        public static SoundyController Play(AudioClip audioClip, AudioMixerGroup outputAudioMixerGroup, Transform followTarget, float volume, float pitch, bool loop)
            => Play(audioClip, outputAudioMixerGroup, followTarget, volume, pitch, loop, 0f, 500f, AudioRolloffMode.Logarithmic, -1);

        /// <summary>Returns null when the clip is missing or maxInstances (when positive) copies of it already play.</summary>
        public static SoundyController Play(AudioClip audioClip, AudioMixerGroup outputAudioMixerGroup, Transform followTarget, float volume, float pitch, bool loop,
            float spatialBlend, float maxDistance, AudioRolloffMode rolloffMode, int maxInstances)
        {
            if (audioClip == null) return null;
            if (maxInstances > 0)
            {
                int playing = 0;
                foreach (var c in Controllers) if (c.AudioSource != null && c.AudioSource.isPlaying && c.AudioSource.clip == audioClip) playing++;
                if (playing >= maxInstances) return null;
            }
            return Create(audioClip, outputAudioMixerGroup, followTarget, volume, pitch, loop, spatialBlend, maxDistance, rolloffMode, false);
        }

        /// <summary>A controller the caller owns: no instance limit, and it is not recycled when its clip ends.</summary>
        public static SoundyController PlayOnCustomController(AudioClip audioClip, AudioMixerGroup outputAudioMixerGroup, Transform followTarget, float volume, float pitch, bool loop,
            float spatialBlend, float maxDistance, AudioRolloffMode rolloffMode)
        {
            if (audioClip == null) return null;
            return Create(audioClip, outputAudioMixerGroup, followTarget, volume, pitch, loop, spatialBlend, maxDistance, rolloffMode, true);
        }

        /// <summary>Stops every source; unlocked pooled controllers are recycled.</summary>
        public static void StopAllSounds()
        {
            foreach (var c in new List<SoundyController>(Controllers))
            {
                if (c.AudioSource != null) c.AudioSource.Stop();
                if (!c.IsLocked && !c.m_Custom) Recycle(c);
            }
        }

        static SoundyController Create(AudioClip clip, AudioMixerGroup group, Transform followTarget, float volume, float pitch, bool loop,
            float spatialBlend, float maxDistance, AudioRolloffMode rolloffMode, bool custom)
        {
            var go = new GameObject("Soundy - " + clip.name);
            Object.DontDestroyOnLoad(go);
            if (followTarget != null) go.transform.position = followTarget.position;
            var source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.volume = volume;
            source.outputAudioMixerGroup = group;
            var controller = go.AddComponent<SoundyController>();
            controller.m_Source = source;
            controller.m_FollowTarget = followTarget;
            controller.m_Custom = custom;
            controller.Pitch = pitch;
            source.loop = loop;
            s_Controllers.Add(controller);
            source.Play();
            return controller;
        }

        internal static void Recycle(SoundyController controller)
        {
            s_Controllers.Remove(controller);
            if (controller != null) Object.Destroy(controller.gameObject);
        }
    }

    public class SoundyController : MonoBehaviour
    {
        internal AudioSource m_Source;
        internal Transform m_FollowTarget;
        internal bool m_Custom;
        float m_PlayedTime;

        public AudioSource AudioSource => m_Source;
        // The pitch it was played with (the AudioSource keeps clip, volume, group and loop).
        public float Pitch { get; internal set; } = 1f;
        public bool IsLocked { get; private set; }

        /// <summary>A locked controller is not recycled when its clip ends or on StopAllSounds.</summary>
        public void Lock() => IsLocked = true;
        public void Unlock() => IsLocked = false;

        /// <summary>Stops and destroys every controller, locked ones too.</summary>
        public static void KillAll()
        {
            foreach (var c in new List<SoundyController>(SoundyManager.Controllers)) { if (c.m_Source != null) c.m_Source.Stop(); SoundyManager.Recycle(c); }
        }

        // A clip without a length (0) plays until it is stopped. Audio time ignores timeScale.
        void Update()
        {
            if (m_FollowTarget != null) transform.position = m_FollowTarget.position;
            if (m_Source == null || !m_Source.isPlaying) return;
            m_PlayedTime += Time.unscaledDeltaTime * Mathf.Abs(Pitch);
            var clip = m_Source.clip;
            if (m_Source.loop || clip == null || clip.length <= 0f || m_PlayedTime < clip.length) return;
            m_PlayedTime = 0f;
            m_Source.Stop();
            if (!IsLocked && !m_Custom) SoundyManager.Recycle(this);
        }
    }
}
