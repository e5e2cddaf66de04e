/*
 * A challenge for collecting one item ID. The ID's integer is stored as the data Tag and checked
 * in IsEquals along with the challenge type. The description formats the uppercased translation
 * with _Amount and adds the base progress counter, falling back to the key plus the item name.
 */
using System;
using I2.Loc;
using UnityEngine;

[CreateAssetMenu(fileName = "ExpeditionChallengeInfo_ItemCollecting", menuName = "ELVARO/ExpeditionChallenges/ExpeditionChallengeInfo_ItemCollecting")]
public class ExpeditionChallengeInfo_ItemCollecting : ExpeditionChallengeInfo
{
    public ItemID _ItemID;

    public override string GetDesc(int progress)
    {
        var translation = LocalizationManager.GetTranslation(_LocKey)?.ToUpper();
        if (!String.IsNullOrEmpty(translation))
        {
            // Formatting is guarded because a translation holding a placeholder beyond {0}, for
            // example {1}, throws a FormatException when only _Amount is supplied.
            try
            {
                return String.Format(translation, _Amount) + base.GetDesc(progress);
            }
            catch (Exception)
            {
                // The fallback text matches the one used when no translation exists.
                return _LocKey + " " + _ItemID.ToString() + base.GetDesc(progress);
            }
        }
        
        return _LocKey + " " + _ItemID.ToString() + base.GetDesc(progress);
    }

    public override bool IsEquals(ExpeditionChallengeData data)
    {
        return (int) _ItemID == data.Tag && base.IsEquals(data);
    }

    public override ExpeditionChallengeData GetExpeditionChallengeData()
    {
        return new ExpeditionChallengeData()
        {
            Amount = 0,
            Tag = (int)_ItemID,
            ChallengeType = _ChallengeType
        };
    }
}
