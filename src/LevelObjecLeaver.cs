/*
 * Runs a one-shot interactable lever whose state is saved and restored through ISaveLoadObject.
 * Interact fires only while the player is in range and the lever is unused, or while a saved
 * "interacted" state is being replayed. It can require a collected item, marks its collection type
 * as collected, raises collection and hint events, and sets the interacted flag. The same flags
 * are kept on both the properties and the save record, which LoadFromString swaps for the matching
 * record from the save. TriggerChallengeEvent reports the action to the expedition challenge
 * system.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using TalnoDex.Scripts.NonPlayer;
using I2.Loc;
using System;
using ScriptableObjectArchitecture;
using static TalnoDex.Scripts.Collectable;
using TalnoDex.Scripts.NonPlayer.Weapon;


public class LevelObjecLeaver : MonoBehaviour, ISaveLoadObject, IObjectInteractable
{
    public bool WasInteracted { get; set; }
    public bool WasCollected { get; set; }
    [SerializeField] public bool _hasItemCheck;
    [SerializeField] public bool _disableCollectionCheck;
    [BackgroundColorELVARO(1, 0, 0)]
    [SerializeField] protected CollectionType _collectionType;
    [SerializeField] private ChallengeActionType _challengeActionType;
    [BackgroundColorELVARO]
    [SerializeField] public string _ActionText;
    [SerializeField] public string _ActionHintText;
    [SerializeField] public int _RequiredPlayerLevel;
    [BackgroundColorELVARO(0, 0, 1)]
    [SerializeField] protected IntCollection _ItemCollection;
    [SerializeField] ExpeditionChallengeDataEvent challengeDataEvent;
    [SerializeField] protected StringGameEvent OnActionTriggered;
    [SerializeField] protected StringGameEvent OnRequiredLevelTriggered;

    [SerializeField] protected CollectionTypeEvent ItemCollectionEvent;
    [BackgroundColorELVARO]
    [SerializeField] protected UnityEvent onAwake;
    [SerializeField] protected UnityEvent onLeaverTrigger;
    [SerializeField] protected UnityEvent onFoundInSave;
    [SerializeField] protected UnityEvent onCollectedFromSave;
    [SerializeField] protected UnityEvent onCollectedCheck;

    private LeaverObjectSaveData saveData;
    /// <summary>
    /// fromSave lets Interact bypass the range and already-used checks while a saved state is being
    /// replayed.
    /// </summary>
    protected bool isInRange, fromSave, isChallengeEventTriggered;
    public string ActionText { get; set; }
    public int RequiredPlayerLevel { get; set; }


    public virtual void Awake()
    {
        ActionText = _ActionText;
        RequiredPlayerLevel = _RequiredPlayerLevel;
        // The save record is created here, so InitSaveID and every setter depend on Awake having
        // run first.
        saveData = new LeaverObjectSaveData()
        {
            wasInteracted = WasInteracted,
        };
        onAwake?.Invoke();
    }

    private void Start()
    {
        // Also called from LoadFromString, so the ID is set whichever of the two runs first.
        InitSaveID();
    }

    protected virtual void InitSaveID()
    {
        SaveIDComponent c = GetComponent<SaveIDComponent>();
        if (c != null)
        {
            saveData.saveID = c.saveID;
        }
    }

    public virtual void Interact()
    {
        // Gate: in range and not yet used, or replaying from save. A second interaction in play is
        // ignored until ResetInteracted is called.
        if ((isInRange && !WasInteracted) || fromSave)
        {
            if(_hasItemCheck)
            {
                if (!HasItem())
                    return;
            }
            onLeaverTrigger?.Invoke();
            if(!_disableCollectionCheck)
            {
                // The Contains check keeps repeated interactions from adding the collection type
                // twice. The event is still raised every time.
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
            saveData.wasInteracted = true;
        }       
    }

    /// <summary>
    /// True only while the lever is unused and the item collection already holds this lever's
    /// collection type.
    /// </summary>
    public bool HasItem()
    {
        return (!WasInteracted && _ItemCollection.List.Contains((int)_collectionType));
    }

    public virtual BaseSaveData GetSaveData()
    {
        return saveData;
    }

    public virtual void LoadFromString(GameData data)
    {
        InitSaveID();
        if (data?.levelSaveData?.levelObjects != null)
        {
            if (data.levelSaveData?.levelObjects.Count > 0)
            {
                foreach (BaseSaveData rec in data.levelSaveData.levelObjects)
                {
                    // Records are matched by saveID only. The loop stops at the first match even
                    // if that record is of a different save type.
                    if (rec.saveID == saveData.saveID)
                    {
                        if(rec is LeaverObjectSaveData)
                        {
                            // Replaces the fresh record with the loaded instance, so later setters
                            // write into the object held in the game data.
                            saveData = (LeaverObjectSaveData)rec;
                            isInRange = saveData.isInRange;

                            if(saveData.wasInteracted)
                            {
                                fromSave = true;
                                // Set before replaying Interact so that TriggerChallengeEvent will
                                // not report the restored lever as a new action.
                                isChallengeEventTriggered = true;
                                Interact();
                                fromSave = false;
                                WasInteracted = saveData.wasInteracted;
                                onFoundInSave?.Invoke();
                            }                          

                            if(saveData.wasCollected)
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

    public virtual void SetIsInRange(bool inRange)
    {
        // Chained assignment keeps the field and the save record equal.
        saveData.isInRange = isInRange = inRange;
    }

    public bool IsInRange()
    {
        return isInRange;
    }   

    public virtual void SetCollectedState(bool isCollectedState)
    {        
        saveData.wasCollected = WasCollected = isCollectedState;
    }

    public virtual void ResetInteracted()
    {        
        WasInteracted = false;
        saveData.wasInteracted = false;
    }

    void Update()
    {
    }

    public void Check(CollectionType type)
    {
        if (type == _collectionType)
        {
            onCollectedCheck?.Invoke();
        }
    }

    [System.Serializable]
    public class LeaverObjectSaveData : BaseSaveData
    {
        [SerializeField] public bool wasInteracted;
        [SerializeField] public bool wasCollected;
        [SerializeField] public bool isInRange;
    }

    public void TriggerChallengeEvent()
    {
        // Fires at most once per lever and never for the None action type.
        if (WasInteracted && !isChallengeEventTriggered)
        {
            if(_challengeActionType != ChallengeActionType.None)
            {
                // Each report counts one action, tagged with the numeric value of the action type.
                ExpeditionChallengeData challengeData = new ExpeditionChallengeData();
                challengeData.ChallengeType = ExpeditionChallengeType.Action;
                challengeData.Amount = 1;
                challengeData.Tag = (int)_challengeActionType;

                challengeDataEvent?.Raise(challengeData);
                isChallengeEventTriggered = true;
            }
        }
    }
}
