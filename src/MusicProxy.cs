/*
 * Plays one music clip through SoundyManager and keeps the returned controller so later calls can
 * pause, resume, stop or fade that playback. Volume is the shared integer setting divided by 10,
 * times musicMultiplier. It is applied at play and reapplied in every Update until a fade begins.
 * A fade hands the source to a coroutine on Coroutiner.Instance and sets fadingOut so Update stops
 * overriding the volume; PlaySounds clears that flag again.
 */
using Doozy.Engine;
using Doozy.Engine.Soundy;
using ScriptableObjectArchitecture;
using System;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;

[Serializable]
public class MusicProxy : MonoBehaviour
{
    [SerializeField] private AudioMixerGroup mixerGroup;

    [SerializeField] private float musicMultiplier = 1f;
    [SerializeField] private AudioClipReference musicToPlay;


    [SerializeField] private IntReference musicVolumeSetting;

    [SerializeField] private FloatReference pitch;
    [SerializeField] private BoolReference loop;

    [SerializeField] private bool PlayOnAwake;

    [SerializeField] public bool IsEnabled = true;

    SoundyController activeController;
    bool fadingOut;

    public void Awake()
    {
        if (PlayOnAwake) PlaySounds();
    }

    public void PlaySounds()
    {
        if (musicToPlay == null || musicToPlay.Value == null)
            return;

        fadingOut = false;
        // Example: a setting of 7 with multiplier 0.5 gives 0.7 × 0.5 = 0.35. The controller is
        // replaced, so later calls act only on the newest playback.
        activeController = SoundyManager.Play(musicToPlay.Value, mixerGroup, null, ((musicVolumeSetting.Value / 10f)) * musicMultiplier, pitch.Value, loop.Value);
    }

    public void StopPlayingAllSounds(float volumeFadeOutDuration = 0.0f)
    {
        if (activeController == null)
            return;

        // A zero or negative duration stops the source at once instead of fading it.
        if (volumeFadeOutDuration <= 0.0f)
        {
            activeController.AudioSource.Stop();
            return;
        }

        fadingOut = true;
        Coroutiner.Instance.StartCoroutine(FadeSoundVolume(activeController.AudioSource, volumeFadeOutDuration));
    }

    public void SetMusicToPlay(AudioClip clip)
    {
        this.musicToPlay.Value = clip;
    }

    public void SetLoop(bool enableLoop)
    {
        this.loop.Value = enableLoop;
    }

    public void SetEnableState(bool state)
    {
        IsEnabled = state;
    }

    public void Pause()
    {
        if (activeController != null)
            if (activeController.AudioSource != null)
                activeController.AudioSource.Pause();
    }

    public void UnPause()
    {
        if (activeController != null)
            if (activeController.AudioSource != null)
                activeController.AudioSource.UnPause();
    }

    private void Update()
    {
        if (activeController == null)
            return;

        if (activeController.AudioSource == null || fadingOut)
            return;

        // Reapplied every frame so a changed setting takes effect while the music is playing and
        // not fading out.
        activeController.AudioSource.volume = ((musicVolumeSetting.Value / 10f)) * musicMultiplier;
    }

    /// <summary>
    /// Lerps from the starting volume to 0 while progress grows by frame delta over duration, so a
    /// duration of 2 with 0.02 s frames takes about 100 frames. It finishes by forcing the volume
    /// to 0 but does not stop the source.
    /// </summary>
    System.Collections.IEnumerator FadeSoundVolume(AudioSource targetSource, float duration)
    {
        float progress = 0.0f;
        float startValue = targetSource.volume;

        while (progress < 1.0f)
        {
            // Ends early if the source is destroyed mid-fade.
            if (targetSource == null)
                break;

            targetSource.volume = Mathf.Lerp(startValue, 0, progress);

            progress += (TimeScaleController.DeltaTime / duration);

            yield return null;
        }

        if (targetSource != null)
            targetSource.volume = 0.0f;
    }
}
