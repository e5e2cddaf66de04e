/*
 * Records the end of a level. It marks the level as finished in the hub, keeps per-level best
 * results, and moves items found or spent during the level into or out of the hub's unlocked
 * items. It grants a challenge reward when every challenge is complete, then writes first-time and
 * total values to FBPP before sending an analytics event. Each stage works on shared
 * ScriptableObject variables and collections filled during play, and the two inventory collections
 * are cleared once copied. Failures while saving scores or gathering analytics are caught and
 * logged, so onLevelEnd still fires at the end.
 */
using System;
using ScriptableObjectArchitecture;

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using DamageNumbersPro;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;
using GameDevHQ.FileBase.Collections_and_Lists;
using TalnoDex.Scripts;
using TalnoDex.Scripts.HelpingScriptsAndShortcuts;
using Random = System.Random;

public class LevelObjectEnd : MonoBehaviour
{
    
    [SerializeField] LevelInfoVariable currentLevel;
    [SerializeField] HUBDataVariable hubData = null;
    [SerializeField] DifficultyLevelVariable currentDifficulityLevel = null;
    [SerializeField] WeaponSpaceManagerVariable weaponSpaceManagerVariable = null;
    [SerializeField] StringCollection _CurrentLevelDatapadIds = null;
    [SerializeField] private ExpeditionChallengeCollection _ChallengeCollections = null;

    [SerializeField] IntVariable _KillCounter = null;
    [SerializeField] IntVariable _EnemyTotalAmount = null;
    [SerializeField] IntVariable _SecretCounter = null;
    [SerializeField] IntVariable _SecretTotalAmount = null;
    [SerializeField] IntVariable _LevelTimer = null;
    [SerializeField] IntVariable _TotalPoints = null;

    [SerializeField] IntCollection _LevelInventoryItemCollection;
    [SerializeField] IntCollection _LevelInventoryItemUsed;

    [SerializeField] private TierTypeVariable _TierTypeVariable;

    [SerializeField]
    UnityEvent onLevelEnd;
    public void LevelEnd()
    {
        // The level name is the key for the hub room entry, the FinishedLevelInfo record and the
        // FBPP entries below.
        string levelKey = currentLevel.Value.levelName;
        if (!HUBController.HasKey(levelKey, HUBController.HUBPrefType.Room))
        {
            HUBController.AddKey(levelKey, HUBController.HUBPrefType.Room);
        }

        // Init if not exists
        GameData.HubSaveData.FinishedLevelInfo finishedLevel = hubData.Value.GetLevelInfoSaveData(levelKey);
        // A missing record is created with only its key set, then fetched again so finishedLevel
        // refers to the stored entry.
        if (finishedLevel == null)
        {
            if (hubData.Value.finishedLevelInfos == null)
            {
                hubData.Value.finishedLevelInfos = new List<GameData.HubSaveData.FinishedLevelInfo>();
            }

            hubData.Value.finishedLevelInfos.Add(new GameData.HubSaveData.FinishedLevelInfo()
            {
                key = levelKey
            });
            finishedLevel = hubData.Value.GetLevelInfoSaveData(levelKey);
        }

        // Kills
        if (_KillCounter.Value >= finishedLevel.killCounter)
        {
            // Kills, secrets and points keep the highest value seen; on a tie the same value is
            // written back.
            finishedLevel.killCounter = _KillCounter.Value;
        }

        // Secrets
        if (_SecretCounter.Value >= finishedLevel.secretCounter)
        {
            finishedLevel.secretCounter = _SecretCounter.Value;
        }
       
        // Points
        if (_TotalPoints.Value >= finishedLevel.totalPoints)
        {
            finishedLevel.totalPoints = _TotalPoints.Value;
        }
       
        // Timer
        if (_LevelTimer.Value <= finishedLevel.levelTimer)
        {
            // The timer keeps the lowest value: a run of 120 against a stored 150 replaces it,
            // while 180 leaves 150.
            finishedLevel.levelTimer = _LevelTimer.Value;
        }

        // Counted on every call, even when no best value changed.
        finishedLevel.finishCounter++;
        
        // Store last gained points
        hubData.Value.collectedPoints += _TotalPoints.Value;
        

        // Special Items and Weapons
        if (this._LevelInventoryItemCollection != null 
            && this._LevelInventoryItemCollection.List != null 
            && this._LevelInventoryItemCollection.List.Count > 0)
        {
            // Values not defined in ItemID are skipped; every defined value is passed to
            // unlockedItems.Add.
            for (int i = 0; i < _LevelInventoryItemCollection.List.Count;i++)
            {
                if (Enum.IsDefined(typeof(ItemID), _LevelInventoryItemCollection.List[i]))
                {
                    ItemID item = (ItemID)_LevelInventoryItemCollection.List[i];
                    
                    hubData.Value.unlockedItems.Add(item);
                   
                }
            }

            // Cleared after copying, so a later call does not add the same entries again.
            _LevelInventoryItemCollection.List.Clear();
        }
        
        if (this._LevelInventoryItemUsed != null 
            && this._LevelInventoryItemUsed.List != null 
            && this._LevelInventoryItemUsed.List.Count > 0)
        {
            for (int i = 0; i < _LevelInventoryItemUsed.List.Count;i++)
            {
                if (Enum.IsDefined(typeof(ItemID), _LevelInventoryItemUsed.List[i]))
                {
                    ItemID item = (ItemID)_LevelInventoryItemUsed.List[i];
                  
                    // Used items are taken back out of the hub's unlocked items, but only when
                    // present there.
                    if(hubData.Value.unlockedItems.Contains(item))
                    {
                        hubData.Value.unlockedItems.Remove(item);
                    }
                }
            }

            _LevelInventoryItemUsed.List.Clear();
        }
        
        // Challenges
        int completedChallenges = 0;
        int tierTypeReachedID = 0;
        // With zero challenges this block is skipped, leaving completedChallenges and
        // tierTypeReachedID at 0 for analytics.
        if (_ChallengeCollections.List.Count > 0)
        {
            int pointsGainedRequired = 0;
            for (int i = 0; i < _ChallengeCollections.List.Count; i++)
            {
                // Entries that are not ExpeditionChallengeInfoHolder are skipped but still count
                // in List.Count, so one such entry keeps the all-complete check below from
                // passing.
                ExpeditionChallengeInfoHolder challenge = _ChallengeCollections.List[i] as ExpeditionChallengeInfoHolder;
                if (challenge != null)
                {
                    long progress = challenge._Progress;
                    long amount = challenge._Info._Amount;

                    // A challenge is complete when its progress reaches its amount, for example
                    // progress 10 of amount 10.
                    if (progress >= amount)
                    {
                        completedChallenges++;
                    }
                            
                    // Reward points are summed for every valid challenge, completed or not, and
                    // are paid only as the fallback when no item reward exists for the tier.
                    pointsGainedRequired += challenge._Info._RewardPoints;
                }
            }

            // The reward needs all challenges complete: 3 of 3 pays, while 2 of 3 pays nothing.
            if (_ChallengeCollections.List.Count == completedChallenges)
            {
                // Select Reward
                if (currentLevel.Value.levelType != LevelType.Expedition)
                {
                    // Non-expedition levels always look up the Default tier reward and report tier
                    // 0.
                    ChallengeLevelInfo.ChallengeRewardInfo _rewardInfo = currentLevel.Value.challengeLevelInfo.GetRewardForTier(TierType.Default);
                    if (_rewardInfo != null)
                    {
                        ItemID itemId = _rewardInfo.item.ItemID;
                        // Add is called once per unit of amount, for example 3 calls for amount 3.
                        for (int i = 0; i < _rewardInfo.amount; i++)
                        {
                            this.hubData.Value.unlockedItems.Add(itemId);
                            Debug.LogError($"Add challenge item rewad to inventory [{itemId}]");
                        }
                    }
                    else
                    {
                        hubData.Value.collectedPoints += pointsGainedRequired;
                        Debug.LogError($"Add challenge points rewad to inventory [{pointsGainedRequired}]");
                    }

                    tierTypeReachedID = 0;
                }
                else
                {
                    // Expeditions use the tier held in _TierTypeVariable for both the reward
                    // lookup and the reported tier ID.
                    ChallengeLevelInfo.ChallengeRewardInfo _rewardInfo = currentLevel.Value.challengeLevelInfo.GetRewardForTier(_TierTypeVariable.Value);
                    if (_rewardInfo != null)
                    {
                        ItemID itemId = _rewardInfo.item.ItemID;
                        for (int i = 0; i < _rewardInfo.amount; i++)
                        {
                            this.hubData.Value.unlockedItems.Add(itemId);
                            Debug.LogError($"Add challenge item rewad to inventory [{itemId}]");
                        }
                    }
                    else
                    {
                        hubData.Value.collectedPoints += pointsGainedRequired;
                        Debug.LogError($"Add challenge points rewad to inventory [{pointsGainedRequired}]");
                    }

                    tierTypeReachedID = (int)_TierTypeVariable.Value;
                }
            }
        }
        
        // Saving is wrapped, so an FBPP failure is logged and the rest of LevelEnd still runs.
        try
        {
            // The first-time key is written only once, so it keeps the timer of the first finish
            // while later finishes leave it alone.
            if (!FBPP.HasKey(levelKey + "_levelTimerFirstTime"))
            {
                FBPP.SetInt(levelKey + "_levelTimerFirstTime", _LevelTimer.Value);
            }
            
            // Totals are overwritten on every finish.
            FBPP.SetInt(levelKey + "_enemyTotalAmount", _EnemyTotalAmount.Value);
            FBPP.SetInt(levelKey + "_secretTotalAmount", _SecretTotalAmount.Value);
        }
        catch (Exception)
        {
            Debug.LogError("Can't save level scores");
        }

        Debug.LogError("FINISHED [" + currentLevel.Value.levelName + "]");

        try
        {
            // Every ammo and mode value stays 0 when no weapon manager or weapon list is
            // available.
            int _pistolAmmo = 0;
            int _shotgunAmmo = 0;
            int _machineGunAmmo = 0;
            int _riffleAmmo = 0;
            int _launcherAmmo = 0;
            int _zattAmmo = 0;

            int _pistolMode = 0;
            int _shotgunMode = 0;
            int _machineGunMode = 0;
            int _riffleMode = 0;
            int _launcherMode = 0;
            int _zattMode = 0;
            
            // Read back rather than taken from _LevelTimer, so analytics report the first-finish
            // time; if the write above failed it falls back to 0.
            int checkTimerFirstTime = FBPP.GetInt(levelKey + "_levelTimerFirstTime", 0);
            
            // Get weapon data
            if (weaponSpaceManagerVariable.Value != null && weaponSpaceManagerVariable.Value.GetAllWeapons() != null)
            {
                // Slots 1 to 6 fill the ammo locals and then the mode locals, in matching order.
                _pistolAmmo = WeaponSystems.GetWeaponAmmo(weaponSpaceManagerVariable, 1);
                _shotgunAmmo = WeaponSystems.GetWeaponAmmo(weaponSpaceManagerVariable, 2);
                _machineGunAmmo = WeaponSystems.GetWeaponAmmo(weaponSpaceManagerVariable, 3);
                _riffleAmmo = WeaponSystems.GetWeaponAmmo(weaponSpaceManagerVariable, 4);
                _launcherAmmo = WeaponSystems.GetWeaponAmmo(weaponSpaceManagerVariable, 5);
                _zattAmmo = WeaponSystems.GetWeaponAmmo(weaponSpaceManagerVariable, 6);
                
                _pistolMode = WeaponSystems.GetWeaponMode(weaponSpaceManagerVariable, 1);
                _shotgunMode = WeaponSystems.GetWeaponMode(weaponSpaceManagerVariable, 2);
                _machineGunMode = WeaponSystems.GetWeaponMode(weaponSpaceManagerVariable, 3);
                _riffleMode = WeaponSystems.GetWeaponMode(weaponSpaceManagerVariable, 4);
                _launcherMode = WeaponSystems.GetWeaponMode(weaponSpaceManagerVariable, 5);
                _zattMode = WeaponSystems.GetWeaponMode(weaponSpaceManagerVariable, 6);
            }
            
            // Counts this level's datapad IDs that the hub already knows as PDA keys; a missing
            // collection, or one that is not a List<string>, yields 0.
            var pdaIds = this._CurrentLevelDatapadIds.List as List<string>;
            int descoveredHudPDAs = 0;
            if (pdaIds != null && pdaIds.Count > 0)
            {
                for (int i = 0; i < pdaIds.Count; i++)
                {
                    if (HUBController.HasKey(pdaIds[i], HUBController.HUBPrefType.PDA))
                    {
                        descoveredHudPDAs++;
                    }
                }
            }

            // Arguments are positional, so their order must match the method's parameter list.
            Analytics.SendLevelEndWithChallengesGameEvent(
                currentLevel.Value.levelName,
                currentDifficulityLevel.Value.ToString(),
                checkTimerFirstTime,
                _LevelTimer.Value,
                _SecretCounter,
                descoveredHudPDAs,
                _TotalPoints.Value,
                _pistolAmmo,
                _shotgunAmmo,
                _machineGunAmmo,
                _riffleAmmo,
                _launcherAmmo,
                _zattAmmo,
                _pistolMode,
                _shotgunMode,
                _machineGunMode,
                _riffleMode,
                _launcherMode,
                _zattMode,
                -1,
                completedChallenges,
                tierTypeReachedID
            );
        }
        catch (Exception)
        {
            Debug.LogError("Can't collect level end data");
        }
        
        // Raised last, after all saving and reporting, even when either try block caught an
        // exception.
        onLevelEnd?.Invoke();
    }
}
