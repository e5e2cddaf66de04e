/*
 * Asset mapping each dinosaur tag to damage overlay settings: a scale range and a set of weighted
 * sprites. GetOverlay finds the first entry for a tag, or returns null, and GetRandomSprite picks
 * one of that entry's sprites in proportion to its weight.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "DamageOverlaysDatabase", menuName = "ELVARO/UI/DamageOverlaySpriteDatabase")]
public class DamageOverlaySpriteDatabase : ScriptableObject
{
    public List<DamageOverlayUI> overlays = new List<DamageOverlayUI>();
    public DamageOverlayUI GetOverlay(EnemyInfo.DinoTag dinoTag)
    {
        for(int i = 0; i < overlays.Count; i++)
        {
            if (overlays[i].dinoTag == dinoTag)
            {
                return overlays[i];
            }
        }

        return null;
    }
}

[Serializable]
public class DamageOverlayUI 
{
    public EnemyInfo.DinoTag dinoTag;
    public float minScale = 6f;
    public float maxScale = 10f;
    public WeightedSprite[] weightedSprite;
    /// <summary>
    /// Draws a value in [0, total weight] and returns the first sprite whose running weight total
    /// reaches it. With weights 0.2 and 0.8, a draw of 0.5 passes 0.2 and stops at 1.0, so the
    /// second sprite is returned. A weight of 0 is never picked unless the draw is exactly at its
    /// running total.
    /// </summary>
    public Sprite GetRandomSprite()
    {
        if (weightedSprite == null || weightedSprite.Length == 0)
        {
            return null;
        }
        
        float totalWeight = 0;
        
        for (int i = 0; i < weightedSprite.Length; i++)
        {
            totalWeight += weightedSprite[i].weight;
        }
        
        float randomValue = UnityEngine.Random.Range(0, totalWeight);
        float cumulativeWeight = 0;
        
        for (int i = 0; i < weightedSprite.Length; i++)
        {
            cumulativeWeight += weightedSprite[i].weight;
            if (randomValue <= cumulativeWeight)
            {
                return weightedSprite[i].sprite;
            }
        }
        // Reached only if rounding leaves the draw above every running total; the last sprite is
        // returned then.
        return weightedSprite[weightedSprite.Length - 1].sprite;
    }
}

[Serializable]
public class WeightedSprite
{
    public Sprite sprite;

    /// <summary>
    /// The inspector limits each weight to 0–1; only the ratios between them matter.
    /// </summary>
    [Range(0, 1)] 
    public float weight = 1;
}
