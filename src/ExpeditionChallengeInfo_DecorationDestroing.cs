/*
 * A challenge tied to one decoration ID. That ID's integer becomes the data Tag and must match it,
 * together with the challenge type, in IsEquals. The description uses the uppercased translation
 * formatted with _Amount, or the key plus the ID name when the translation is missing or empty.
 */
using System;
using I2.Loc;
using UnityEngine;

[CreateAssetMenu(fileName = "ExpeditionChallengeInfo_DecorationDestroing", menuName = "ELVARO/ExpeditionChallenges/ExpeditionChallengeInfo_DecorationDestroing")]
public class ExpeditionChallengeInfo_DecorationDestroing : ExpeditionChallengeInfo
{
    public DecorationID _DecorationID;

    public override string GetDesc(int progress)
    {
        var translation = LocalizationManager.GetTranslation(_LocKey)?.ToUpper();
        if (!String.IsNullOrEmpty(translation))
        {
            return String.Format(translation, _Amount) + base.GetDesc(progress);
        }

        return String.Format("{0} {1}", _LocKey, _DecorationID.ToString()) + base.GetDesc(progress);
    }

    public override bool IsEquals(ExpeditionChallengeData data)
    {
        return (int)_DecorationID == data.Tag && base.IsEquals(data);
    }

    public override ExpeditionChallengeData GetExpeditionChallengeData()
    {
        // The Tag holds the decoration ID as an int; the Amount counter begins at zero.
        return new ExpeditionChallengeData()
        {
            Amount = 0, 
            Tag = (int)_DecorationID,
            ChallengeType = _ChallengeType
        };
    }
}
