/*
 * Acts as a single shared manager that, every updateInterval seconds, walks all registered grass.
 * For each grass it marks whether the player is within its visibilityRadius and gives in-range
 * grass the nearest player or enemy inside its detectionRadius as a bending target. Grass adds and
 * removes itself through RegisterGrass and UnregisterGrass, and the set ignores duplicates. Once
 * levelEnded is true, every grass is marked in range and its bending target is left as it was.
 */
using System.Collections;
using System.Collections.Generic;
using ScriptableObjectArchitecture;
using UnityEngine;

public class GrassBendManager : MonoBehaviour
{
    /// <summary>
    /// The first instance to wake wins; any later one destroys its own GameObject in Awake.
    /// </summary>
    public static GrassBendManager Instance;
    private HashSet<LevelObjectBendGrass> grassObjects = new HashSet<LevelObjectBendGrass>();
    /// <summary>
    /// Seconds between passes; read on every loop, so a change applies from the next wait.
    /// </summary>
    public float updateInterval = 0.1f;

    [SerializeField] private GameObjectVariable player;
    [SerializeField] private GameObjectCollection enemies;
    [SerializeField] private BoolVariable levelEnded;

    private Coroutine updateGrassBendingCoroutine;

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
    }

    private void Start()
    {
        if (updateGrassBendingCoroutine != null)
        {
            StopCoroutine(updateGrassBendingCoroutine);
            updateGrassBendingCoroutine = null;
        }

        // The returned coroutine is not stored in updateGrassBendingCoroutine, so the stops on
        // updateGrassBendingCoroutine never affect this loop.
        StartCoroutine(UpdateGrassBending());
    }

    private void OnDestroy()
    {
        if (updateGrassBendingCoroutine != null)
        {
            StopCoroutine(updateGrassBendingCoroutine);
            updateGrassBendingCoroutine = null;
        }
    }

    private IEnumerator UpdateGrassBending()
    {
        // There is no exit condition; the loop only stops when Unity stops the coroutine, as on
        // destroy or deactivation.
        while (true)
        {
            // Cache frequently accessed values
            Vector3 playerPos = player.Value != null ? player.Value.transform.position : Vector3.positiveInfinity;
            // With no player, playerPos is positive infinity, so every range test below fails and
            // all grass drops its target.
            bool isLevelEnded = levelEnded.Value;

            foreach (var grass in grassObjects)
            {
                if (grass == null) continue; // Skip null grass objects

                if (isLevelEnded)
                {
                    grass.SetPlayerInRange(true);
                }
                else
                {
                    // Squared distances avoid a square root: grass 3 units away with
                    // visibilityRadius 5 gives 9 <= 25, so it counts as in range.
                    bool playerInRange =
                        (grass.cachedPosition - playerPos).sqrMagnitude <=
                        grass.visibilityRadius * grass.visibilityRadius;
                    grass.SetPlayerInRange(playerInRange);

                    if (playerInRange)
                    {
                        Transform target = FindClosestTargetOptimized(grass.cachedPosition, grass.detectionRadius);
                        grass.SetBendingTarget(target);
                    }
                    else
                    {
                        // Grass out of the player's range loses any bending target.
                        grass.SetBendingTarget(null);
                    }
                }
            }

            yield return new WaitForSeconds(updateInterval);
        }
    }

    private Transform FindClosestTargetOptimized(Vector3 grassPosition, float detectionRadius)
    {
        // The best distance starts at the squared radius, so only targets strictly inside count;
        // radius 2 gives 4, and a target at squared distance 4 is rejected.
        float detectionRadiusSq = detectionRadius * detectionRadius;
        Transform closestTarget = null;
        float closestDistSq = detectionRadiusSq;

        // The player is tested first, and the strict comparison below keeps it over an enemy at
        // exactly the same distance.
        if (player.Value != null)
        {
            float distSq = (grassPosition - player.Value.transform.position).sqrMagnitude;
            if (distSq < closestDistSq)
            {
                closestTarget = player.Value.transform;
                closestDistSq = distSq;
            }
        }

        // Check enemies
        for (int i = 0; i < enemies.List.Count; i++)
        {
            if (enemies[i] == null) continue; // Skip null enemies

            float distSq = (grassPosition - enemies[i].transform.position).sqrMagnitude;
            if (distSq < closestDistSq)
            {
                closestTarget = enemies[i].transform;
                closestDistSq = distSq;
            }
        }

        // Null when neither the player nor any enemy is inside the radius.
        return closestTarget;
    }

    public void RegisterGrass(LevelObjectBendGrass grass)
    {
        grassObjects.Add(grass);
    }

    public void UnregisterGrass(LevelObjectBendGrass grass)
    {
        grassObjects.Remove(grass);
    }
}
