/*
 * Keeps a single instance and, from a coroutine started in Start, calls TickUpdate on each
 * registered spawner once per updateInterval seconds instead of every frame.
 */
using System.Collections.Generic;
using UnityEngine;

public class BurrowingTrailManager : MonoBehaviour
{
    public static BurrowingTrailManager Instance;

    [Header("Manager Settings")]
    public float updateInterval = 0.05f;

    private readonly List<BurrowingTrailSpawner> spawners = new List<BurrowingTrailSpawner>();
    private Coroutine updateRoutine;

    void Awake()
    {
        // A second manager destroys its own GameObject, and Instance keeps pointing at the first.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    void Start()
    {
        if (updateRoutine != null)
        {
            StopCoroutine(updateRoutine);
            updateRoutine = null;
        }

        updateRoutine = StartCoroutine(UpdateSpawners());
    }

    void OnDestroy()
    {
        if (updateRoutine != null)
        {
            StopCoroutine(updateRoutine);
            updateRoutine = null;
        }
    }

    /// <summary>
    /// Loops until OnDestroy stops the coroutine. updateInterval is read on each pass, so a change
    /// takes effect after the current wait.
    /// </summary>
    System.Collections.IEnumerator UpdateSpawners()
    {
        while (true)
        {
            foreach (var sp in spawners)
            {
                // Skips spawners that were destroyed without unregistering.
                if (sp == null)
                    continue;

                sp.TickUpdate();                
            }

            yield return new WaitForSeconds(updateInterval);
        }
    }

    public void RegisterSpawner(BurrowingTrailSpawner spawner)
    {
        // The Contains check keeps a spawner from being ticked twice per pass.
        if (!spawners.Contains(spawner))
            spawners.Add(spawner);
    }

    public void UnregisterSpawner(BurrowingTrailSpawner spawner)
    {
        if (spawners.Contains(spawner))
            spawners.Remove(spawner);
    }
}
