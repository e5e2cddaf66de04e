/*
 * Checks the global time scale every half second of real time. It stops the VideoPlayer on this
 * GameObject while the time scale is 0 and plays it again otherwise.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

public class VideoClipController : MonoBehaviour
{
    private VideoPlayer _player;

    private Coroutine _updateCoroutine;

    private void Start()
    {
       _player =  GetComponent<VideoPlayer>();

        if(_updateCoroutine!= null)
        {
            StopCoroutine(_updateCoroutine);
            _updateCoroutine = null;
        }
        _updateCoroutine = StartCoroutine(UpdateCoroutine());
    }

    private IEnumerator UpdateCoroutine()
    {
        while(true)
        {
            if (Time.timeScale == 0)
            {
                if (_player.isPlaying)
                    _player.Stop();
            }
            else
            {
                if (!_player.isPlaying)
                    _player.Play();
            }

            // The real-time wait keeps this check running while the time scale is 0. Stop resets
            // the playback time, so playback starts again from the beginning.
            yield return new WaitForSecondsRealtime(0.5f);
        }
    }

    private void OnDestroy()
    {
        if (_updateCoroutine != null)
        {
            StopCoroutine(_updateCoroutine);
            _updateCoroutine = null;
        }
    }
}
