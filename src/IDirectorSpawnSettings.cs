/*
 * Contract for spawn settings driven by an AI.AIDirector: timer and counter control, a spawn
 * check, and the prefab to spawn.
 */
using UnityEngine;

public interface IDirectorSpawnSettings
{
    void ResetCachedData();
    void ResetTimer();
    void UpdateCounter();
    void Update(AI.AIDirector director);
    bool HasCounterEnded();
    bool IsPossibleToSpawn(AI.AIDirector director);
    SpawnInfo GetSpawnInfo();

    public class SpawnInfo
    {
        public GameObject prefab;
        public int index;
    }
}
