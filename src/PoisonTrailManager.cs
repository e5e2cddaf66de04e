/*
 * Keeps one shared instance that ticks every registered poison trail spawner on a fixed interval.
 * Spawners join and leave through RegisterSpawner and UnregisterSpawner. The coroutine started in
 * Start calls TickUpdate on each of them every updateInterval seconds until this object is
 * destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoisonTrailManager : MonoBehaviour
{
    public static PoisonTrailManager Instance;

    [Header("Manager Settings")]public float updateInterval = 0.1f;

    private readonly List<PoisonTrailSpawner> spawners = new List<PoisonTrailSpawner>();
    private Coroutine updateRoutine;

    private void Awake()
    {
        // A second manager destroys its own GameObject and leaves the first one as Instance.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
    }

    private void Start()
    {
        if (updateRoutine != null)
        {
            StopCoroutine(updateRoutine);
            updateRoutine = null;
        }
        updateRoutine = StartCoroutine(UpdateSpawners());
    }

    private void OnDestroy()
    {
        if (updateRoutine != null)
        {
            StopCoroutine(updateRoutine);
            updateRoutine = null;
        }
    }
    
    private IEnumerator UpdateSpawners()
    {
        while (true)
        {
            foreach (var spawner in spawners)
            {
                // Null entries are skipped rather than removed, so spawners destroyed without
                // unregistering stay in the list.
                if (spawner == null) continue;
                spawner.TickUpdate();
            }
            
            // updateInterval is read on each pass, so a change takes effect at the next wait.
            yield return new WaitForSeconds(updateInterval);
        }
    }
    
    public void RegisterSpawner(PoisonTrailSpawner spawner)
    {
        // A repeated registration is ignored, so each spawner ticks once per interval.
        if (!spawners.Contains(spawner))
            spawners.Add(spawner);
    }

    public void UnregisterSpawner(PoisonTrailSpawner spawner)
    {
        if (spawners.Contains(spawner))
            spawners.Remove(spawner);
    }
}
