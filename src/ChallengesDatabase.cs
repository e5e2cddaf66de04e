/*
 * Asset holding the list of expedition challenges. Its lookup walks the list and returns the first
 * entry whose Tag matches, or null if none does.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "ChallengesDatabase", menuName = "ELVARO/ChallengesDatabase")]
public class ChallengesDatabase : ScriptableObject
{
    public List<ExpeditionChallengeInfo> challenges = new List<ExpeditionChallengeInfo>();

    public ExpeditionChallengeInfo GetChallengeInfoWithTag(ChallengeTag tag)
    {
        for(int i = 0; i < challenges.Count; i++)
        {
            if (challenges[i].Tag == tag)
            {
                return challenges[i];
            }
        }

        return null;
    }
}
