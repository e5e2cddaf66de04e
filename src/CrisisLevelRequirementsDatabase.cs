/*
 * Asset listing, for each crisis level, whether it is available and the requirements it carries.
 * The lookup returns the entry for the level after a given one.
 */
using System;
using System.Collections.Generic;
using TalnoDex.Scripts;
using UnityEngine;

[CreateAssetMenu(fileName = "CrisisLevelRequirementsDatabase", menuName = "ELVARO/CrisisLevelRequirementsDatabase")]
public class CrisisLevelRequirementsDatabase : ScriptableObject
{
    public List<CrisisLevelRequirements> data;

    /// <summary>
    /// Looks for the entry whose level is one higher: currentLevel 3 returns the first entry with
    /// level 4, or null if no entry has it.
    /// </summary>
    public CrisisLevelRequirements GetNextLevelRequirements(int currentLevel)
    {
        for(int i = 0; i < data.Count; i++)
        {
            if (data[i].level == currentLevel + 1)
            {
                return data[i];
            }
        }

        return null;
    }
}

[Serializable]
public class CrisisLevelRequirements
{
    public int level;
    public bool isAvailable;
    /// <summary>
    /// Each requirement's type selects which of value, dinoTag or itemID it uses.
    /// </summary>
    public List<CrisisSingleRequirement> requirements;
}
    
[Serializable]
public class CrisisSingleRequirement
{
    public enum RequirementType
    {
        None, Score, PlayerLevel, Item, KillEnemy
    }

    public int value;
    public RequirementType requirementType;
    public EnemyInfo.DinoTag dinoTag;
    public ItemID itemID;
    public string LocKey;
        
    public string GetLocalization()
    {
        return string.Empty;
    }
}
