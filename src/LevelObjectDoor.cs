/*
 * A level door that opens when the player holds the right collectables, holds a given item, or
 * when an interaction flag is set. It raises UnityEvents for open, close, trigger, validity check
 * and save restore, and keeps its open and in-range state in a DoorSaveData record. Awake builds
 * that record from the serialized _isOpen and shows the matching visuals. Start and LoadFromString
 * copy the save ID from a SaveIDComponent so a saved record with the same ID can replace it.
 * TriggerDoor acts only after SetIsInRange(true), and tries HasItem, then HasGear, then
 * HasInteractionTrigger in that order.
 */
using System;
using System.Collections.Generic;
using TalnoDex.Scripts.Player.HUB;
using ScriptableObjectArchitecture;
using UnityEngine;
using TalnoDex.Scripts.FPSController;
using UnityEngine.Events;

public class LevelObjectDoor : MonoBehaviour, ISaveLoadObject
{
    [SerializeField] public bool _isOpen;
    [SerializeField] public List<TalnoDex.Scripts.Collectable.CollectionType> _CollectableTriggers;

    [BackgroundColorELVARO(1f, 0f, 0f, 1f)]
    [SerializeField] public OptionalItemID _ItemTrigger;
    
    [BackgroundColorELVARO]

    [SerializeField] public OptionalBool _InteractionTrigger;
    
    [BackgroundColorELVARO(0f, 0f, 1f, 1f)]
    [SerializeField] private IntCollection _ItemCollection;
    [SerializeField] private IntCollection _LevelInventoryItemUsed;
    [SerializeField] private IntCollection _LevelInventoryItemCollection;
    [SerializeField] private UpgradeItemDatabase upgradeItemDatabase;

    [BackgroundColorELVARO]
    [SerializeField] private Material closeMaterial;
    [SerializeField] private Color closeColor;
    [SerializeField] private MeshRenderer[] closeButtons;
    [SerializeField] private Light[] closeLight;
    
    [BackgroundColorELVARO(0f, 0f, 1f, 1f)]
    [SerializeField] private StringGameEvent onItemConsumed;

    [BackgroundColorELVARO]
    [SerializeField] private UnityEvent onDoorOpen;
    [SerializeField] private UnityEvent onDoorClose;
    [SerializeField] private UnityEvent onDoorTrigger;
    [SerializeField] private UnityEvent onCheckValid;
    [SerializeField] private UnityEvent onFoundInSave;

    private bool isInRange;

    private void Awake()
    {
        // The record is created here, before Start, so InitSaveID and SetIsInRange have a record
        // to write into.
        this.saveData = new DoorSaveData();
        this.saveData.isOpen = _isOpen;
        Init();
    }

    private void Start()
    {
        InitSaveID();
    }

    /// <summary>
    /// This runs again after a save is loaded, so a door placed closed in the scene but saved open
    /// fires onDoorOpen. OpenDoor does not put back the button materials or light colours that
    /// CloseDoor set.
    /// </summary>
    private void Init()
    {
        if (this._isOpen)
        {
            OpenDoor();
        }
        else
        {
            CloseDoor();
        }
    }

    #region SaveLoading
    
    private DoorSaveData saveData;

    public BaseSaveData GetSaveData()
    {
        return this.saveData;
    }

    public void LoadFromString(GameData data)
    {
        // The ID is set first so the match below uses the component's ID even if Start has not run
        // yet. If any container is null or empty, the default record built in Awake stays.
        InitSaveID();

        if (data == null) return;
        
        if (data.levelSaveData == null) return;

        if (data.levelSaveData.levelObjects == null) return;
        
        if (data.levelSaveData.levelObjects.Count <= 0) return;
        
        foreach (var obj in data.levelSaveData.levelObjects)
        {
            if (obj.saveID == saveData.saveID)
            {
                // The matching entry is cast without a check, so it must be a DoorSaveData.
                this.saveData = (DoorSaveData)obj;
                this._isOpen = this.saveData.isOpen;
                this.isInRange = this.saveData.isInRange;
                Init();
                if (_isOpen)
                {
                    onFoundInSave?.Invoke();
                }
                return;
            }
        }
    }

    private void InitSaveID()
    {
        SaveIDComponent saveIDComponent = GetComponent<SaveIDComponent>();
        if (saveIDComponent != null)
        {
            this.saveData.saveID = saveIDComponent.saveID;
        }
    }
    
    #endregion

    #region Valid Trigger

    /// <summary>
    /// Set once onCheckValid has fired, so later calls return at once and the event is not raised
    /// again.
    /// </summary>
    private bool isChecked;
    
    public void Checktem()
    {
        if (isChecked) return;
        
        bool hasSingleItems = true;
        
        foreach (TalnoDex.Scripts.Collectable.CollectionType expectedItem in _CollectableTriggers)
        {
            if (!_ItemCollection.List.Contains((int)expectedItem))
            {
                hasSingleItems = false;
                break;
            }
        }
        
        // An empty _CollectableTriggers leaves hasSingleItems true. When an item trigger is set,
        // the collectables are ignored and only HasItemActive decides. For example, with triggers
        // [A, B] and only A collected, the check falls through to the item test.
        if (hasSingleItems && !_ItemTrigger.HasValue)
        {
            onCheckValid?.Invoke();
            this.isChecked = true;
        }
        else
        {
            if (HUBController.HasItemActive(_ItemTrigger.Value))
            {
                onCheckValid?.Invoke();
                this.isChecked = true;
            }
        }
    }
    
        #endregion

    #region Door Open Close
    
    private void OpenDoor()
    {
        onDoorOpen?.Invoke();
    }

    private void CloseDoor()
    {
        for (int i = 0; i < closeButtons.Length; i++)
        {
            // sharedMaterial changes the material reference on the renderer, not a per-instance
            // copy.
            closeButtons[i].sharedMaterial = closeMaterial;
        }
        
        for (int i = 0; i < closeLight.Length; i++)
        {
            closeLight[i].color = closeColor;
        }
        
        this.onDoorClose?.Invoke();
    }
    
    #endregion

    public void TriggerDoor()
    {
        if (!isInRange) return;
        
        ItemID itemID = ItemID.None;
        bool openedByGear = false;

        // Each branch sets both _isOpen and the save flag, so HasItem and HasGear return false on
        // later calls. HasInteractionTrigger does not check _isOpen, so a door that has that flag
        // runs OpenDoor again on every trigger.
        if (HasItem())
        {
            OpenDoor();
            this._isOpen = true;
            saveData.isOpen = true;
        }
        else if (HasGear())
        {
            openedByGear = true;
            OpenDoor();
            this._isOpen = true;
            saveData.isOpen = true;
        }
        else if (HasInteractionTrigger())
        {
            OpenDoor();
            this._isOpen = true;
            saveData.isOpen = true;
        }

        // A pass use is recorded only when a pass opened the door on this trigger. HasGear
        // compares this count against owned passes.
        if (openedByGear && _ItemTrigger.Value == ItemID.ShootingRangePass)
        {
            _LevelInventoryItemUsed.Add((int)_ItemTrigger.Value, true);
            itemID = _ItemTrigger.Value;
        }
        

        // This fires whenever the door is open after the branches, including when it was already
        // open before this call.
        if (_isOpen)
        {
            onDoorTrigger?.Invoke();
        }

        // itemID is set only when a pass was used, so the consumed message is raised only then,
        // and only when the localized name is not empty.
        if (itemID != ItemID.None)
        {
            ItemInfo info = upgradeItemDatabase.GetItemInfo(itemID);
            if (info != null)
            {
                string itemName = info.GetLocalizedItemName();
                if (!string.IsNullOrEmpty(itemName))
                {
                    onItemConsumed?.Raise(itemName);
                }
            }
        }
    }
    
    public void SetIsInRange(bool inRange)
    {
        this.isInRange = inRange;
        saveData.isInRange = this.isInRange;
    }

    public bool HasItem()
    {
        if (_ItemTrigger.HasValue) return false;
        
        // A door with neither an item trigger nor any collectable type never opens by this path.
        if (_CollectableTriggers.Count == 0) return false;
        
        foreach (TalnoDex.Scripts.Collectable.CollectionType expectedItem in _CollectableTriggers)
        {
            if (!_ItemCollection.List.Contains((int)expectedItem))
            {
                return false;
            }
        }

        return !_isOpen;
    }

    public bool HasInteractionTrigger()
    {
        // Only HasValue is read; the wrapped bool itself is not.
        if (!_InteractionTrigger.HasValue) return false;
     
        return true;
    }

    public bool HasGear()
    {
        if (_isOpen) return false;
        
        // Permanent HUB stock and this level's temporary inventory are added together.
        int amount = HUBController.GetItemInInventoryAmount(_ItemTrigger.Value);
        int temporaryAmmount = GetAmmountInTemporaryInventory(_ItemTrigger.Value);
        amount += temporaryAmmount;
        if (amount <= 0) return false;

        // Passes are limited by recorded uses. For example, 1 owned plus 1 temporary gives 2; with
        // 2 uses recorded it returns false, with 1 it returns true. Other items only need an
        // amount above zero and are never used up here.
        if (_ItemTrigger.Value == ItemID.ShootingRangePass)
        {
            int usedItems = GetUsedItemAmount(_ItemTrigger.Value);
            if (amount > usedItems)
            {
                return true;
            }

            return false;
        }
            
        
        return true;
    }


    /// <summary>
    /// Counts the entries in the level's temporary inventory that match the item.
    /// </summary>
    private int GetAmmountInTemporaryInventory(ItemID itemId)
    {
        int amount = 0;
        for(int i = 0; i < _LevelInventoryItemCollection.List.Count; i++)
        {
            if ((int)_LevelInventoryItemCollection.List[i] == (int)itemId)
            {
                amount++;
            }
        }

        return amount;
    }
    /// <summary>
    /// Each pass opening adds one entry to _LevelInventoryItemUsed, so this count is compared
    /// against owned passes in HasGear.
    /// </summary>
    private int GetUsedItemAmount(ItemID itemId)
    {
        int amount = 0;
        for(int i = 0; i < _LevelInventoryItemUsed.List.Count; i++)
        {
            if ((int)_LevelInventoryItemUsed.List[i] == (int)itemId)
            {
                amount++;
            }
        }

        return amount;
    }

    public bool IsInRange()
    {
        return this.isInRange;
    }

    [Serializable]
    public class DoorSaveData : BaseSaveData
    {
        [SerializeField] public bool isOpen;
        /// <summary>
        /// The range flag is saved too, so a restored door can be triggered without the player
        /// re-entering its range.
        /// </summary>
        [SerializeField] public bool isInRange;
    }
}
