/*
 * Adds a charge level to the lever. Each call to IncreaseEnabledLevel raises CurrentEnabledLevel
 * by rechargeSpeed and activates the matching GameObjects in enabledLevels. Interact is refused
 * until the level reaches the number of those objects. This class keeps its own save record type,
 * which also stores the level. Awake, the save ID, the setters and loading are all overridden so
 * that they read and write that record instead of the base one.
 */
using UnityEngine;
using UnityEngine.Events;
using TalnoDex.Scripts.NonPlayer;
using I2.Loc;
using System;
using ScriptableObjectArchitecture;
using static TalnoDex.Scripts.Collectable;
using TalnoDex.Scripts.Vehicles;
using TalnoDex.Scripts.NonPlayer.Weapon;

public class LevelObjecLeaverRechargable : LevelObjecLeaver, ISaveLoadObject, IObjectInteractable
{
    public int CurrentEnabledLevel { get; set; }
    [SerializeField] int rechargeSpeed = 2;
    [SerializeField] GameObject[] enabledLevels;
    [SerializeField] int defaultEnabledLevel;
    [SerializeField] UnityEvent onRechargeNeeded;
    [SerializeField] UnityEvent onRechargeTrigger;
    [SerializeField] UnityEvent onRechargeDone;
    LeaverRechargableObjectSaveData saveDataRechargable;

    /// <summary>
    /// Does not call base Awake, which is why every member that touches save data is overridden to
    /// use saveDataRechargable.
    /// </summary>
    public override void Awake()
    {
        ActionText = _ActionText;
        RequiredPlayerLevel = _RequiredPlayerLevel;
        CurrentEnabledLevel = defaultEnabledLevel;
        saveDataRechargable = new LeaverRechargableObjectSaveData()
        {
            wasInteracted = WasInteracted,
        };
        onAwake?.Invoke();
    }

    protected override void InitSaveID()
    {
        SaveIDComponent c = GetComponent<SaveIDComponent>();
        if (c != null)
        {
            saveDataRechargable.saveID = c.saveID;
        }
    }

    public override BaseSaveData GetSaveData()
    {
        return saveDataRechargable;
    }

    public override void SetIsInRange(bool inRange)
    {
        saveDataRechargable.isInRange = isInRange = inRange;
    }
    public override void SetCollectedState(bool isCollectedState)
    {
        saveDataRechargable.wasCollected = WasCollected = isCollectedState;
    }
    public override void ResetInteracted()
    {
        WasInteracted = false;
        saveDataRechargable.wasInteracted = false;
    }

    /// <summary>
    /// The level is not clamped. Example: start 0, speed 2, five objects gives 2, 4, then 6, and 6
    /// &gt;= 5 marks the lever as recharged. Activation stays within the array because
    /// SetEnabledLevel loops over its length.
    /// </summary>
    public void IncreaseEnabledLevel()
    {
        int newLevel = CurrentEnabledLevel + rechargeSpeed;
        saveDataRechargable.currentEnabledLevel = CurrentEnabledLevel = newLevel;
        SetEnabledLevel(CurrentEnabledLevel);
        onRechargeTrigger?.Invoke();
    }

    public override void LoadFromString(GameData data)
    {
        // Applies the default level set in Awake before any saved level, so a lever with no record
        // still shows its starting state.
        SetEnabledLevel(CurrentEnabledLevel);

        InitSaveID();
        if (data?.levelSaveData?.levelObjects != null)
        {
            if (data.levelSaveData?.levelObjects.Count > 0)
            {
                foreach (BaseSaveData rec in data.levelSaveData.levelObjects)
                {
                    if (rec.saveID == saveDataRechargable.saveID)
                    {
                        if (rec is LeaverRechargableObjectSaveData)
                        {
                            saveDataRechargable = (LeaverRechargableObjectSaveData)rec;
                            isInRange = saveDataRechargable.isInRange;
                            
                            // The saved level is restored before the interacted replay, because
                            // Interact below needs IsRecharded to pass.
                            CurrentEnabledLevel = saveDataRechargable.currentEnabledLevel;
                            SetEnabledLevel(CurrentEnabledLevel);

                            if (saveDataRechargable.wasInteracted)
                            {
                                fromSave = true;
                                isChallengeEventTriggered = true;
                                Interact();
                                fromSave = false;
                                WasInteracted = saveDataRechargable.wasInteracted;
                                onFoundInSave?.Invoke();
                            }                           

                            if(saveDataRechargable.wasCollected)
                            {                               
                                onCollectedFromSave?.Invoke();
                            }
                        }                       
                        break;
                    }
                }
            }
        }
    }

    public void CheckRechargeNeed()
    {
        if(!IsRecharded())
            onRechargeNeeded?.Invoke();
    }

    public override void Interact()
    {
        if ((isInRange && !WasInteracted) || fromSave)
        {
            // The charge check comes first. Because IsRecharded is false once WasInteracted is
            // set, a used lever also fails here.
            if (!IsRecharded())
                return;

            if (_hasItemCheck)
            {
                if (!HasItem())
                    return;
            }

            onLeaverTrigger?.Invoke();
            if (!_disableCollectionCheck)
            {
                if (!_ItemCollection.Contains((int)_collectionType))
                    _ItemCollection.Add((int)_collectionType, true);

                 ItemCollectionEvent?.Raise(_collectionType);

                if (!string.IsNullOrEmpty(_ActionHintText))
                {
                    string translation = LocalizationManager.GetTranslation(_ActionHintText);
                    OnActionTriggered?.Raise(translation);
                }
            }

            WasInteracted = true;
            saveDataRechargable.wasInteracted = true;
        }
    }

    /// <summary>
    /// Only turns objects on, never off. Indices below the level are activated, so a level of 3
    /// enables elements 0 to 2. onRechargeDone is raised on every call made while the lever counts
    /// as recharged.
    /// </summary>
    void SetEnabledLevel(int level)
    { 
        if (enabledLevels == null)
            return;
        for(int i=0;i< enabledLevels.Length;i++)
        {
            if(i< level)
            {
                enabledLevels[i].SetActive(true);
            }
        }
        if(IsRecharded())
        {
            onRechargeDone?.Invoke();
        }
    }

    /// <summary>
    /// An int compared with a null int? is false, so a lever with no enabledLevels array never
    /// counts as recharged.
    /// </summary>
    public bool IsRecharded()
    {
        if(!WasInteracted)
        {
            return CurrentEnabledLevel >= enabledLevels?.Length;
        }       
        return false;
    }


    [System.Serializable]
    public class LeaverRechargableObjectSaveData : LeaverObjectSaveData
    {
        [SerializeField] public int currentEnabledLevel;     
    }
}
