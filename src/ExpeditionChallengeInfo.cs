/*
 * An abstract base for challenge assets. Each subclass builds fresh progress data and a
 * description, and appends the progress counter produced here. Data matches on challenge type
 * alone unless a subclass narrows it.
 */
using System;
using DG.Tweening;
using I2.Loc;
using UnityEngine;

[Serializable]
public abstract class ExpeditionChallengeInfo : ScriptableObject
{
    public ChallengeTag Tag;
    public ExpeditionChallengeType _ChallengeType;
    public TierType _TierType;
    public int _Amount, _RewardPoints, _UnlockPlayerLevel;
    public string _LocKey;
    
    public abstract ExpeditionChallengeData GetExpeditionChallengeData();

    /// <summary>
    /// Progress is clamped before display: with _Amount 10, progress 12 gives "|10/10" and progress
    /// -3 gives "|0/10".
    /// </summary>
    public virtual string GetDesc(int progress) => string.Format("|{0}/{1}", Mathf.Clamp(progress, 0, _Amount), _Amount).ToUpper();

    public virtual bool IsEquals(ExpeditionChallengeData data) => data.ChallengeType == _ChallengeType;
}
