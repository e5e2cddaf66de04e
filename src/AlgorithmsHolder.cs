using UnityEngine;

/// <summary>
/// Every balancing formula of the game in one place: difficulty and point multipliers, the cost
/// of a player level, the values of the character stats per level, tier requirements and limits,
/// and the quality factors applied to draw and fog distances.
/// </summary>
public static class AlgorithmsHolder
{
    private const int BaseStatValue = 100;
    private const int StatValuePerLevel = 10;
    private const int BaseLevelCost = 1000;

    /// <summary>
    /// Damage taken by the player: Casual 0.5, Standard 1, Hard 1.5, VeryHard 2, Extreme 3.
    /// </summary>
    public static float GetDifficulityMultiplier(DifficultyLevel difficultyLevel)
    {
        switch (difficultyLevel)
        {
            case DifficultyLevel.Casual: return 0.5f;
            case DifficultyLevel.Hard: return 1.5f;
            case DifficultyLevel.VeryHard: return 2f;
            case DifficultyLevel.Extreme: return 3f;
            default: return 1f;
        }
    }

    /// <summary>
    /// The chance, 0..1, that an enemy in randomized movement mode runs instead of walking.
    /// </summary>
    public static float GetDifficulityMultiplier_ForEnemyRandomizedWalkState(DifficultyLevel difficultyLevel)
    {
        return Mathf.Clamp01(0.1f + 0.15f * (int)difficultyLevel);
    }

    /// <summary>
    /// Points earned: Casual 0.5, Standard 1, Hard 1.5, VeryHard 2, Extreme 2.5.
    /// </summary>
    public static float GePointsMultiplier(DifficultyLevel difficultyLevel)
    {
        return 0.5f + 0.5f * Mathf.Clamp((int)difficultyLevel, 0, (int)DifficultyLevel.Extreme);
    }

    public static float GePointsMultiplier(int difficultyLevel)
    {
        return GePointsMultiplier((DifficultyLevel)difficultyLevel);
    }

    /// <summary>
    /// Each crisis level adds 10% to the points earned.
    /// </summary>
    public static float GeCrisisPointsMultiplier(int crisisLevel)
    {
        return 1f + 0.1f * Mathf.Max(0, crisisLevel);
    }

    /// <summary>
    /// The points the next player level costs: it grows with the level and is scaled like the points
    /// earned on that difficulty.
    /// </summary>
    public static int GetLevelCost(DifficultyLevel difficultyLevel, int playerLevel)
    {
        return (int)(BaseLevelCost * (Mathf.Max(0, playerLevel) + 1) * GePointsMultiplier(difficultyLevel));
    }

    /// <summary>
    /// Health points at a vitality level.
    /// </summary>
    public static int GetPlayerVitalityValue(int level)
    {
        return BaseStatValue + StatValuePerLevel * Mathf.Max(0, level);
    }

    /// <summary>
    /// Healing strength in percent at a healing level; 100 is the base.
    /// </summary>
    public static int GetPlayerHealingValue(int level)
    {
        return BaseStatValue + StatValuePerLevel * Mathf.Max(0, level);
    }

    /// <summary>
    /// Stamina, kick stamina and air at an endurance level.
    /// </summary>
    public static int GetPlayerEnduranceValue(int level)
    {
        return BaseStatValue + StatValuePerLevel * Mathf.Max(0, level);
    }

    /// <summary>
    /// Extra research progress in percent at a paleontology level.
    /// </summary>
    public static int GetPaleontologyValue(int level)
    {
        return StatValuePerLevel * Mathf.Max(0, level);
    }

    public static int GetRequredCrisisLevelForTier(TierType tierType)
    {
        switch (tierType)
        {
            case TierType.Tier1: return 1;
            case TierType.Tier2: return 3;
            case TierType.Tier3: return 5;
            default: return 0;
        }
    }

    /// <summary>
    /// The chance in percent that a loot chest drops its gear: luck raises it, difficulty lowers it.
    /// </summary>
    public static int GetLootChestRandomSpawnVal(DifficultyLevel difficultyLevel, int luckLevel, ItemID itemID)
    {
        return Mathf.Clamp((int)((10 + 5 * Mathf.Max(0, luckLevel)) / GetDifficulityMultiplier(difficultyLevel)), 0, 100);
    }

    /// <summary>
    /// The time limit of an expedition in seconds; higher tiers leave less time.
    /// </summary>
    public static int GetExpeditionTimeLimit(TierType tierType)
    {
        switch (tierType)
        {
            case TierType.Tier1: return 900;
            case TierType.Tier2: return 600;
            case TierType.Tier3: return 300;
            default: return 1200;
        }
    }

    /// <summary>
    /// Draw distances are scaled from 0.5 at the lowest quality level to 1 at the highest.
    /// </summary>
    public static float GetCurrentDistQuality()
    {
        int levels = Mathf.Max(1, QualitySettings.names.Length - 1);
        return 0.5f + 0.5f * Mathf.Clamp01(QualitySettings.GetQualityLevel() / (float)levels);
    }

    /// <summary>
    /// Fog distances follow the same quality factor as draw distances.
    /// </summary>
    public static float GetCurrentFogQuality()
    {
        return GetCurrentDistQuality();
    }

    public static int GetMapChallengesAmount(LevelType levelType)
    {
        switch (levelType)
        {
            case LevelType.Expedition: return 3;
            case LevelType.Wave: return 2;
            case LevelType.Story: return 1;
            default: return 0;
        }
    }

    /// <summary>
    /// Percent of a riddle's pipe cell filled per second: two seconds a cell on Standard, faster on
    /// harder difficulties, like the damage taken.
    /// </summary>
    public static float GetRiddleMultiplierSpeed(DifficultyLevel difficultyLevel)
    {
        return 50f * GetDifficulityMultiplier(difficultyLevel);
    }
}
