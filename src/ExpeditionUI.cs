/*
 * Builds and updates the challenge rows and the reward row for the selected level, using the
 * shared challenge collection. Set removes previous rows and pending coroutines, instantiates one
 * row per challenge holder, and reveals the rows one after another every 0.25 seconds, followed by
 * the reward row. Refresh later updates those rows in place by index, so it relies on the
 * collection keeping the same order it had when Set ran. For expedition levels, Update pushes the
 * formatted expedition timer to onLevelTimerSet every frame.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Events;
using ScriptableObjectArchitecture;

public class ExpeditionUI : MonoBehaviour
{
    [SerializeField] private LevelInfoVariable selectedLevelInfoVariable;
    [SerializeField] private ExpeditionChallengeCollection challengeCollections;
    [SerializeField] private ExpecitionChallenge_RewardUI expedition_rewardUI;
    [SerializeField] private ExpeditionChallengeUI expeditionUI;
    [SerializeField] private HUBDataVariable _hubDataVariable;
    [SerializeField] private TierTypeVariable _TierTypeVariable;
    [SerializeField] private IntVariable _ExpeditionTimer;
    [SerializeField] private RectTransform contentRectTransform;
    [SerializeField] private RectTransform challengesHeader;
    [SerializeField] private RectTransform expeditionHeader;
    [SerializeField] private bool isRewardShowEnabled = true;
    /// <summary>
    /// When true, challenges that are not finished are shown as failed, and the reward is marked
    /// failed unless every challenge is complete.
    /// </summary>
    [SerializeField] private bool isFailedCheck = false;
    [SerializeField] private StringUnityEvent onLevelTimerSet;
    /// <summary>
    /// Handles of the staggered reveal coroutines, kept so a new Set or OnDestroy can stop reveals
    /// that have not run yet.
    /// </summary>
    private List<Coroutine> _cachedCoroutines = new List<Coroutine>();
    private List<ExpeditionChallengeUI> _cachedChallengeRows = new List<ExpeditionChallengeUI>();
    private ExpecitionChallenge_RewardUI cachedReward = null;
    private List<int> cachedProgress = new List<int>();
    /// <summary>
    /// Becomes true only for an expedition level when the reward row is built, and false only for a
    /// non-expedition level in that same branch. Update reads it every frame.
    /// </summary>
    private bool hasExpeditionCounter = false;
    public void Set()
    {
        // Old rows, the reward and pending reveals are removed first, so repeated calls never
        // stack rows.
        Clear();
        StopCoroutines();

        // For HUB levels or an empty collection, nothing is shown beyond the cleared state, in
        // which both headers are hidden.
        if (selectedLevelInfoVariable.Value != null && selectedLevelInfoVariable.Value.levelType != LevelType.HUB)
        {
            var count = challengeCollections.List.Count;
            if (count > 0)
            {
                if (selectedLevelInfoVariable.Value.levelType != LevelType.Expedition)
                {
                    expeditionHeader.gameObject.SetActive(false);
                    challengesHeader.gameObject.SetActive(true);

                }
                else
                {
                    expeditionHeader.gameObject.SetActive(true);
                    challengesHeader.gameObject.SetActive(false);
                }

                var point = 0;
                var compliteCounter = 0;
                for (int i = 0; i < challengeCollections.List.Count; i++)
                {
                    // Entries that are not ExpeditionChallengeInfoHolder get no row, but they
                    // still use up an index in the reveal delay.
                    if (challengeCollections.List[i] is ExpeditionChallengeInfoHolder infoHolder)
                    {
                        var challengeRow = Instantiate(expeditionUI, contentRectTransform.gameObject.transform).GetComponent<ExpeditionChallengeUI>();
                        challengeRow.Set(infoHolder._Info.GetDesc(infoHolder._Progress) ?? string.Empty);
                        var progress = infoHolder._Progress;
                        var amount = infoHolder._Info._Amount;

                        // A challenge counts as complete once progress reaches its amount, for
                        // example 5 of 5. With isFailedCheck on, anything less is marked failed.
                        if (progress >= amount)
                        {
                            challengeRow.SetCompleted();
                            compliteCounter++;
                        }
                        else if (isFailedCheck)
                        {
                            challengeRow.SetFailed();
                        }

                        // cachedProgress and _cachedChallengeRows grow together so Refresh can
                        // match them by index.
                        cachedProgress.Add(infoHolder._Progress);
                        _cachedChallengeRows.Add(challengeRow);
                        // Row i appears after i * 0.25 seconds, so rows 0, 1 and 2 appear at 0,
                        // 0.25 and 0.5 seconds.
                        var showRow = StartCoroutine(Delay(() =>
                        {
                            challengeRow.Show();
                        }, i * 0.25f));
                        _cachedCoroutines.Add(showRow);

                        // Points are summed over all holders, finished or not. They become the
                        // reward only when the level has no item reward for the tier.
                        point += infoHolder._Info._RewardPoints;
                    }
                }

                if (isRewardShowEnabled)
                {
                    cachedReward = Instantiate(expedition_rewardUI, contentRectTransform.gameObject.transform).GetComponent<ExpecitionChallenge_RewardUI>();

                    // Non-expedition levels take the Default tier reward, while expeditions take
                    // the tier chosen in the popup through _TierTypeVariable.
                    if (selectedLevelInfoVariable.Value.levelType != LevelType.Expedition)
                    {
                        var item = selectedLevelInfoVariable.Value.challengeLevelInfo.GetRewardForTier(TierType.Default);
                        if (item != null)
                        {
                            cachedReward.SetItemInfoReward(item);
                        }
                        else
                        {
                            cachedReward.SetPointsReward(point);
                        }
                        hasExpeditionCounter = false;
                    }
                    else
                    {
                        hasExpeditionCounter = true;
                        var item = selectedLevelInfoVariable.Value.challengeLevelInfo.GetRewardForTier(_TierTypeVariable.Value);
                        if (item != null)
                        {
                            cachedReward.SetItemInfoReward(item);
                        }
                        else
                        {
                            cachedReward.SetPointsReward(point);
                        }
                    }

                    // The reward is marked failed unless every challenge was complete; for
                    // example, 2 of 3 complete fails it.
                    if (isFailedCheck && compliteCounter != count)
                    {
                        cachedReward?.SetRewardFailed();
                    }

                    // The reward appears one step after the last row: with 3 challenges, at 0.75
                    // seconds.
                    var showReward = StartCoroutine(Delay(() =>
                    {
                        cachedReward.Show();
                    }, count * 0.25f));
                    _cachedCoroutines.Add(showReward);
                }
            }
        }

    }
    /// <summary>
    /// Must follow Set, since it only updates rows that Set created. Text uses progress clamped to
    /// 0..amount, so a progress of 7 of 5 reads as 5. Rows already completed keep their state.
    /// Other rows fire Refresh only when progress differs from the cached value, and become
    /// complete once progress reaches the amount.
    /// </summary>
    public void Refresh()
    {
        if (selectedLevelInfoVariable.Value != null && selectedLevelInfoVariable.Value.levelType != LevelType.HUB && challengeCollections.List.Count > 0)
        {
            for (int i = 0; i < challengeCollections.List.Count; i++)
            {
                if (challengeCollections.List[i] is ExpeditionChallengeInfoHolder infoHolder && i < _cachedChallengeRows.Count)
                {
                    var progress = infoHolder._Progress;
                    var amount = infoHolder._Info._Amount;
                    _cachedChallengeRows[i].Set(infoHolder._Info.GetDesc(Mathf.Clamp(progress, 0, amount)) ?? string.Empty);
                    if (!_cachedChallengeRows[i]._IsCompleted)
                    {
                        if (i < cachedProgress.Count)
                        {
                            if (progress != cachedProgress[i])
                            {
                                _cachedChallengeRows[i].Refresh();
                                cachedProgress[i] = progress;
                                if (progress >= amount)
                                {
                                    _cachedChallengeRows[i].SetCompleted();
                                }
                            }
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Formats the timer value in minutes and raises onLevelTimerSet with that text each frame.
    /// </summary>
    private void Update()
    {
        if (hasExpeditionCounter)
        {
            var str = new StringBuilder();
            Timer.AppendFormattedTimeToStringBuilderMinutes(_ExpeditionTimer.Value, str);
            onLevelTimerSet?.Invoke(str.ToString());
        }
    }
    private void OnDestroy()
    {
        // Stops pending reveals so none fires after this object is destroyed.
        StopCoroutines();
    }
    private void StopCoroutines()
    {
        for (int i = 0; i < _cachedCoroutines.Count; i++)
        {
            if (_cachedCoroutines[i] != null)
            {
                StopCoroutine(_cachedCoroutines[i]);
            }
        }
        _cachedCoroutines.Clear();
    }
    private IEnumerator Delay(UnityAction onDelay, float delay)
    {
        yield return new WaitForSeconds(delay);
        onDelay?.Invoke();
    }
    /// <summary>
    /// DestroyImmediate removes old rows right away instead of at the end of the frame, before Set
    /// adds new ones under the same content transform.
    /// </summary>
    private void Clear()
    {
        challengesHeader.gameObject.SetActive(false);
        expeditionHeader.gameObject.SetActive(false);
        if (_cachedChallengeRows.Count > 0)
        {
            for (int i = 0; i < _cachedChallengeRows.Count; i++)
            {
                DestroyImmediate(_cachedChallengeRows[i].gameObject);
            }
            _cachedChallengeRows.Clear();
        }
        // cachedProgress is cleared even when no rows exist, so its indices keep matching
        // _cachedChallengeRows.
        cachedProgress.Clear();
        if (cachedReward != null)
        {
            DestroyImmediate(cachedReward.gameObject);
            cachedReward = null;
        }
    }
}
