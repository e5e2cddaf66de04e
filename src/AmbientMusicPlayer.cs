/*
 * Forwards play and stop requests to UnityEvents assigned in the inspector, firing play in Start
 * and stop in OnDestroy unless the matching flag is cleared.
 */
using UnityEngine;
using UnityEngine.Events;

public class AmbientMusicPlayer : MonoBehaviour
{
    public bool invokeOnStart = true;
    public bool stopOnDestroy = true;

    [SerializeField] private UnityEvent onPlayMusic;
    [SerializeField] private UnityEvent onStopMusic;

    protected void Start()
    {
        if (!invokeOnStart) return;
        PlayMusic();
    }
    protected void OnDestroy()
    {
        if (!stopOnDestroy) return;
        StopMusic();
    }

    /// <summary>
    /// Virtual so a subclass can replace what playing does; StopMusic is not virtual.
    /// </summary>
    public virtual void PlayMusic()
    {
        if (onPlayMusic != null)
            onPlayMusic.Invoke();
    }

    public void StopMusic()
    {
        if (onStopMusic != null)
            onStopMusic.Invoke();
    }
}
