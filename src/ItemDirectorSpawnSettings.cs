/*
 * Spawn rules for a single collectable prefab, reusing the countdown and option fields of the base
 * settings. IsPossibleToSpawn allows a new ammo or health pickup only while none of this group's
 * tracked pickups is active and the player's ammo or health is at or below SpawnBelowAmount.
 * AddCachedSpawned records each spawned collectable; Update destroys disabled or distant ones and
 * removes them from the director's spawned-item and wave-resupply lists. GetSaveData writes
 * counters plus each pickup's data and position, while Load restores only the counters.
 */
using TalnoDex.Scripts;
using System;
using System.Collections.Generic;
using UnityEngine;
using TalnoDex.Scripts.NonPlayer;
using TalnoDex.Utilities.General.Time;
using TalnoDex.Utilities.WeaponSystems;
using AI;

[Serializable]
public class ItemDirectorSpawnSettings : BaseDirectorSpawnSettings
{
    public Collectable.CollectionType CollectionType;

    public Weapon weapon;

    public GameObject prefab;

    /// <summary>
    /// Threshold for ammo or health: spawning is allowed when the current amount is at or below it.
    /// </summary>
    public int SpawnBelowAmount;

    /// <summary>
    /// Looked up from the player target on the first health check and reused afterwards.
    /// </summary>
    private Health cachedPlayerHealth;

    private List<AIDirectorCollectableData> _cachedItem = new List<AIDirectorCollectableData>();

    /// <summary>
    /// Unlike the enemy version this clears only the spawn time; counters and tracked items are
    /// kept.
    /// </summary>
    public override void ResetCachedData()
    {
        _CachedSpawnTime = 0f;
    }

    public override void ResetTimer()
    {
        _CachedSpawnTime = UnityEngine.Random.Range(SpawnMinTime, SpawnMaxTime + 1);
        Counter.Start(_CachedSpawnTime);
    }

    public override void UpdateCounter()
    {
        Counter.Update();
    }

    /// <summary>
    /// Removes entries whose collectable was destroyed, then applies two rules in order: an
    /// inactive collectable with DiscardWhenDisabled goes regardless of distance, otherwise
    /// DiscardOnOutOfRange destroys it at DiscardRange or farther from the player.
    /// </summary>
    public override void Update(AIDirector director)
    {
        Vector3 pos = director._PlayerTarget.Value.transform.position;
        for (int i = 0; i < _cachedItem.Count; i++)
        {
            if (_cachedItem[i].collectable == null)
            {
                _cachedItem.RemoveAt(i);
                i--;
                continue;
            }

            if (!_cachedItem[i].collectable.gameObject.activeSelf && discardOption.HasFlag(DiscardOption.DiscardWhenDisabled))
            {
                Collectable collectable = _cachedItem[i].collectable;
                _cachedItem.RemoveAt(i);
                // The object is also taken out of the director's lists before Destroy so those
                // lists keep no destroyed objects.
                if (director.GetAllSpawnedItemsObject().Contains(collectable.gameObject))
                {
                    director.GetAllSpawnedItemsObject().Remove(collectable.gameObject);
                }

                if (director.WaveResupplyPositions.List.Contains(collectable.gameObject))
                {
                    director.WaveResupplyPositions.List.Remove(collectable.gameObject);
                }

                UnityEngine.Object.Destroy(collectable.gameObject);
                i--;
            }
            else if (discardOption.HasFlag(DiscardOption.DiscardOnOutOfRange) && Vector3.Distance(pos, _cachedItem[i].collectable.transform.position) >= DiscardRange)
            {
                Collectable collectable = _cachedItem[i].collectable;
                _cachedItem.RemoveAt(i);
                if (director.GetAllSpawnedItemsObject().Contains(collectable.gameObject))
                {
                    director.GetAllSpawnedItemsObject().Remove(collectable.gameObject);
                }

                if (director.WaveResupplyPositions.List.Contains(collectable.gameObject))
                {
                    director.WaveResupplyPositions.List.Remove(collectable.gameObject);
                }

                UnityEngine.Object.Destroy(collectable.gameObject);
                i--;
            }
        }
    }

    public override bool HasCounterEnded()
    {
        return Counter.HasCountDownEnded;
    }

    public void AddCachedSpawned(Collectable collectable, int prefabId)
    {
        AIDirectorCollectableData data = new AIDirectorCollectableData
        {
            collectable = collectable,
            levelObject = collectable.GetComponent<LevelObject>(),
            prefabID = prefabId
        };

        _cachedItem.Add(data);
    }

    /// <summary>
    /// Checks run in order: enabled, local limit, then a per-type rule; types other than ammo and
    /// health pass once the first two checks pass.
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
                return false;
            }
        }

        if (CollectionType == Collectable.CollectionType.Ammo)
        {
            // Any tracked pickup that is still active blocks another spawn.
            if (_cachedItem.Count > 0)
            {
                for (int i = 0; i < _cachedItem.Count; i++)
                {
                    if (_cachedItem[i].collectable != null)
                    {
                        if (_cachedItem[i].collectable.gameObject.activeSelf)
                        {
                            return false;
                        }
                    }
                }
            }

            // GetIndex returning -1 means the weapon is not found; that case and a found but
            // disabled weapon both refuse the spawn.
            int getIndex = director._WeaponSpaceManagerVariable.Value.GetIndex(weapon);
            if (getIndex != -1)
            {
                WeaponRuntimeHandler weaponRuntimeHandle = director._WeaponSpaceManagerVariable.Value.WeaponRuntimeHandlers[getIndex];
                if (weaponRuntimeHandle.IsWeaponEnabled)
                {
                    // Reserve count for the weapon's ammo type plus WeaponAmmoCount; e.g. 12 and 6
                    // give 18, which allows a spawn with SpawnBelowAmount 20 but not with 15.
                    int computedAmmo = director._WeaponSpaceManagerVariable.Value.AmmoManager.TotalAmmoCounts[weapon.AmmoProperty.name] + weaponRuntimeHandle.WeaponAmmoCount;
                    return computedAmmo <= SpawnBelowAmount;
                }
            }

            return false;
        }
        else if (CollectionType == Collectable.CollectionType.Health)
        {
            if (_cachedItem.Count > 0)
            {
                for (int i = 0; i < _cachedItem.Count; i++)
                {
                    if (_cachedItem[i].collectable != null)
                    {
                        if (_cachedItem[i].collectable.gameObject.activeSelf)
                        {
                            return false;
                        }
                    }
                }
            }

            // If the player target or its Health is missing the check fails and the lookup is
            // retried on the next call.
            if (cachedPlayerHealth == null)
            {
                GameObject player = director != null ? director._PlayerTarget.Value : null;
                cachedPlayerHealth = player != null ? player.GetComponent<Health>() : null;
                if (cachedPlayerHealth == null)
                {
                    return false;
                }
            }

            // Example: HealthCount 25 with SpawnBelowAmount 25 allows a spawn; 26 does not.
            return cachedPlayerHealth.HealthCount <= SpawnBelowAmount;
        }

        return true;
    }

    public override IDirectorSpawnSettings.SpawnInfo GetSpawnInfo()
    {
        // Always the single configured prefab; index -1 marks that no prefab list is involved.
        return new IDirectorSpawnSettings.SpawnInfo
        {
            prefab = prefab,
            index = -1
        };
    }

    /// <summary>
    /// Restores the counters and restarts the countdown from the saved current count; ItemsDatas is
    /// not read.
    /// </summary>
    public void Load(AIDirectorSaveData.AIDirectorItemSpawnSaveData saveData)
    {
        _CachedSize = saveData.CachedSize;
        _CachedSpawnTime = saveData.CachedSpawnTime;
        _CachedThatArePending = saveData.CachedThatArePending;
        _CachedCurrentSessionAmount = saveData.CurremtSessionAmount;
        Counter.Start(saveData.AutoRespawnInfoCurrentCount);
    }

    public AIDirectorSaveData.AIDirectorItemSpawnSaveData GetSaveData()
    {
        AIDirectorSaveData.AIDirectorItemSpawnSaveData data = new AIDirectorSaveData.AIDirectorItemSpawnSaveData
        {
            CachedSize = _CachedSize,
            CachedSpawnTime = _CachedSpawnTime,
            CachedThatArePending = _CachedThatArePending,
            CurremtSessionAmount = _CachedCurrentSessionAmount,
            AutoRespawnInfoCurrentCount = Counter.CurrentCount,
            ItemsDatas = new List<AIDirectorSaveData.AIDirectorSingleItemSaveData>()
        };

        for (int i = 0; i < _cachedItem.Count; i++)
        {
            // Entries lacking a LevelObject are skipped, so such a collectable is never written to
            // the snapshot.
            if (_cachedItem[i].collectable != null && _cachedItem[i].levelObject != null)
            {
                LevelObjectSaveData sObjectSaveData = (LevelObjectSaveData)_cachedItem[i].levelObject.GetSaveData();
                Collectable collectable = _cachedItem[i].collectable;
                AIDirectorSaveData.AIDirectorSingleItemSaveData savedData = new AIDirectorSaveData.AIDirectorSingleItemSaveData
                {
                    item = sObjectSaveData,
                    collectionType = collectable._CollectionType,
                    position = collectable.gameObject.transform.position,
                    prefabSpawnerID = _cachedItem[i].prefabID
                };

                data.ItemsDatas.Add(savedData);
            }
        }

        return data;
    }
}
