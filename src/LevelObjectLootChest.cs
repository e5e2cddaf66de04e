/*
 * Runs a loot chest that rolls, spawns and saves a collectable, and that opens only after optional
 * gear and inventory checks pass. LoadFromString first decides whether the chest exists for this
 * tier and player level. It then either rolls a fresh collectable from the main or fallback prefab
 * list, or rebuilds the saved one by its stored index. Interact opens the chest, records spent
 * crests in the used collection and marks saveData, which GetSaveData hands to the save system.
 * The collectable's collect callback is redirected to SetCollectedState, so a pickup is written
 * into the same saveData object.
 */
using System;
using TalnoDex.Scripts;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;

public class LevelObjectLootChest : MonoBehaviour, ISaveLoadObject, IObjectInteractable
{
    [SerializeField] private ItemID _gearID;
    [SerializeField] private TierType tierType;
    
    [SerializeField] private TierTypeVariable _levelTierType;
    [SerializeField] private HUBDataVariable _hubDataVariable;
    [SerializeField] private DifficultyLevelVariable _difficultyLevelVariable;
    [SerializeField] private ExpeditionChallengeDataEvent challengeDataEvent;
    [SerializeField] private UpgradeItemDatabase upgradeItemDatabase;
    
    /// <summary>
    /// Level-wide lists of item ids, counted by matching entries: _LevelInventoryItemUsed holds
    /// crests already spent on chests, and _LevelInventoryItemCollection holds items picked up this
    /// level, which HasInventory adds to the HUB count.
    /// </summary>
    [SerializeField] private IntCollection _LevelInventoryItemUsed;
    [SerializeField] private IntCollection _LevelInventoryItemCollection;
    [SerializeField] private GameObject[] collectableToSpawn;
    [SerializeField] private GameObject[] fallackCollectablesToSpawn;
    [SerializeField] private bool possibleEmpty;
    [SerializeField] private Transform spawnPivot;
    
    [SerializeField] public string _ActionText;
    [SerializeField] public string _ActionHintText;
    [SerializeField] public int _RequiredPlayerLevel;
    [SerializeField] public int _DedicatedCrisisLevel;
    [SerializeField] public bool _hasGearCheck;
    [SerializeField] public bool _hasInventoryCheck;
    [SerializeField] private StringGameEvent OnActionTriggered;
    [SerializeField] private UnityEvent onAwake;
    [SerializeField] private UnityEvent onChestTrigger;
    [SerializeField] private UnityEvent onFoundInSave;
    [SerializeField] private UnityEvent onCollectedFromSave;
    [SerializeField] private UnityEvent onCollectedCheck;
    [SerializeField] private StringGameEvent onItemConsumed;

    private bool isSpawned;
    private bool isInRange;

    /// <summary>
    /// Set only while LoadFromString replays a saved opening through Interact, so the range and
    /// already-opened test is bypassed for that call.
    /// </summary>
    private bool fromSave;
    /// <summary>
    /// Set when a saved chest is restored as opened, so TriggerChallengeEvent does not report the
    /// same item collection a second time.
    /// </summary>
    private bool isChallengeEventTriggered;
    public bool WasInteracted { get; set; }
    public bool WasCollected { get; set; }
    public string ActionText { get; set; }
    public int RequiredPlayerLevel { get; set; }

    private GameObject spawnedCollectable;

    /// <summary>
    /// The chest's single save record. LoadFromString replaces it with the matching object from the
    /// loaded list, so later writes land in that entry.
    /// </summary>
    private LootChestObjectSaveData saveData;

    public void Awake()
    {
        ActionText = _ActionText;
        RequiredPlayerLevel = _RequiredPlayerLevel;
        // Creating saveData in Awake gives it a value before Start, LoadFromString and the
        // collectable callback write into it.
        saveData = new LootChestObjectSaveData();
        saveData.wasInteracted = WasInteracted;
        saveData.wasRandomized = false;
        saveData.isSpawned = false;
        onAwake?.Invoke();
    }

    private void Start()
    {
        InitSaveID();
    }

    /// <summary>
    /// Copies the scene object's save ID into saveData. It runs from Start and again at the head of
    /// LoadFromString, because that ID is what matches this chest to its saved entry.
    /// </summary>
    private void InitSaveID()
    {
        var saveIdComponent = GetComponent<SaveIDComponent>();
        if (saveIdComponent != null)
            saveData.saveID = saveIdComponent.saveID;
            
    }

    public void Interact()
    {
        // The chest opens only when the player is in range and it is still unopened, or when a
        // saved opening is replayed. The gear and inventory checks below still apply in the replay
        // case.
        if ((isInRange && !WasInteracted) || fromSave)
        {
            var craftConsumedItemId = ItemID.None;
            if (_hasGearCheck)
            {
                if (!HasGear())
                {
                    //failed gear check
                    return;
                }
            }
            
            if (_hasInventoryCheck)
            {
                if (!HasInventory())
                {
                    //failed hasInventoryCheck
                    return;
                }

                // Crests are consumed: each opening adds the crest id to the used list, which
                // HasInventory subtracts from the owned count the next time.
                if (_gearID == ItemID.MoonCrest || _gearID == ItemID.SunCrest || _gearID == ItemID.StarCrest)
                {
                    _LevelInventoryItemUsed.Add((int)_gearID, true);
                    craftConsumedItemId = _gearID;
                }
            }
            
            onChestTrigger?.Invoke();
            WasInteracted = true;
            saveData.wasInteracted = true;
            // onItemConsumed is raised only for a spent crest, and only when the database has an
            // entry with a non-empty localized name.
            if (craftConsumedItemId != ItemID.None)
            {
                ItemInfo itemInfo = upgradeItemDatabase.GetItemInfo(craftConsumedItemId);
                if (itemInfo != null)
                {
                    string localizedItemName = itemInfo.GetLocalizedItemName();
                    if (!string.IsNullOrEmpty(localizedItemName))
                    {
                        onItemConsumed?.Raise(localizedItemName);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Spawned collectables start with their sphere collider off. This turns the collider on with a
    /// radius of 1.1 so the item can be picked up, and it does nothing for an empty chest.
    /// </summary>
    public void MarkCollectableAsPossibleToCollect()
    {
        if (spawnedCollectable != null)
        {
            spawnedCollectable.GetComponent<SphereCollider>().radius = 1.1f;
            spawnedCollectable.GetComponent<SphereCollider>().enabled = true;
        }
    }

    /// <summary>
    /// Returns false for a chest that is already open; otherwise returns whether the HUB reports
    /// _gearID as an active item.
    /// </summary>
    public bool HasGear()
    {
        if (WasInteracted)
        {
            return false;
        }
        return HUBController.HasItemActive(_gearID);
    }
    
    /// <summary>
    /// Adds the HUB inventory count of _gearID to its count in the level's temporary list.
    /// Non-crest items pass with any positive total, while crests must outnumber those already
    /// used. Example: 2 crests in the HUB plus 1 picked up this level make 3, and with 3 already
    /// used the check fails. Always false once the chest is open.
    /// </summary>
    public bool HasInventory()
    {
        if (!WasInteracted)
        {
            var count = HUBController.GetItemInInventoryAmount(_gearID)+GetAmmountInTemporaryInventory(_gearID);
            
            if (count > 0)
            {
                if (_gearID == ItemID.MoonCrest ||  _gearID == ItemID.SunCrest || _gearID == ItemID.StarCrest)
                {
                    var usedAmount = GetUsedItemAmount(_gearID);
                    if (count > usedAmount)
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
        }

        return false;
    }

    public BaseSaveData GetSaveData()
    {
        return saveData;
    }

    /// <summary>
    /// Indices of the rolled prefab in collectableToSpawn and fallackCollectablesToSpawn. The
    /// reload path treats a fallback index of -1 as a main-list spawn.
    /// </summary>
    private int mainRandomizedIndex = -1;
    private int fallbackRandomizedIndex = -1;
    
    /// <summary>
    /// Called by the save system with the level data. It hides the chest when it is gated out;
    /// otherwise it rolls new contents when there is no level save, or restores this chest's entry
    /// found by saveID.
    /// </summary>
    public void LoadFromString(GameData data)
    {
        InitSaveID();
        // The chest is hidden when player level plus one is below the requirement. At level 3, a
        // requirement of 5 hides it (4 < 5), while a requirement of 4 shows it.
        if (_hubDataVariable.Value.GetPlayerLevel() + 1 < RequiredPlayerLevel)
        {
            gameObject.SetActive(false);
            return;
        }
        // A chest with TierType.Default shows in every tier.
        if (_levelTierType.Value != tierType && tierType != TierType.Default)
        {
            gameObject.SetActive(false);
            return;
        }
        
        if (data?.levelSaveData == null)
        {
            if (_hubDataVariable.Value != null)
            {
                saveData.isSpawned = isSpawned = false;
                saveData.wasRandomized = true;
                gameObject.SetActive(true);
                // Integer Random.Range excludes its upper bound, so the roll is 0 to 99. A spawn
                // chance of 30 therefore succeeds for 30 of the 100 values.
                var myRandomVal = Random.Range(0, 100);
                
                // The spawn chance depends on difficulty, the HUB luck level and the chest's item.
                int spawnChanceRandomization = AlgorithmsHolder.GetLootChestRandomSpawnVal(_difficultyLevelVariable.Value,_hubDataVariable.Value.luckLevel, _gearID);

                if (myRandomVal < spawnChanceRandomization && collectableToSpawn != null && collectableToSpawn.Length > 0)
                {
                    var rndIndex = Random.Range(0, collectableToSpawn.Length);
                    var collectable = collectableToSpawn[rndIndex];
                    spawnedCollectable = Instantiate(collectable, spawnPivot.gameObject.transform);
                    // The collider stays off until MarkCollectableAsPossibleToCollect turns it on.
                    // Collecting the item now calls SetCollectedState, so the pickup reaches
                    // saveData.
                    spawnedCollectable.GetComponent<SphereCollider>().enabled = false;
                    spawnedCollectable.GetComponent<Collectable>().OverrideOnCollectEvent(()=>SetCollectedState(true));
                    
                    // Places the instance exactly on spawnPivot, which is its parent.
                    spawnedCollectable.transform.localPosition = Vector3.zero;
                    saveData.isSpawned = isSpawned = true;
                    saveData.fallbackRandomizedIndex = fallbackRandomizedIndex = -1;
                    saveData.mainRandomizedIndex = fallbackRandomizedIndex = rndIndex;
                }
                else
                {
                    // When possibleEmpty is set, a failed roll leaves the chest empty and isSpawned
                    // false, so a reload spawns nothing either.
                    if (fallackCollectablesToSpawn != null && fallackCollectablesToSpawn.Length > 0 && !possibleEmpty)
                    {
                        var rndInd = Random.Range(0, fallackCollectablesToSpawn.Length);
                        var collectable = fallackCollectablesToSpawn[rndInd];
                        spawnedCollectable = Instantiate(collectable, spawnPivot.gameObject.transform);
                        spawnedCollectable.GetComponent<SphereCollider>().enabled = false;
                        spawnedCollectable.GetComponent<Collectable>().OverrideOnCollectEvent(()=>SetCollectedState(true));
                        spawnedCollectable.transform.localPosition = Vector3.zero;
                        saveData.isSpawned = isSpawned = true;
                        saveData.fallbackRandomizedIndex = fallbackRandomizedIndex = rndInd;
                    }
                }
            }
        }
        else
        {
            // Saved data exists, so the loop looks for the entry whose saveID matches. It stops at
            // the first match, whatever that entry's type.
            if (data?.levelSaveData?.levelObjects != null)
            {
                if (data.levelSaveData?.levelObjects.Count > 0)
                {
                    foreach (var item in data.levelSaveData.levelObjects)
                    {
                        if (item.saveID == saveData.saveID)
                        {
                            if (item is LootChestObjectSaveData)
                            {
                                // Adopting the saved object itself means later SetIsInRange,
                                // SetCollectedState and Interact calls update that same entry.
                                saveData = (LootChestObjectSaveData)item;
                                isInRange = saveData.isInRange;
                                isSpawned = saveData.isSpawned;
                                fallbackRandomizedIndex = saveData.fallbackRandomizedIndex;
                                mainRandomizedIndex = saveData.mainRandomizedIndex;
                                // A saved opening is replayed through Interact with fromSave set.
                                // isChallengeEventTriggered is set first, so the challenge is not
                                // counted again.
                                if (saveData.wasInteracted)
                                {
                                    fromSave = true;
                                    isChallengeEventTriggered = true;
                                    Interact();
                                    fromSave = false;
                                    // WasInteracted is copied from the save after Interact,
                                    // because Interact returns early without setting it when a
                                    // gear or inventory check fails.
                                    WasInteracted = saveData.wasInteracted;
                                    onFoundInSave?.Invoke();
                                }

                                // A collected item is not rebuilt; otherwise the stored index
                                // recreates the same prefab that was rolled.
                                if (saveData.wasCollected)
                                {
                                    onCollectedFromSave?.Invoke();
                                }
                                else
                                {
                                    if (isSpawned)
                                    {
                                        
                                        if (fallbackRandomizedIndex == -1 )
                                        {
                                            if (collectableToSpawn.Length>0)
                                            {
                                                // An index at or past the array length spawns
                                                // nothing.
                                                if (mainRandomizedIndex < collectableToSpawn.Length)
                                                {
                                                    var collectable = collectableToSpawn[mainRandomizedIndex];
                                                    spawnedCollectable = Instantiate(collectable, spawnPivot.gameObject.transform);

                                                    // For an opened chest the collider stays enabled, so
                                                    // the restored collectable can be picked up at once.
                                                    if(!WasInteracted)
                                                    {
                                                        spawnedCollectable.GetComponent<SphereCollider>().enabled = false;
                                                    }
                                                    
                                                    spawnedCollectable.GetComponent<Collectable>().OverrideOnCollectEvent(()=>SetCollectedState(true));
                                                    spawnedCollectable.transform.localPosition = Vector3.zero;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (fallackCollectablesToSpawn != null && fallackCollectablesToSpawn.Length > 0)
                                            {
                                                if (fallbackRandomizedIndex < fallackCollectablesToSpawn.Length)
                                                {
                                                    var collectable = fallackCollectablesToSpawn[fallbackRandomizedIndex];
                                                    spawnedCollectable = Instantiate(collectable, spawnPivot.gameObject.transform);
                                                    if(!WasInteracted)
                                                    {
                                                        spawnedCollectable.GetComponent<SphereCollider>().enabled = false;
                                                    }
                                                    spawnedCollectable.GetComponent<Collectable>().OverrideOnCollectEvent(()=>SetCollectedState(true));
                                                    spawnedCollectable.transform.localPosition = Vector3.zero;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reports one ItemCollecting challenge step, tagged with the chest's item id. This happens
    /// only after the chest is opened, and at most once per chest.
    /// </summary>
    public void TriggerChallengeEvent()
    {
        if (WasInteracted)
        {
            if (!isChallengeEventTriggered)
            {
                var data = new ExpeditionChallengeData();
                data.ChallengeType = ExpeditionChallengeType.ItemCollecting;
                data.Amount = 1;
                data.Tag = (int)_gearID;
                challengeDataEvent?.Raise(data);
                isChallengeEventTriggered = true;
            }
        }
    }

    /// <summary>
    /// Range is also written to saveData, so LoadFromString restores it with the chest.
    /// </summary>
    public void SetIsInRange(bool inRange)
    {
        saveData.isInRange = isInRange = inRange;
    }

    public bool IsInRange()
    {
        return isInRange;
    }

    /// <summary>
    /// Called through the spawned collectable's overridden collect event as well as directly.
    /// </summary>
    public void SetCollectedState(bool isCollectedState)
    {
        WasCollected = saveData.wasCollected = isCollectedState;
    }

    /// <summary>
    /// Lets the chest open again, subject once more to the range check in Interact.
    /// </summary>
    public void ResetInteracted()
    {
        WasInteracted = false;
        saveData.wasInteracted = false;
    }

    /// <summary>
    /// Counts entries equal to itemId; both sides are compared as ints, matching the enum to the
    /// collection's stored ints. GetUsedItemAmount below counts the used list the same way.
    /// </summary>
    private int GetAmmountInTemporaryInventory(ItemID itemId)
    {
        int amount = 0;
        for (int i = 0; i < _LevelInventoryItemCollection.List.Count; i++)
        {
            if ((int)_LevelInventoryItemCollection.List[i]==(int)itemId)
                amount++;
        }

        return amount;
    }
    
    private int GetUsedItemAmount(ItemID itemId)
    {
        int amount = 0;
        for (int i = 0; i < _LevelInventoryItemUsed.List.Count; i++)
        {
            if ((int)_LevelInventoryItemUsed.List[i]==(int)itemId)
                amount++;
        }

        return amount;
    }
    
    /// <summary>
    /// Saved state of one chest. A fallbackRandomizedIndex of -1 marks a main-list spawn, and
    /// wasRandomized is set when the contents were rolled fresh.
    /// </summary>
    [System.Serializable]
    public class LootChestObjectSaveData : BaseSaveData
    {
        [SerializeField] public bool isSpawned;
        [SerializeField] public int fallbackRandomizedIndex;
        [SerializeField] public int mainRandomizedIndex;
        [SerializeField] public bool wasRandomized;
        [SerializeField] public bool wasInteracted;
        [SerializeField] public bool wasCollected;
        [SerializeField] public bool isInRange;
    }
}
