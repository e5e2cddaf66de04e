/*
 * Tracks per-level stats in shared variables: kill and secret counters, expedition challenge
 * progress and an expedition countdown. Set and LevelStarted reset the state. UpdateChallenge
 * routes incoming challenge data to the matching entry in the challenge collection. Update counts
 * the timer down each frame and kills the player when it reaches zero. LevelEnd or a timeout death
 * freezes the countdown until LevelStarted or Set clears both flags.
 */
using System.Collections.Generic;
using TalnoDex.Scripts;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;

public class LevelStatsController : MonoBehaviour
{
    [BackgroundColorELVARO(0, 0, 1, 1)][SerializeField] private LevelInfoVariable CurrentLevel;
    [SerializeField] private ExpeditionChallengeCollection challengeCollections;
    [BackgroundColorELVARO(0, 0, 1, 1)][SerializeField] private IntVariable _KillCounter;
    [SerializeField] private IntVariable _SecretCounter;
    [SerializeField] private BoolVariable isExpeditionLevel;
    [SerializeField] private IntVariable expeditionTimer;
    [SerializeField] private TierTypeVariable _TierTypeVariable;
    [SerializeField] private GameObjectVariable _playerTarget;
    [BackgroundColorELVARO(0, 0, 1, 1)][SerializeField] private GameEvent onChallengesUIUpdate;
    [SerializeField] private GameEvent onDeathByTimesUp;
    [BackgroundColorELVARO]
    [SerializeField] private bool expeditionCounterUpdate = false;

    /// <summary>
    /// Counts seconds since LevelStarted and starts at 1, so the first displayed value is already
    /// one below the time limit.
    /// </summary>
    private float cachedExpeditionTimer = 1;
    private bool deathByTimesUp = false;
    private bool levelEnd = false;
    public void Set()
    {
        _KillCounter.Value = 0;
        _SecretCounter.Value = 0;
        deathByTimesUp = false;
        levelEnd = false;
    }

    public void LevelStarted()
    {
        cachedExpeditionTimer = 1;
        expeditionTimer.Value = 0;
        // The countdown runs only if the level is flagged as an expedition at the moment
        // LevelStarted is called.
        expeditionCounterUpdate = isExpeditionLevel.Value;
        deathByTimesUp = false;
        levelEnd = false;
    }

    public void IncrementKill()
    {
        _KillCounter.Value++;
    }
    
    public void IncrementSecret()
    {
        _SecretCounter.Value++;
    }

    public void UpdateChallenge(ExpeditionChallengeData data)
    {
        // HUB levels never record challenge progress. CurrentLevel.Value must not be null when
        // data is non-null.
        if (data == null || CurrentLevel.Value.levelType == LevelType.HUB)
            return;

        // Combo and Points keep the highest amount seen; every other type adds to progress. With
        // an empty collection, the fallback call loops zero times and changes nothing.
        if (challengeCollections.List.Count > 0)
        {
           switch(data.ChallengeType)
           {
               case ExpeditionChallengeType.Hunting:
                   UpdateChallengeProgress(data);
                   break;
               case ExpeditionChallengeType.DecorationDestroying:
                   UpdateChallengeProgress(data);
                   break;
               case ExpeditionChallengeType.ItemCollecting:
                   UpdateChallengeProgress(data);
                   break;
               case ExpeditionChallengeType.Action:
                   UpdateChallengeProgress(data);
                   break;
               case ExpeditionChallengeType.Combo:
                   UpdateChallengeProgress(data, false);
                   break;
               case ExpeditionChallengeType.Points:
                   UpdateChallengeProgress(data, false);
                   break;
               default:
                   UpdateChallengeProgress(data);
                   break;
           }
        }
        else
        {
            UpdateChallengeProgress(data);
        }
    }

    /// <summary>
    /// Changes only the first holder whose info matches the data. Example: with progress 5, amount
    /// 3 gives 8 when incrementing, while in max mode progress stays 5; amount 7 in max mode gives
    /// 7.
    /// </summary>
    private void UpdateChallengeProgress(ExpeditionChallengeData data, bool increment = true)
    {
        for (int j = 0; j < challengeCollections.List.Count; j++)
        {
            var challengeInfo = challengeCollections.List[j] as ExpeditionChallengeInfoHolder;
            if (challengeInfo != null && challengeInfo._Info.IsEquals(data))
            {
                if (increment)
                {
                    challengeInfo._Progress += data.Amount;
                }
                else
                {
                    if (data.Amount > challengeInfo._Progress)
                    {
                        challengeInfo._Progress = data.Amount;
                    }
                }

                // The UI event is raised for any matching entry, even when max mode leaves
                // progress unchanged.
                onChallengesUIUpdate?.Raise();
                break;
            }
        }
    }

    public void RestartChallengesProgress()
    {
        for (int j = 0; j < challengeCollections.List.Count; j++)
        {
            // Entries that are not ExpeditionChallengeInfoHolder are skipped and keep their
            // progress.
            var challengeInfo = challengeCollections.List[j] as ExpeditionChallengeInfoHolder;
            if (challengeInfo != null)
            {
                challengeInfo._Progress = 0;
            }
        }
    }
    
    public void Update()
    {
        if (expeditionCounterUpdate && !deathByTimesUp && !levelEnd)
        {
            // Uses the game's own delta time, so the countdown follows that controller's time
            // scale.
            cachedExpeditionTimer += TimeScaleController.DeltaTime;
            int ExpeditionTimeLimit =
                AlgorithmsHolder.GetExpeditionTimeLimit(_TierTypeVariable.Value);
            // Example: with a limit of 300 and 12.7 seconds accumulated, the cast truncates to 12
            // and the timer shows 288; the clamp keeps it from going below 0.
            expeditionTimer.Value = Mathf.Clamp(ExpeditionTimeLimit - ((int)cachedExpeditionTimer), 0, int.MaxValue);
            if (expeditionTimer.Value <= 0)
            {
                Health playerHealth = _playerTarget.Value?.GetComponent<Health>();
                // If the player target or its Health is missing, no flag is set and this branch
                // runs again on the next frame.
                if (playerHealth != null)
                {
                    Debug.LogError("TimesUp in expedtion. You are dead!");
                    playerHealth.InflictDamage(1000, null, Vector3.zero, "TimesUp", false, false, false, false, false, EnemyInfo.DinoTag.None);
                    onDeathByTimesUp?.Raise();
                    // Stops the lethal damage and the event from repeating on later frames.
                    deathByTimesUp = true;
                }
            }
        }
    }

    public void LevelEnd()
    {
        levelEnd = true;
    }
}
