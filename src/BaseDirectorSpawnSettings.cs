/*
 * Per-group spawn rules for the AI director: an abstract base plus an enemy implementation. Each
 * group owns a countdown that ResetTimer starts with a random wait, UpdateCounter advances and
 * HasCounterEnded reports on. IsPossibleToSpawn gates spawning on option flags, GetSpawnInfo picks
 * a prefab, and AddCachedSpawned records what was created so Update can later destroy it by
 * distance or death. GetSaveData and Load move counters to and from AIDirectorSaveData.
 */
using TalnoDex.Scripts;
using System;
using System.Collections.Generic;
using UnityEngine;
using TalnoDex.Scripts.NonPlayer;
using TalnoDex.Utilities.General.Time;
using AI;

[Serializable]
public abstract class BaseDirectorSpawnSettings : IDirectorSpawnSettings
{
    public string DebugName;

    [Header("")]
    public SpawnOption _SpwnOptions;

    /// <summary>
    /// Bounds of the random wait drawn in ResetTimer; both ends can be drawn.
    /// </summary>
    public int SpawnMinTime;

    public int SpawnMaxTime;

    [Header("")]
    public DiscardOption discardOption;

    public int _CachedSize { get; set; }

    public int _CachedThatArePending { get; set; }

    public int _CachedCurrentSessionAmount { get; set; }

    protected float _CachedSpawnTime { get; set; }

    public bool enabled = true;
    public int SpawnRange = 20;
    public int DiscardRange = 60;
    public int DisabledDiscardRange = 30;

    [Header("")]
    public List<AIDirector.SpawnDirection> _Directions;

    [Header("")]
    public int LocalSpawnLimit = -1;
    [Header("")]
    public int MinSize = 5;

    public int MaxSize = 10;

    public int MaxPending = 30;

    protected DownCounter Counter { get; set; } = new DownCounter();

    public abstract void ResetCachedData();

    public abstract void ResetTimer();

    public abstract void UpdateCounter();

    public abstract void Update(AIDirector director);

    public abstract bool HasCounterEnded();

    public abstract bool IsPossibleToSpawn(AIDirector director);

    public abstract IDirectorSpawnSettings.SpawnInfo GetSpawnInfo();
}


[Serializable]
public class EnemyDirectorSpawnSettings : BaseDirectorSpawnSettings
{
    public List<GameObject> _Prefabs;

    private List<AIDirectorNonPlayerControllerData> _cachedEnemies = new List<AIDirectorNonPlayerControllerData>();

    public override void ResetCachedData()
    {
        _CachedSize = 0;
        _CachedThatArePending = 0;
        _CachedSpawnTime = 0f;
        _CachedCurrentSessionAmount = 0;
        _cachedEnemies.Clear();
    }

    public override void ResetTimer()
    {
        // Integer Random.Range excludes its upper bound, so the +1 makes SpawnMaxTime reachable:
        // with 10 and 15 the wait is one of 10 through 15.
        _CachedSpawnTime = UnityEngine.Random.Range(SpawnMinTime, SpawnMaxTime + 1);
        Counter.Start(_CachedSpawnTime);
    }

    public override void UpdateCounter()
    {
        Counter.Update();
    }

    /// <summary>
    /// Walks the tracked enemies once, dropping entries whose controller or death component is gone
    /// and destroying those the discard flags select, measured from the player target's position.
    /// </summary>
    public override void Update(AIDirector director)
    {
        Vector3 pos = director._PlayerTarget.Value.transform.position;
        for (int i = 0; i < _cachedEnemies.Count; i++)
        {
            if (_cachedEnemies[i].controller == null || _cachedEnemies[i].nonPlayerDeath == null)
            {
                // Stepping i back after RemoveAt keeps the element that shifted into slot i from
                // being skipped.
                _cachedEnemies.RemoveAt(i);
                i--;
                continue;
            }

            // With DiscardOnOutOfRange set only distance counts and the dead branch below is never
            // reached; at the default DiscardRange of 60 an enemy 60 units away is destroyed alive
            // or dead.
            if (discardOption.HasFlag(DiscardOption.DiscardOnOutOfRange))
            {
                if (Vector3.Distance(pos, _cachedEnemies[i].controller.transform.position) >= DiscardRange)
                {
                    NonPlayerController controller = _cachedEnemies[i].controller;
                    _cachedEnemies.RemoveAt(i);
                    UnityEngine.Object.Destroy(controller.gameObject);
                    i--;
                }
            }
            else if (_cachedEnemies[i].nonPlayerDeath.IsDead)
            {
                if (discardOption.HasFlag(DiscardOption.DiscardWhenDisabled))
                {
                    if (Vector3.Distance(pos, _cachedEnemies[i].controller.transform.position) >= DisabledDiscardRange)
                    {
                        NonPlayerController controller = _cachedEnemies[i].controller;
                        _cachedEnemies.RemoveAt(i);
                        UnityEngine.Object.Destroy(controller.gameObject);
                        i--;
                    }
                }
            }
        }
    }

    public override bool HasCounterEnded()
    {
        return Counter.HasCountDownEnded;
    }

    /// <summary>
    /// Returns false when disabled, when the session count has reached a set local limit, or when
    /// living enemies in the director's list already number GlobalNotDeadMax or more; otherwise
    /// true.
    /// </summary>
    public override bool IsPossibleToSpawn(AIDirector director)
    {
        if (!enabled)
        {
            return false;
        }

        if (_SpwnOptions.HasFlag(SpawnOption.CheckLocalSpawnLimit))
        {
            if (LocalSpawnLimit != -1 && _CachedCurrentSessionAmount >= LocalSpawnLimit)
            {
                Debug.LogError("LocalSpawnLimit achieved!");
                return false;
            }
        }

        if (_SpwnOptions.HasFlag(SpawnOption.CheckGlobalNotDeadMax))
        {
            int _currentEnemiesCount = 0;
            // Null entries and entries without a death component are not counted as alive.
            List<AIDirectorNonPlayerControllerData> allEnemies = director.GetAllEnemies();
            for (int i = 0; i < allEnemies.Count; i++)
            {
                if (allEnemies[i] == null || allEnemies[i].nonPlayerDeath == null)
                {
                    continue;
                }

                if (!allEnemies[i].nonPlayerDeath.IsDead)
                {
                    _currentEnemiesCount++;
                }
            }

            if (_currentEnemiesCount >= director.GlobalNotDeadMax)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Copies the four counters back and restarts the countdown from the saved current count; the
    /// tracked enemy list is left as it is.
    /// </summary>
    public void Load(AIDirectorSaveData.AIDirectorSpawnSaveData saveData)
    {
        _CachedSize = saveData.CachedSize;
        _CachedSpawnTime = saveData.CachedSpawnTime;
        _CachedThatArePending = saveData.CachedThatArePending;
        _CachedCurrentSessionAmount = saveData.CurremtSessionAmount;
        Counter.Start(saveData.AutoRespawnInfoCurrentCount);
    }

    public void AddCachedSpawned(NonPlayerController controller, int prefabId)
    {
        // The death component is looked up once here so Update can test IsDead without another
        // lookup.
        AIDirectorNonPlayerControllerData data = new AIDirectorNonPlayerControllerData
        {
            controller = controller,
            nonPlayerDeath = controller.GetComponent<NonPlayerDeath>(),
            prefabID = prefabId
        };

        _cachedEnemies.Add(data);
    }

    /// <summary>
    /// Returns the live list itself, so changes made by callers affect this group's tracking.
    /// </summary>
    public List<AIDirectorNonPlayerControllerData> GetAllEnemies()
    {
        return _cachedEnemies;
    }

    /// <summary>
    /// Builds a snapshot of the counters and the countdown's current count, plus one entry per
    /// tracked enemy whose controller still exists.
    /// </summary>
    public AIDirectorSaveData.AIDirectorSpawnSaveData GetSaveData()
    {
        AIDirectorSaveData.AIDirectorSpawnSaveData data = new AIDirectorSaveData.AIDirectorSpawnSaveData
        {
            CachedSize = _CachedSize,
            CachedSpawnTime = _CachedSpawnTime,
            CachedThatArePending = _CachedThatArePending,
            CurremtSessionAmount = _CachedCurrentSessionAmount,
            AutoRespawnInfoCurrentCount = Counter.CurrentCount,
            EnemyDatas = new List<AIDirectorSaveData.AIDirectorEnemySaveData>()
        };

        for (int i = 0; i < _cachedEnemies.Count; i++)
        {
            if (_cachedEnemies[i].controller != null)
            {
                AIDirectorSaveData.AIDirectorEnemySaveData saveEnemyData = new AIDirectorSaveData.AIDirectorEnemySaveData
                {
                    enemy = (NonPlayerController.EnemySaveData)_cachedEnemies[i].controller.GetSaveData(),
                    prefabSpawnerID = _cachedEnemies[i].prefabID
                };

                data.EnemyDatas.Add(saveEnemyData);
            }
        }

        return data;
    }

    public override IDirectorSpawnSettings.SpawnInfo GetSpawnInfo()
    {
        // Picks a uniformly random prefab and reports its list index with it; with an empty list
        // the method returns null.
        if (_Prefabs.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, _Prefabs.Count);
            return new IDirectorSpawnSettings.SpawnInfo
            {
                prefab = _Prefabs[index],
                index = index
            };
        }

        return null;
    }
}
