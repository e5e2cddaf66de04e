/*
 * Fills the end-of-level summary popup when it starts. Set switches input to UI, silences and
 * pauses all audio, and marks the level as ended. It then sends kill, time, secret, points and
 * level-name strings to UnityEvents for the UI to show. Challenges and the next-level button are
 * shown or hidden depending on the level data, and onSet fires last, once everything else is in
 * place.
 */
using System;
using System.Collections.Generic;
using System.Text;
using I2.Loc;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class LevelEndInfoPopupSetter : MonoBehaviour
{
    [Header("SOA")]
    [SerializeField]
    private BoolVariable _LevelEnded;
    [SerializeField]
    private IntVariable _KillCounter;
    [SerializeField]
    private IntVariable _SecretCounter;
    [SerializeField]
    private IntVariable _LevelTimer;
    [SerializeField]
    private IntVariable _ExpeditionTimer;
    [SerializeField]
    private LevelInfoVariable _LevelInfo;
    [SerializeField]
    private IntVariable _LevelEnemyAmount;
    [SerializeField]
    private IntVariable _LevelSecretAmount;
    [SerializeField]
    private IntVariable _TotalPoints;
    [SerializeField]
    private ExpeditionChallengeCollection challengeCollections;
    [Header("UI")]
    [SerializeField]
    private GameObject challengesPivot;
    [SerializeField]
    private GameObject nextLevelButtonPivot;
    [SerializeField]
    private LayoutGroup buttonLayoutGroup;

    [Header("Events")]
    [SerializeField]
    private StringUnityEvent onKillTextSet;
    [SerializeField]
    private StringUnityEvent onSecretsCounterrSet;
    [SerializeField]
    private StringUnityEvent onLevelTimerSet;
    [SerializeField]
    private StringUnityEvent onLevelNameSet;
    [SerializeField]
    private StringUnityEvent onPointsTextSet;
    [SerializeField]
    private UnityEvent onChallengeSet;
    [SerializeField]
    private UnityEvent onSet;
    [SerializeField]
    private UnityEvent onExpeditionFinished;

    private void Start()
    {
        Set();
    }

    public void Set()
    {
        // Setting AudioListener.volume to 0 and pause to true mutes every source and pauses
        // playback while the popup is open.
        InputHelper.SetUIInput(true);

        AudioListener.volume = 0f;
        AudioListener.pause = true;

        _LevelEnded.Value = true;

        if (onKillTextSet != null)
        {
            onKillTextSet.Invoke(string.Format("{0}", _KillCounter.Value));
        }

        // An expedition shows the expedition-wide timer. Any other level type shows the per-level
        // timer, and so does a missing LevelInfo (the else branch below).
        if (_LevelInfo.Value != null)
        {
            switch (_LevelInfo.Value.levelType)
            {
                case LevelType.Expedition:
                    StringBuilder sb2 = new StringBuilder();
                    Timer.AppendFormattedTimeToStringBuilderMinutes(_ExpeditionTimer.Value, sb2);
                    if (onLevelTimerSet != null)
                    {
                        onLevelTimerSet.Invoke(sb2.ToString());
                    }
                    break;
                default:
                    StringBuilder sb = new StringBuilder();
                    Timer.AppendFormattedTimeToStringBuilderMinutes(_LevelTimer.Value, sb);
                    if (onLevelTimerSet != null)
                    {
                        onLevelTimerSet.Invoke(sb.ToString());
                    }
                    break;
            }
        }
        else
        {
            StringBuilder sb = new StringBuilder();
            Timer.AppendFormattedTimeToStringBuilderMinutes(_LevelTimer.Value, sb);
            if (onLevelTimerSet != null)
            {
                onLevelTimerSet.Invoke(sb.ToString());
            }
        }

        if (onSecretsCounterrSet != null)
        {
            onSecretsCounterrSet.Invoke(string.Format("{0}/{1}", _SecretCounter.Value, _LevelSecretAmount));
        }

        // The challenges block appears only when the collection holds at least one entry; the UI
        // fills it through onChallengeSet.
        if (challengeCollections.List.Count > 0)
        {
            challengesPivot.SetActive(true);
            if (onChallengeSet != null)
            {
                onChallengeSet.Invoke();
            }
        }
        else
        {
            challengesPivot.SetActive(false);
        }

        // Totals below 1000 are zero-padded to four digits, so 42 becomes "+0042", while 1500
        // becomes "+1500". A total of zero or less sends no text, so the points field keeps
        // whatever it showed before.
        int points = _TotalPoints.Value;
        if (points > 0)
        {
            if (points < 1000)
            {
                if (onPointsTextSet != null)
                {
                    onPointsTextSet.Invoke("+" + _TotalPoints.Value.ToString("0000"));
                }
            }
            else
            {
                if (onPointsTextSet != null)
                {
                    onPointsTextSet.Invoke("+" + _TotalPoints.Value.ToString());
                }
            }
        }

        if (_LevelInfo.Value != null)
        {
            // The ?. keeps a null translation from throwing; in that case null is passed on to the
            // listeners.
            string LevelName = LocalizationManager.GetTranslation(_LevelInfo.Value.levelNameKey)?.ToUpper();
            if (onLevelNameSet != null)
            {
                onLevelNameSet.Invoke(LevelName);
            }
            // An expedition has no next level, so the button is hidden and the remaining buttons
            // are re-anchored to the top centre.
            if (_LevelInfo.Value.levelType == LevelType.Expedition)
            {
                buttonLayoutGroup.childAlignment = TextAnchor.UpperCenter;
                nextLevelButtonPivot.SetActive(false);
            }
        }

        // Fires after every text and pivot above has been set.
        if (onSet != null)
        {
            onSet.Invoke();
        }
    }
}
