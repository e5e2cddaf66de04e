/*
 * Plays the configured clips through SoundyManager with shared volume, pitch, loop and spatial
 * settings, and tracks the returned controllers so Stop, Pause, UnPause, GetPlayingAudioSource and
 * StopPlayingAllSounds can act on them later. Update advances _currentTime, and each ForcePlay or
 * PlayRandomSound stamps _playTime, so PlaySounds and PlayRandomSound refuse a replay within
 * availableAgainTime unless a play-on flag lifts the check. _playedCounter counts plays and, with
 * PlayOnce, blocks further ones until ResetPlayedCounter.
 */
using Doozy.Engine.Soundy;
using Doozy.Engine.Utils;
using ScriptableObjectArchitecture;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;


[System.Serializable]
public class SoundyProxy : MonoBehaviour
{
    
    [SerializeField]
    private AudioMixerGroup mixerGroup;
    [SerializeField]
    private AudioClip[] soundToPlay;
    
    [SerializeField]
    private FloatReference volume;
    [SerializeField]
    private FloatReference pitch;
    [SerializeField]
    private BoolReference loop;
    [SerializeField]
    private FloatReference spatialBlend;
    [SerializeField]
    private AudioRolloffMode audioMode = AudioRolloffMode.Linear;
    [SerializeField]
    private float maxDistance = 5;
    /// <summary>
    /// Passed unchanged to SoundyManager.Play; the custom-controller path does not pass it.
    /// </summary>
    [SerializeField]
    private int maxSoundInstance = -1;
    /// <summary>
    /// Cooldown in seconds: PlaySounds and PlayRandomSound return early while _currentTime minus
    /// _playTime is at or below this.
    /// </summary>
    [SerializeField]
    public float availableAgainTime = 0.5f;
    [SerializeField]
    private GameObjectReference followTargetObject;

    /// <summary>
    /// Besides playing from Awake, this flag lifts the cooldown check in both PlaySounds and
    /// PlayRandomSound.
    /// </summary>
    [SerializeField]
    private bool PlayOnAwake;
    /// <summary>
    /// Lifts the cooldown only in PlaySounds, not in PlayRandomSound.
    /// </summary>
    [SerializeField]
    private bool PlayOnSaveLoad;
    [SerializeField]
    public bool PlayOnce;

    [SerializeField]
    public bool IsEnabled = true;
    
    /// <summary>
    /// Both timers share the clock advanced by Update, so cooldown time only passes while this
    /// component updates.
    /// </summary>
    private float _playTime = 0;
    private float _currentTime = 0;
    private int _playedCounter = 0;

    private List<SoundyController> activeControllers = new List<SoundyController>();

    public void Awake()
    {
        _playTime = 0;
        _currentTime = 0;
        _playedCounter = 0;
        if (PlayOnAwake)
        {
            PlaySounds();
        }
    }


    public void PlaySounds()
    {
        // Both timers start at zero, so a call at _currentTime 0.3 with availableAgainTime 0.5
        // gives 0.3 <= 0.5 and returns, while at 0.6 it plays; ForcePlay itself skips this gate
        // and the IsEnabled check.
        if ((_currentTime - _playTime <= availableAgainTime && !PlayOnAwake && !PlayOnSaveLoad) || !IsEnabled)
        {
            return;
        }
        ForcePlay();
    }

    /// <summary>
    /// Only later plays see the new value, since Play receives the float, not the reference.
    /// </summary>
    public void OverridePitch(float pitchValue)
    {
        this.pitch.Value = pitchValue;
    }
    public void OverrideVolume(float volumeValue)
    {
        this.volume.Value = volumeValue;
    }

    public float GetVolume()
    {
        return volume.Value;
    }


    /// <summary>
    /// Plays every clip at once and counts as a single play for PlayOnce and the cooldown.
    /// </summary>
    public void ForcePlay()
    {
        if (PlayOnce && _playedCounter > 0)
        {
            return;
        }

        if (soundToPlay == null)
            return;

        Transform targetObject = followTargetObject.Value == null ? null : followTargetObject.Value.transform;
        
        // Earlier looping controllers stay tracked so Stop, Pause and UnPause can still reach them.
        activeControllers.RemoveAll(c => c == null || c.AudioSource == null || !c.AudioSource.loop);

        for (int i = 0; i < soundToPlay.Length; i++)
        {
            var controller = SoundyManager.Play(soundToPlay[i], mixerGroup, targetObject, volume.Value, pitch.Value, loop.Value, spatialBlend.Value, maxDistance, audioMode, maxSoundInstance);
            if (controller != null)
            {
                if (loop.Value)
                {
                    // Looping controllers are locked here and unlocked by Stop just before their
                    // GameObject is destroyed.
                    controller.Lock();
                }
                activeControllers.Add(controller);
            }
        }

        _playTime = _currentTime;

        _playedCounter += 1;
    }

    public void PlayRandomSound()
    {
        if (PlayOnce && _playedCounter > 0)
        {
            return;
        }

        if ((_currentTime - _playTime <= availableAgainTime && !PlayOnAwake) || !IsEnabled)
        {
            return;
        }
 
        if (soundToPlay == null || soundToPlay.Length == 0)
            return;

        Transform targetObject = followTargetObject.Value == null ? null : followTargetObject.Value.transform;
 

        activeControllers.RemoveAll(c => c == null || c.AudioSource == null || !c.AudioSource.loop);

        // The integer Random.Range excludes its upper bound, so with three clips the index is 0, 1
        // or 2; unlike ForcePlay, looping controllers are not locked here.
        var controller = SoundyManager.Play(soundToPlay[UnityEngine.Random.Range(0, soundToPlay.Length)], mixerGroup,
            targetObject, volume.Value, pitch.Value, loop.Value, spatialBlend.Value, maxDistance, audioMode, maxSoundInstance);
        if (controller != null)
        {
            activeControllers.Add(controller);
        }

        _playTime = _currentTime;
      
        _playedCounter += 1;
    }

    /// <summary>
    /// Ignores IsEnabled, the cooldown and PlayOnce, and does not track the returned controllers,
    /// so Stop and Pause cannot reach them; returns null when no clip array is set.
    /// </summary>
    public List<SoundyController> PlaySoundsOnCustomControllers()
    {
        var tempList = new List<SoundyController>();

        if (soundToPlay == null)
            return null;

        Transform targetObject = followTargetObject.Value == null ? null : followTargetObject.Value.transform;


        for (int i = 0; i < soundToPlay.Length; i++)
            tempList.Add(SoundyManager.PlayOnCustomController(soundToPlay[i], mixerGroup, targetObject, volume.Value, pitch.Value, loop.Value, spatialBlend.Value, maxDistance, audioMode));

        return tempList;
    }

    public void ResetPlayedCounter()
    {
        _playedCounter = 0;
    }

    /// <summary>
    /// Controllers are matched by clip against the current soundToPlay, so sounds started before
    /// SetSoundToPlay swapped the clips are left alone; entries stay in the list and are skipped or
    /// pruned once their AudioSource is gone.
    /// </summary>
    public void Stop()
    {
        if (activeControllers == null || activeControllers.Count == 0)
        {
            return;
        }

        foreach (var controller in activeControllers)
        {
            if (controller != null && controller.AudioSource != null)
            {
                for (int i = 0; i < soundToPlay.Length; i++)
                {
                    if (controller.AudioSource.clip == soundToPlay[i])
                    {
                        controller.Unlock();
                        Destroy(controller.AudioSource.gameObject);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the first tracked source whose clip is among soundToPlay, whether or not it is still
    /// playing.
    /// </summary>
    public AudioSource GetPlayingAudioSource()
    {
        if (activeControllers == null || activeControllers.Count == 0)
        {
            return null;
        }

        foreach (var controller in activeControllers)
        {
            if (controller != null && controller.AudioSource != null)
            {
                for (int i = 0; i < soundToPlay.Length; i++)
                {
                    if (controller.AudioSource.clip == soundToPlay[i])
                    {
                        return controller.AudioSource;
                    }
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Uses the same clip matching as Stop but keeps the sources alive, so UnPause can resume them.
    /// </summary>
    public void Pause()
    {
        if (activeControllers == null || activeControllers.Count == 0)
        {
            return;
        }

        foreach (var controller in activeControllers)
        {
            if (controller != null && controller.AudioSource != null)
            {
                for (int i = 0; i < soundToPlay.Length; i++)
                {
                    if (controller.AudioSource.clip == soundToPlay[i])
                    {
                        controller.AudioSource.Pause();
                        break;
                    }
                }
            }
        }

    }

    public void UnPause()
    {
        if (activeControllers == null || activeControllers.Count == 0)
        {
            return;
        }

        foreach (var controller in activeControllers)
        {
            if (controller != null && controller.AudioSource != null)
            {
                for (int i = 0; i < soundToPlay.Length; i++)
                {
                    if (controller.AudioSource.clip == soundToPlay[i])
                    {
                        controller.AudioSource.UnPause();
                        break;
                    }
                }
            }
        }

    }

    /// <summary>
    /// Unlike Stop, acts on every tracked playing source regardless of clip and neither destroys
    /// nor unlocks it; a fade leaves the source playing at zero volume.
    /// </summary>
    public void StopPlayingAllSounds(float volumeFadeOutDuration = 0)
    {
        foreach (var controller in activeControllers)
        {
            if (controller == null || controller.AudioSource == null || !controller.AudioSource.isPlaying)
                continue;
            // Fades run on the shared Coroutiner rather than this component.
            if (volumeFadeOutDuration <= 0)
                controller.AudioSource.Stop();
            else
                Doozy.Engine.Coroutiner.Instance.StartCoroutine(FadeSoundVolume(controller.AudioSource, volumeFadeOutDuration));
        }
    }

    public void SetSoundToPlay(AudioClip clip)
    {
        // Replaces all clips with one, which changes which tracked controllers Stop, Pause,
        // UnPause and GetPlayingAudioSource match.
        soundToPlay = new[] { clip };
    }

    public void SetSoundToPlay(AudioClipVariable clipVariable)
    {
        SetSoundToPlay(clipVariable.Value);
    }

    public void SetLoop(bool enableLoop)
    {
        loop.Value = enableLoop;
    }

    private IEnumerator FadeSoundVolume(AudioSource targetSource, float duration)
    {
        float progress = 0;
        float startValue = targetSource.volume;

        // With duration 2 and DeltaTime 0.5, progress steps 0, 0.25, 0.5, 0.75, giving 100, 75, 50
        // and 25 percent of the start volume, then the loop ends and volume is set to 0.
        while (progress < 1)
        {
            // Stops fading if the source was destroyed meanwhile, for example by Stop.
            if (targetSource == null)
            {
                break;
            }

            targetSource.volume = Mathf.Lerp(startValue, 0, progress);
            progress += TimeScaleController.DeltaTime / duration;
            yield return null;
        }

        if (targetSource != null)
        {
            targetSource.volume = 0;
        }

    }

    private void Update()
    {
        _currentTime += TimeScaleController.DeltaTime;
    }


    public void SetEnableState(bool state)
    {
        IsEnabled = state;
    }
    public void SetEnableStateInverted(bool state)
    {
        // Stores the negation, so passing true disables PlaySounds and PlayRandomSound.
        IsEnabled = !state;
    }


}
