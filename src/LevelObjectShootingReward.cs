/*
 * Saves and restores the state of a shooting-range reward, and unlocks it when a run beats the
 * high score. Awake builds default save data, and Start and LoadFromString copy the ID from a
 * SaveIDComponent. LoadFromString then swaps in the saved record with the same ID and replays its
 * destroyed, collected and unlocked flags as events. SetDestroyState, SetCollectedState and
 * CheckUnlock write into whichever record is current, and GetSaveData hands that record to the
 * save system.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using TalnoDex;
using TalnoDex.Scripts;
using ScriptableObjectArchitecture;
using LeTai.Asset.TranslucentImage;
using Lean.Pool;
using Coffee.UIExtensions;
using DG.Tweening;
using I2.Loc;
using TMPro;

[System.Serializable]
public class LevelObjectShootingRewardSaveData : BaseSaveData
{
    [SerializeField]
    public bool isDestroyed;
    [SerializeField]
    public bool isCollected;
    [SerializeField]
    public bool isUnlocked;
}

public class LevelObjectShootingReward : MonoBehaviour, ISaveLoadObject
{
    LevelObjectShootingRewardSaveData saveData;
    /// <summary>
    /// Set on the first unlock so that CheckUnlock reacts only once per instance. It is not part of
    /// the save data.
    /// </summary>
    bool isWon;

    [SerializeField]
    IntVariable currentShootingVariable;
    [SerializeField]
    IntVariable ShootingHighScoreVariable;

    [SerializeField]
    UnityEvent onDestroyFoundInSave;
    [SerializeField]
    UnityEvent onCollectedFoundInSave;
    [SerializeField]
    UnityEvent onUnlockFromSave;
    [SerializeField]
    UnityEvent onUnlock;

    private void Awake()
    {
        saveData = new LevelObjectShootingRewardSaveData
        {
            isDestroyed = false,
            isCollected = false,
        };
    }


    private void Start()
    {
        InitSaveID();
    }

    void InitSaveID()
    {
        // Without a SaveIDComponent the ID is left unchanged.
        var saveIDComponent = GetComponent<SaveIDComponent>();
        if (saveIDComponent != null)
        {
            saveData.saveID = saveIDComponent.saveID;
        }
    }

    public BaseSaveData GetSaveData()
    {
        return saveData;
    }

    public void LoadFromString(GameData data)
    {
        InitSaveID();

        //load saved object states
        if (data?.levelSaveData?.levelObjects != null)
        {
            if (data.levelSaveData?.levelObjects.Count > 0)
            {
                var index = -1;
                foreach (BaseSaveData item in data.levelSaveData.levelObjects)
                {
                    index++;

                    // The first record with a matching ID is used. The cast assumes that record
                    // was saved by this class.
                    if (item.saveID == saveData.saveID)
                    {
                        // The loaded object replaces the local one, so later setter calls modify
                        // the record held in the loaded data.
                        saveData = (LevelObjectShootingRewardSaveData) item;

                        //if found, update destroy state and collected state
                        if (saveData.isDestroyed)
                        {
                            onDestroyFoundInSave?.Invoke();
                        }
                        if (saveData.isCollected)
                        {
                            onCollectedFoundInSave?.Invoke();
                        }
                        if (saveData.isUnlocked)
                        {
                            onUnlockFromSave?.Invoke();
                        }
                        return;
                    }
                }
            }
        }
    }

    public void SetDestroyState(bool state)
    {
        saveData.isDestroyed = state;
    }
    public void SetCollectedState(bool state)
    {
        saveData.isCollected = state;
    }


    public void CheckUnlock()
    {
        // The comparison is strictly greater: a current score of 12 against a high score of 10
        // unlocks, while 10 against 10 does not.
        if (currentShootingVariable.Value > ShootingHighScoreVariable.Value)
        {
            if (!isWon) {
                saveData.isUnlocked = true;
                if (saveData.isUnlocked) {
                    onUnlock?.Invoke();
                }
                isWon = true;
            }
        }
    }

}
