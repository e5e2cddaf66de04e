/*
 * A challenge counting a specific action type. The action enum's integer doubles as the data Tag,
 * so data built by GetExpeditionChallengeData always satisfies this asset's IsEquals. The
 * description uses the uppercased translation with _Amount as {0}, or the key and enum name when
 * no translation exists.
 */
using System;
using I2.Loc;
using UnityEngine;

[CreateAssetMenu(fileName = "ExpeditionChallengeInfo_Action", menuName = "ELVARO/ExpeditionChallenges/ExpeditionChallengeInfo_Action")]
public class ExpeditionChallengeInfo_Action : ExpeditionChallengeInfo
{
    public ChallengeActionType _ActionChallengeType;

    public override string GetDesc(int progress)
    {
        var translation = LocalizationManager.GetTranslation(_LocKey)?.ToUpper();
        if (!String.IsNullOrEmpty(translation))
        {
            return String.Format(translation, _Amount) + base.GetDesc(progress);
        }

        return String.Format("{0} {1}", _LocKey, _ActionChallengeType.ToString()) + base.GetDesc(progress);
    }

    public override ExpeditionChallengeData GetExpeditionChallengeData()
    {
        // Progress starts at zero, and the Tag stores the action type as an int for later
        // matching.
        return new ExpeditionChallengeData()
        {
            Amount = 0, 
            Tag = (int)_ActionChallengeType,
            ChallengeType = _ChallengeType
        };
    }

    public override bool IsEquals(ExpeditionChallengeData data)
    {
        // Both the tag and the challenge type must agree, so another challenge type that reuses
        // the same integer will not match.
        return (int)_ActionChallengeType == data.Tag && base.IsEquals(data);
    }
}
