/*
 * A challenge counting points with no sub-kind. The data Tag is fixed at -1, and the base IsEquals
 * is kept, so any data of the same challenge type matches. The description is the formatted
 * translation, or the bare key, followed by the progress counter.
 */
using System;
using I2.Loc;
using UnityEngine;

[CreateAssetMenu(fileName = "ExpeditionChallengeInfo_Points", menuName = "ELVARO/ExpeditionChallenges/ExpeditionChallengeInfo_Points")]
public class ExpeditionChallengeInfo_Points : ExpeditionChallengeInfo
{
    public override string GetDesc(int progress)
    {
        var translation = LocalizationManager.GetTranslation(_LocKey)?.ToUpper();
        if (!String.IsNullOrEmpty(translation))
        {
            return String.Format(translation, _Amount) + base.GetDesc(progress);
        }

        return String.Format("{0}", _LocKey) + base.GetDesc(progress);
    }
    
    public override ExpeditionChallengeData GetExpeditionChallengeData()
    {
        return new ExpeditionChallengeData()
        {
            Amount = 0, 
            Tag = -1,
            ChallengeType = _ChallengeType
        };
    }
}
