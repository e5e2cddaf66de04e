/*
 * A challenge for hunting one dinosaur tag. The tag's integer is stored in and compared against
 * the data Tag. When the challenge text is translated, the dinosaur's own translation is looked up
 * under "Dinosaurs/" plus the tag name and passed as {1}, with _Amount as {0}.
 */
using System;
using I2.Loc;
using UnityEngine;

[CreateAssetMenuAttribute(fileName = "ExpeditionChallengeInfo_Hunting", menuName = "ELVARO/ExpeditionChallenges/ExpeditionChallengeInfo_Hunting")]
public class ExpeditionChallengeInfo_Hunting : ExpeditionChallengeInfo
{
    public EnemyInfo.DinoTag _DinoTag;

    public override string GetDesc(int progress)
    {
        var translation = LocalizationManager.GetTranslation(_LocKey)?.ToUpper();
        if (!String.IsNullOrEmpty(translation))
        {
            var dinoTag = _DinoTag.ToString();
            // If no dinosaur translation exists this is null, and String.Format then renders {1}
            // as empty text.
            var dinoTranslation = LocalizationManager.GetTranslation("Dinosaurs/" + dinoTag)?.ToUpper();
            return String.Format(translation, _Amount, dinoTranslation) + base.GetDesc(progress);
        }

        // Without a challenge translation, the raw key and tag name stand in for the description.
        return String.Format("{0} {1}", _LocKey, _DinoTag.ToString()) + base.GetDesc(progress);
    }

    public override bool IsEquals(ExpeditionChallengeData data)
    {
        return (int)_DinoTag == data.Tag && base.IsEquals(data);
    }

    public override ExpeditionChallengeData GetExpeditionChallengeData()
    {
        return new ExpeditionChallengeData()
        {
            Amount = 0,
            Tag = (int)_DinoTag,
            ChallengeType = _ChallengeType
        };
    }
}
