/*
 * Asset holding per-dinosaur info and scoring stats. Each scoring lookup finds the enemy by tag,
 * then the stats entry for the given movement mode, falling back to the first stats entry. Points
 * and single combo values are scaled by a multiplier derived from the current difficulty. The
 * maximum combo count is returned unscaled.
 */
using System;
using System.Collections.Generic;
using TalnoDex.Scripts.NonPlayer;
using ScriptableObjectArchitecture;
using UnityEngine;
using Random = UnityEngine.Random;

[CreateAssetMenu(fileName = "EnemyDatabase", menuName = "ELVARO/EnemyDatabase")]
public class EnemyDatabase : ScriptableObject
{
    public List<EnemyInfo> enemies = new List<EnemyInfo>();
    public DifficultyLevelVariable DifficultyLevelVariable;
    /// <summary>
    /// Compares the enum name with the string exactly, case included: "Velociraptor" matches,
    /// "velociraptor" does not. It returns null if no enemy matches.
    /// </summary>
    public EnemyInfo GetEnemyInfo(string tag)
    {
        for(int i = 0; i < enemies.Count; i++)
        {
            if (String.Equals(enemies[i]._DinoTag.ToString(), tag))
            {
                return enemies[i];
            }
        }

        return null;
    }
    
    /// <summary>
    /// Points 150 with a multiplier of 1.5 give 225; the product is truncated toward zero. An
    /// unknown tag gives 0.
    /// </summary>
    public int GetPoints(DinoPoint point)
    {
        foreach (var enemy in enemies)
        {
            if (enemy._DinoTag == point._DinoTag)
            {
                for (int i = 0; i < enemy.dinoStats.Count; i++)
                {
                    if (enemy.dinoStats[i].movementMode == point._MovementMode)
                    {
                        return (int)(enemy.dinoStats[i].points * AlgorithmsHolder.GePointsMultiplier(DifficultyLevelVariable.Value));
                    }
                    
                }

                // No stats entry matched the movement mode, so the first is used. An empty
                // dinoStats list throws here.
                return (int)(enemy.dinoStats[0].points * AlgorithmsHolder.GePointsMultiplier(DifficultyLevelVariable.Value));;
            }
        }

        return 0;
    }
    
    /// <summary>
    /// Not scaled by difficulty. An unknown tag gives 1 rather than 0.
    /// </summary>
    public int GetMaxComboNumber(DinoPoint point)
    {
        foreach (var enemy in enemies)
        {
            if (enemy._DinoTag == point._DinoTag)
            {
                for (int i = 0; i < enemy.dinoStats.Count; i++)
                {
                    if (enemy.dinoStats[i].movementMode == point._MovementMode)
                    {
                        return enemy.dinoStats[i].maxCombo;
                    }
                    
                }

                return enemy.dinoStats[0].maxCombo;
            }
        }

        return 1;
    }
    
    /// <summary>
    /// Scaled the same way as points; an unknown tag gives 0.
    /// </summary>
    public int GetSingleComboVal(DinoPoint point)
    {
        foreach (var enemy in enemies)
        {
            if (enemy._DinoTag == point._DinoTag)
            {
                for (int i = 0; i < enemy.dinoStats.Count; i++)
                {
                    if (enemy.dinoStats[i].movementMode == point._MovementMode)
                    {
                        return (int)(enemy.dinoStats[i].comboValue * AlgorithmsHolder.GePointsMultiplier(DifficultyLevelVariable.Value));
                    }
                    
                }

                return (int)(enemy.dinoStats[0].comboValue * AlgorithmsHolder.GePointsMultiplier(DifficultyLevelVariable.Value));;
            }
        }

        return 0;
    }
}

/// <summary>
/// Serializable description of one dinosaur type: its prefabs, camera framing, DNA progress cap and
/// one stats entry per movement mode.
/// </summary>
[Serializable]
public class EnemyInfo
{
    private string Tag => _DinoTag.ToString();
    
    public DinoTag _DinoTag;
    public GameObjectVariable prefab; 
    public GameObjectVariable inventoryPrefab;
    public Vector2 lensShift;
    public float cameraFov = 45f;
    public int dnaProgressMax = 1000;
    public List<DinoStats> dinoStats; 
 
    [Serializable]
    public class DinoStats    
    {
        public DinoType _dinoType = DinoType.Standard;
        public float VisualUIDamageLevel;
        public float VisualUISpeedLevel;
        public NonPlayerController.MovementMode movementMode;
        public int points;
        public int maxCombo;
        public int comboValue;
    }

    public enum DinoTag
    {
        None, Velociraptor, Compsognathus, Dilophosaurus, Pteranodon, Triceratops, Brachiosaurus, Stegosaurus, Plesiosaurus, Archaeamphora, Spinosaurus, Rugosodon, Tyrannosaurus, Dimetrodon, Parasaurolophus, Oryctodromeus, Plateosaurus, Archaeopteryx, Eryops, Carnotaurus, Stygimoloch
    }

    /// <summary>
    /// Explicit numbers fix how each value is stored: None is -1, Standard 1 and Elite 2.
    /// </summary>
    [Serializable]
    public enum DinoType
    {
        None = -1,
        Standard = 1, 
        Elite = 2
    }
}
