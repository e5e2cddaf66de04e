/*
 * A challenge tied to a combo type. The enum's integer is stored as the data Tag and checked again
 * in IsEquals together with the challenge type. The description formats the uppercased translation
 * with _Amount, or falls back to the key and enum name, and then appends the base progress
 * counter.
 */
using System;
using I2.Loc;
using UnityEngine;

[CreateAssetMenu(fileName = "ExpeditionChallengeInfo_ComboScore", menuName = "ELVARO/ExpeditionChallenges/ExpeditionChallengeInfo_ComboScore")]
public class ExpeditionChallengeInfo_ComboScore : ExpeditionChallengeInfo
{
    public ComboChallengeType _ComboChallengeType;

    public override string GetDesc(int progress)
    {
        var translation = LocalizationManager.GetTranslation(_LocKey)?.ToUpper();
        if (!String.IsNullOrEmpty(translation))
        {
            return String.Format(translation, _Amount) + base.GetDesc(progress);
        }

        return String.Format("{0} {1}", _LocKey, _ComboChallengeType.ToString()) + base.GetDesc(progress);
    }

    public override bool IsEquals(ExpeditionChallengeData data)
    {
        // The tag comparison narrows the base type check, so two combo challenges of the same type
        // but different combo kinds stay distinct.
        return (int)_ComboChallengeType == data.Tag && base.IsEquals(data);
    }

    public override ExpeditionChallengeData GetExpeditionChallengeData()
    {
        return new ExpeditionChallengeData()
        {
            Amount = 0, 
            Tag = (int)_ComboChallengeType,
            ChallengeType = _ChallengeType
        };
    }
}
