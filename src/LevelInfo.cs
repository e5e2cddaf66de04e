/*
 * Defines the per-level data asset and the serializable records nested in it: placed objects, fog
 * and sky settings, boundaries, enemy multipliers, modifiers and challenge setup. The one routine
 * with real logic is GetRandomizedChallenges. It builds a level's challenge list from the
 * hardcoded pool first and then fills any slots left from the randomized pool, gated by crisis
 * level, tier and player level. FogDataInfo and ChallengeLevelInfo add small lookups that return
 * the first entry matching a type or tier.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using ScriptableObjectArchitecture;
using System.Linq;

public class LevelInfo : ScriptableObject
{
    public int levelID;
    public string levelName;
    public string levelNameKey;
    public int TotalSecrets;
    public LevelType levelType;
    public ArrowHints arrowHints;
    public bool forcePlayerHealth;
    public bool forceNoWeapons;
    public bool forceFlashlightEnabled;
    public bool isWorkInProgress;
    public int compasDirectionShift; 

    public AudioClip levelAmbient;
    public Sprite levelMiniature;
    public GameObject endLevelCutscenePrefab;
    public GameObject levelMapPrefab;
    public BoundaryInfo boundaryInfo;
    public EnemiesInfo enemiesInfo;
    public FogDataInfo fogInfo;
    public int  challengesCrisisRequirement;
    public ChallengeLevelInfo challengeLevelInfo;
    public List<LevelModifier> modifiers; 

    public List<LevelObjectInfo> elements;
    public List<MapObjectInfo> mapObjects;
    public bool enableDistQualityMultiplier = true;
    [SerializeField] public List<LevelController.DistSettings> distSettingsToOverride;

    public bool forceOverlayColor;
    public Color32 overlayColor;

    /// <summary>
    /// Returns an empty list when there is no HUB data, when crisisLevel is below
    /// challengesCrisisRequirement, or when challengeLevelInfo is missing. Otherwise the hardcoded
    /// challenges use up slots from the level-type limit first, and randomized challenges fill what
    /// is left. Each entry starts with zero progress.
    /// </summary>
    public List<ExpeditionChallengeInfoHolder> GetRandomizedChallenges(HUBDataVariable hUBDataVariable, TierType tierType)
    {
        List<ExpeditionChallengeInfoHolder> infos = new List<ExpeditionChallengeInfoHolder>();
        if (hUBDataVariable.Value == null)
            return infos;

        if (hUBDataVariable.Value.crisisLevel < challengesCrisisRequirement)
            return infos;

        if (challengeLevelInfo == null)
            return infos;

        int maxChallenges = AlgorithmsHolder.GetMapChallengesAmount(levelType);      

        if (challengeLevelInfo.hardcodedChallenges != null && challengeLevelInfo.hardcodedChallenges.Count > 0)
        {
            // The copy keeps the RemoveAt calls below from changing the asset's own list.
            List<ExpeditionChallengeInfo> hardCodedChals = new List<ExpeditionChallengeInfo>(challengeLevelInfo.hardcodedChallenges);
            // A non-Default tier keeps entries of that tier plus Default ones. A Default tier
            // skips filtering, so entries of every tier remain.
            if(tierType != TierType.Default)
                hardCodedChals = hardCodedChals.Where(c => c._TierType == tierType || c._TierType == TierType.Default).ToList();

            // A zero or negative amount takes the hardcoded challenges in list order. Example: 3
            // slots and 5 hardcoded entries gives the first 3, c = 3, and no slots are left for
            // the randomized pool.
            if (challengeLevelInfo.randomizedHardcodedAmount <= 0)
            {
                if(hardCodedChals.Count>0)
                {
                    int c = 0;
                    for (int i = 0;i< hardCodedChals.Count;i++)
                    {
                        if (i < maxChallenges)
                        {
                            ExpeditionChallengeInfo randomizedChallenge = hardCodedChals[i];
                            infos.Add(new ExpeditionChallengeInfoHolder()
                            {
                                _Info = randomizedChallenge,
                                _Progress = 0,
                            });
                            c++;
                        }
                    }
                    // The clamp keeps the remaining slot count from going negative.
                    maxChallenges = Mathf.Clamp(maxChallenges - c,0,int.MaxValue);
                }
                
            }
            else
            {
                if(hardCodedChals.Count>0)
                {
                    int c = 0;
                    // Picks without repeats by removing each chosen entry. Example: amount 2, 3
                    // slots and 4 entries gives 2 distinct random entries, leaving 1 slot for the
                    // randomized pool. The bound i < maxChallenges caps picks at the slot count.
                    for (int i = 0; i < challengeLevelInfo.randomizedHardcodedAmount && hardCodedChals.Count > 0; i++)
                    {
                        if (i < maxChallenges)
                        {
                            int randomID = UnityEngine.Random.Range(0, hardCodedChals.Count);
                            ExpeditionChallengeInfo randomizedChallenge = hardCodedChals[randomID];

                            infos.Add(new ExpeditionChallengeInfoHolder()
                            {
                                _Info = randomizedChallenge,
                                _Progress = 0,
                            });
                            hardCodedChals.RemoveAt(randomID);
                            c++;
                        }
                    }
                    maxChallenges = Mathf.Clamp(maxChallenges - c, 0, int.MaxValue);
                }
                
            }
        }

        if (challengeLevelInfo.randomizedChallenges != null && challengeLevelInfo.randomizedChallenges.Count > 0 && maxChallenges > 0)
        {
            // With the Default tier this is the asset's list itself, but it is only read. Removals
            // happen on unlockedList, which ToList builds as a new list.
            List<ExpeditionChallengeInfo> randChals = challengeLevelInfo.randomizedChallenges;
            if (tierType != TierType.Default)
                randChals = randChals.Where(c => c._TierType == tierType || c._TierType == TierType.Default).ToList();

            if (randChals.Count > 0)
            {
                // Adding one to the player level means a challenge unlocks one level early.
                // Example: player level 4 gives hubLevel 5, which admits challenges with
                // _UnlockPlayerLevel 5 or lower.
                int hubLevel = hUBDataVariable.Value.GetPlayerLevel() + 1;
                List<ExpeditionChallengeInfo> unlockedList = randChals.Where(tmp => hubLevel >= tmp._UnlockPlayerLevel).ToList();

                if (unlockedList.Count > 0)
                {
                    // Stops at the first of three limits: the slots left, the size of the
                    // tier-filtered pool, or running out of unlocked entries. Removing each pick
                    // keeps the results distinct.
                    for (int i = 0; i < maxChallenges && i <randChals.Count && unlockedList.Count > 0; i++)
                    {
                        int randomID = UnityEngine.Random.Range(0, unlockedList.Count);
                        ExpeditionChallengeInfo randomizedChallenge = unlockedList[randomID];
                        infos.Add(new ExpeditionChallengeInfoHolder()
                        {
                            _Info = randomizedChallenge,
                            _Progress = 0,
                        });
                        unlockedList.RemoveAt(randomID);
                    }
                }
            }            
        }
        if(infos.Count>0)
        {
            // OrderBy is a stable sort, so challenges of the same type keep the order in which
            // they were picked.
            infos = infos.OrderBy(x => x._Info._ChallengeType).ToList();
        }

        return infos;
    }
}

[Serializable]
public class ChallengeLevelInfo
{
    public int randomizedHardcodedAmount;
    public List<ExpeditionChallengeInfo>  hardcodedChallenges;
    public List<ExpeditionChallengeInfo>  randomizedChallenges;
    public List<ChallengeRewardInfo> rewards;

    /// <summary>
    /// Returns the first reward whose tier matches, or null if none does. Duplicate tiers after the
    /// first are never returned.
    /// </summary>
    public ChallengeRewardInfo GetRewardForTier(TierType tierType)
    {
        for(int i =0;i<rewards.Count;i++)
        {
            if (rewards[i].tierType1 == tierType)
                return rewards[i];
        }
        return null;
    }

    [Serializable]
    public class ChallengeRewardInfo
    {
        public ItemInfo item;
        public int amount;
        public TierType tierType1;
    }
}

[Serializable]
public class LevelObjectInfo
{
    public string Tag;
    public int SaveID;
    public Vector3 Postion;
    public Vector3 Rotation;
    public Vector3 Scale;
    public GameLevelObjectType ObjectType;
    public GameObject Prefab;    
    public bool IsStatic;
    public LODObjectDataInfo lODObjectDataInfo;
}
[Serializable]
public class MapObjectInfo
{
    public string Tag;
    public Vector3 Postion;
    public Vector3 Rotation;
    public Vector3 Scale;
   
}
[Serializable]
public class LODObjectDataInfo
{
    public Vector3 boundPoint1;
    public Vector3 boundPoint2;
    public Vector3 boundPoint3;
    public Vector3 boundPoint4;
    public Vector3 boundPoint5;
    public Vector3 boundPoint6;
    public Vector3 boundPoint7;
    public Vector3 boundPoint8;

}

[Serializable]
public class FogDataInfo
{
    public enum FogType
    {
        Default,
        Vehicle,
    }
    public FogParameters[] fogParameters;
    public Material _SkyboxMax;
    public bool _IsSkyBoxEnabled = true;
    public bool _IsSunEnabled;
    public bool _IsMoonEnabled = true;
    public Vector3 _MoonAngleVector = new Vector3(16.61f, -119.78f, 0);
    public Vector3 _SunAngleVector = new Vector3(16.61f, -119.78f, 0);
    public Color32 _CameraClsColor;
    public float CameraClippingPlanes_Near = 0.1f;
    public float CameraClippingPlanes_Far = 40f;

    /// <summary>
    /// Returns the first entry of the requested type. A missing non-Default type falls back to the
    /// Default entry, so the recursion goes at most one level deep. A missing Default returns null,
    /// and callers must handle that.
    /// </summary>
    public FogParameters GetFogParameters(FogType fogType)
    {
        for (int i=0;i< fogParameters.Length;i++)
        {
            if (fogParameters[i].fogType == fogType)
                return fogParameters[i];
        }
        if (fogType == FogType.Default)
            return null;
        else
            return GetFogParameters(FogType.Default);
    }

    [Serializable]
    public class FogParameters
    {
        public FogType fogType;
        public float MinDist;
        public float MaxDist;
        public Color32 _Color;
        
    }
}

[Serializable]
public class LevelModifier
{
    public ModiffierType modiffierType;
    public int level;
    public List<ModifierIcon> icons;
    public bool isVisible = true;
}

[System.Serializable]
public class BoundaryInfo
{    
    public Vector3 postion;
    public Vector3 size;    
}

[System.Serializable]
public class EnemiesInfo
{
    public float damageMultiplier=1.0f;
    public float healthMultiplier=1.0f;
}

[System.Serializable]
public class ModifierIcon
{
    public Sprite image;
    public int amount;
}
