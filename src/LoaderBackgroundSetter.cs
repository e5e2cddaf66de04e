/*
 * Drives the loading-screen visuals. Start picks the background (a fallback sprite when returning
 * to the main menu, otherwise the current level's miniature), fires the matching event and starts
 * two coroutines on unscaled real time. One counts a tape-style timer down (clamped at 0) or up by
 * speed every 0.25 s. The other pulses rewindImagesGroup's alpha along a sine wave. Disabling or
 * destroying the object stops both coroutines and fires onEnd.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class LoaderBackgroundSetter : MonoBehaviour
{
    [SerializeField]
    private Image backgroundImage;
    [SerializeField]
    private Sprite fallbackSprite;
    [SerializeField]
    private Text vhsTimer;
    [SerializeField]
    private LevelInfoVariable _CurrentLevel;
    [SerializeField]
    private BoolVariable _IsBackToMainMenu;
    [SerializeField]
    private BoolVariable _IsMoveToNextLevel;
    [SerializeField]
    private CanvasGroup rewindImagesGroup;
    [SerializeField]
    private float speed = 1f;
    [SerializeField]
    private float timeNow = 30f * 96f;
    [SerializeField]
    private UnityEvent backToMainMenu;
    [SerializeField]
    private UnityEvent normalLoad;
    [SerializeField]
    private UnityEvent onStart;
    [SerializeField]
    private UnityEvent onEnd;

    private Coroutine updateCoroutine;
    private Coroutine canvasCoroutine;

    private void Start()
    {
        rewindImagesGroup.alpha = 0f;
        // Overrides the serialized starting value with a random integer from 1000 to 2999.
        timeNow = UnityEngine.Random.Range(1000, 3000);
        if (_IsBackToMainMenu.Value)
        {
            backgroundImage.sprite = fallbackSprite;
            // Cleared here, so the main-menu flag applies to one load only.
            _IsBackToMainMenu.Value = false;
            if (backToMainMenu != null)
            {
                backToMainMenu.Invoke();
            }
        }
        else
        {
            backgroundImage.sprite = _CurrentLevel.Value.levelMiniature;
            if (_IsMoveToNextLevel.Value)
            {
                if (normalLoad != null)
                {
                    normalLoad.Invoke();
                }
            }
            else
            {
                if (backToMainMenu != null)
                {
                    backToMainMenu.Invoke();
                }
            }
        }

        // Stops any coroutine already running, so only one of each is active.
        if (updateCoroutine != null)
        {
            StopCoroutine(updateCoroutine);
            updateCoroutine = null;
        }

        if (canvasCoroutine != null)
        {
            StopCoroutine(canvasCoroutine);
            canvasCoroutine = null;
        }

        canvasCoroutine = StartCoroutine(CanvasUpdate());
        updateCoroutine = StartCoroutine(TimerUpdate());

        if (onStart != null)
        {
            onStart.Invoke();
        }
    }

    private IEnumerator TimerUpdate()
    {
        while (true)
        {
            StringBuilder sb = new StringBuilder();
            if (!_IsMoveToNextLevel.Value)
            {
                timeNow -= speed;

                if (timeNow < 0f)
                {
                    timeNow = 0f;
                }
            }
            else
            {
                timeNow += speed;
            }

            Timer.AppendFormattedTimeToStringBuilder((int)timeNow, sb);
            // A leading "00" in the formatted time is shown as "--".
            string tapeTime = Regex.Replace(sb.ToString(), "^00", "--");
            vhsTimer.text = "TCR: " + tapeTime + "\t CAM1";
            yield return new WaitForSecondsRealtime(0.25f);
        }
    }

    private IEnumerator CanvasUpdate()
    {
        float valAlpha = 0f;
        while (true)
        {
            // Maps sin to the 0–1 range. At 0.25 radians per step, one full pulse takes about 25
            // steps.
            rewindImagesGroup.alpha = (Mathf.Sin(valAlpha) + 1f) / 2f;
            valAlpha += 0.25f;
            yield return new WaitForSecondsRealtime(0.01f);
        }
    }

    /// <summary>
    /// When the object is destroyed while enabled, Unity runs OnDisable first, so onEnd is invoked
    /// here as well as in OnDestroy.
    /// </summary>
    private void OnDisable()
    {
        if (canvasCoroutine != null)
        {
            StopCoroutine(canvasCoroutine);
            canvasCoroutine = null;
        }

        if (updateCoroutine != null)
        {
            StopCoroutine(updateCoroutine);
            updateCoroutine = null;
        }

        if (onEnd != null)
        {
            onEnd.Invoke();
        }
    }

    private void OnDestroy()
    {
        if (canvasCoroutine != null)
        {
            StopCoroutine(canvasCoroutine);
            canvasCoroutine = null;
        }

        if (updateCoroutine != null)
        {
            StopCoroutine(updateCoroutine);
            updateCoroutine = null;
        }

        if (onEnd != null)
        {
            onEnd.Invoke();
        }
    }
}
