/*
 * Mutes every AudioSource whose output group differs from targetGroup and records each one's
 * previous mute flag so UnmuteGroup can restore it. The isMuted flag turns a repeated call to
 * either method into a no-op.
 */
using System.Collections.Generic;
using UnityEngine;

public class AudioGroupMuter : MonoBehaviour
{
    [SerializeField] private UnityEngine.Audio.AudioMixerGroup targetGroup;

    private readonly Dictionary<AudioSource, bool> cachedMuteStates = new ();
    private bool isMuted;

    public void MuteGroup()
    {
        if (isMuted) return;

        cachedMuteStates.Clear();

        // Only sources found at this moment are cached, so sources created later are neither muted
        // nor restored.
        var audioSources = FindObjectsOfType<AudioSource>();
        foreach (var source in audioSources)
        {
            if (source.outputAudioMixerGroup != targetGroup)
            {
                cachedMuteStates[source] = source.mute;
                source.mute = true;
            }
        }
        isMuted = true;
    }

    public void UnmuteGroup()
    {
        if (!isMuted) return;

        foreach (var kvp in cachedMuteStates)
        {
            // Skips sources that were destroyed while muted.
            if (kvp.Key != null)
                kvp.Key.mute = kvp.Value;
        }

        cachedMuteStates.Clear();
        isMuted = false;
    }

    public void OnDestroy()
    {
        cachedMuteStates?.Clear();
    }
}
