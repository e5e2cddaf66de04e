/*
 * Holds one save snapshot that is turned into and out of JSON. The outer object carries the app
 * and save version, an intruder-mode flag, an optional per-level snapshot and the hub progress
 * record. The long constructor builds the level snapshot from live runtime values and copies each
 * input list into fresh lists. Loader later reads the snapshot back into scene variables.
 * GameDataEvent carries a finished GameData, or null when there is no save, to its listeners.
 */
using System.Collections.Generic;
using ScriptableObjectArchitecture;
using UnityEngine;

[System.Serializable]
public class GameData {
    [SerializeField] public string appVersion;
    [SerializeField] public int saveVersion;
    /// <summary>
    /// Player and world state inside one level. When it is null, Loader starts the level from hub
    /// values instead of restoring a position.
    /// </summary>
    [System.Serializable] public class LevelSaveData {
        [SerializeField] public string levelName;
        [SerializeField] public int difficultyLevel;
        [SerializeField] public int playerHealth;
        [SerializeField] public int time;
        /// <summary>
        /// Filled from each ISaveLoadObject's GetSaveData in list order. Loader deserializes it
        /// with TypeNameHandling.All, so each entry comes back as the concrete subclass it was
        /// saved as.
        /// </summary>
        [SerializeField] public List<BaseSaveData> levelObjects;
        [SerializeField] public List<int> itemCollected;
        [SerializeField] public List<int> inventoryItemCollected;
        [SerializeField] public List<int> inventoryItemUsed;
        [SerializeField] public List<WeaponSaveData> weaponCollection;
        /// <summary>
        /// Only the tag and progress of each challenge are kept. Loader looks the tag up again in
        /// its challenge database.
        /// </summary>
        [SerializeField] public List<ChallengeSaveData> challenges;

        [SerializeField] public int selectedWeapon;
        [SerializeField] public Vector3 playerPositon;
        [SerializeField] public Vector4 playerRotation;
        [SerializeField] public Vector4 enviroCamRotation;
        [SerializeField] public bool isFlashLight;
        [SerializeField] public bool isCrouching;
        [SerializeField] public int stamina;
        [SerializeField] public int currentRoomIndex;
        [SerializeField] public int footKickStamina;
        [SerializeField] public int air;
        [SerializeField] public int levelTimer;
        [SerializeField] public int levelPoints;
    }

    /// <summary>
    /// Progress kept across levels: upgrade levels, unlock lists, equipped item IDs and per-level
    /// results.
    /// </summary>
    [System.Serializable] public class HubSaveData {

        [System.Serializable]
        public class FinishedLevelInfo {
            public string key;
            public int killCounter;
            public int secretCounter;
            public int totalPoints;
            public int waveCounter;
            public int finishCounter;
            /// <summary>
            /// Starts at int.MaxValue rather than 0, so an entry that has no recorded time holds
            /// the largest possible int.
            /// </summary>
            public int levelTimer = int.MaxValue;
        }

        [System.Serializable]
        public class BestiaryInfo {
            /// <summary>
            /// Field name kept exactly as spelled. Renaming it would change the serialized key, and
            /// existing saves would no longer fill it.
            /// </summary>
            public EnemyInfo.DinoTag dinoTage;
            public int killCounter;
        }


        [SerializeField] public int vitalityLevel;
        [SerializeField] public int healingLevel;
        [SerializeField] public int enduranceLevel;
        [SerializeField] public int paleontologyLevel;
        [SerializeField] public int luckLevel;
        [SerializeField] public int hubVisitCounter;
        [SerializeField] public int crisisLevel;
        [SerializeField] public int activeWeaponID;
        [SerializeField] public int collectedPoints;
        [SerializeField] public int selectedEpisodeUI;

        /// <summary>
        /// The lists start empty rather than null, so callers such as Loader can run Contains or
        /// Add on a freshly created HubSaveData.
        /// </summary>
        [SerializeField] public List<string> unlockedRooms = new List<string>();
        [SerializeField] public List<string> unlockedPDAs = new List<string>();
        [SerializeField] public List<BestiaryInfo> unlockedBestiary = new List<BestiaryInfo>();
        [SerializeField] public List<string> unlockedWeapons = new List<string>();
        [SerializeField] public List<DIALOGUE_ID> dialoguesCompleted = new List<DIALOGUE_ID>();
        [SerializeField] public List<ItemID> unlockedItems = new List<ItemID>();
        [SerializeField] public List<VHS_Type> foundVHS = new List<VHS_Type>();
        [SerializeField] public List<WeaponSaveData> collectedWeapons = new List<WeaponSaveData>();
        [SerializeField] public List<FinishedLevelInfo> finishedLevelInfos = new List<FinishedLevelInfo>();


        [SerializeField] public ItemID selectedArmorID;
        [SerializeField] public ItemID selectedAttackID;
        [SerializeField] public ItemID selectedBoostID;
        [SerializeField] public ItemID selectedSpecialID;

        /// <summary>
        /// Does a linear scan with ordinal string equality and returns the first match. Later
        /// duplicates are never reached. Returns null if the list is null or empty or nothing
        /// matches. A null key matches an entry whose key is null.
        /// </summary>
        public FinishedLevelInfo GetLevelInfoSaveData(string key) {
            if (finishedLevelInfos != null && finishedLevelInfos.Count > 0) {
                for (int i = 0; i < finishedLevelInfos.Count; i++) {
                    if (string.Equals(key, finishedLevelInfos[i].key)) {
                        return finishedLevelInfos[i];
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// Falls back to 0 when no entry exists, so callers need no null check. For example, a key
        /// that is missing from finishedLevelInfos gives 0.
        /// </summary>
        public int GetLevelFinishCounter(string key) {
            var levelData = GetLevelInfoSaveData(key);
            return levelData != null ? levelData.finishCounter : 0;
        }

        /// <summary>
        /// Sums the five upgrade levels. For example, vitality 2, endurance 1, healing 0,
        /// paleontology 3 and luck 1 give 7.
        /// </summary>
        public int GetPlayerLevel() {
            return vitalityLevel + enduranceLevel + healingLevel + paleontologyLevel + luckLevel;
        }
        public int GetCrisisLevel() {
            return crisisLevel;
        }
    }

    [SerializeField] public bool intruderMode;
    [SerializeField] public LevelSaveData levelSaveData;
    [SerializeField] public HubSaveData hubSaveData;

    /// <summary>
    /// Leaves levelSaveData and hubSaveData null. Loader treats a null levelSaveData as a save with
    /// no level in progress.
    /// </summary>
    public GameData() { }
    /// <summary>
    /// Builds a save from live state. The primitive values are set directly. Each list is copied
    /// element by element into new lists, so later changes to the caller's lists do not reach the
    /// snapshot.
    /// </summary>
    public GameData(int playerHealth, string levelName, int difficultyLevel, int time,
       int currentRoomIndex,
       List<ISaveLoadObject> saveLoadObjects, List<int> saveItemCollected, List<int> saveLevelInventoryItemCollected, List<int> saveLevelInventoryItemUsed, List<WeaponSaveData> saveWeaponCollection, int selectedWeapon, Vector3 playerPosition,
       Vector4 playerRotation, Vector4 enviroCamRotation, bool isFlashLight, bool isCrouching,
       int stamina, int footKickStamina, int air, int levelTimer, int levelPoints, string appVersion, int saveVersion, bool intruderMode,
       HubSaveData hubSaveData,
       List<ExpeditionChallengeInfoHolder> challenges) {
        this.appVersion = appVersion;
        this.saveVersion = saveVersion;
        this.intruderMode = intruderMode;

        // All six lists are created empty here, before any copying. A null or empty input
        // therefore still leaves an empty list, not null, in the snapshot.
        levelSaveData = new LevelSaveData() {
            playerHealth = playerHealth,
            difficultyLevel = difficultyLevel,
            levelName = levelName,
            time = time,
            selectedWeapon = selectedWeapon,
            currentRoomIndex = currentRoomIndex,
            isFlashLight = isFlashLight,
            isCrouching = isCrouching,
            playerPositon = playerPosition,
            playerRotation = playerRotation,
            enviroCamRotation = enviroCamRotation,
            stamina = stamina,
            footKickStamina = footKickStamina,
            air = air,
            levelTimer = levelTimer,
            levelPoints = levelPoints,
            levelObjects = new List<BaseSaveData>(),
            itemCollected = new List<int>(),
            inventoryItemCollected = new List<int>(),
            inventoryItemUsed = new List<int>(),
            weaponCollection = new List<WeaponSaveData>(),
            challenges = new List<ChallengeSaveData>(),
        };



        // Stored as given, not copied. The save and the caller share one HubSaveData object.
        this.hubSaveData = hubSaveData;

        // GetSaveData is called on each object in order, and the order of levelObjects follows the
        // input.
        if (saveLoadObjects != null && saveLoadObjects.Count > 0) {
            foreach (ISaveLoadObject saveObject in saveLoadObjects) {
                levelSaveData.levelObjects.Add(saveObject.GetSaveData());
            }
        }

        if (saveItemCollected != null && saveItemCollected.Count > 0) {
            foreach (int collectionItem in saveItemCollected) {
                levelSaveData.itemCollected.Add(collectionItem);
            }
        }
        if (saveLevelInventoryItemCollected != null && saveLevelInventoryItemCollected.Count > 0) {
            foreach (int collectionItem in saveLevelInventoryItemCollected) {
                levelSaveData.inventoryItemCollected.Add(collectionItem);
            }
        }
        if (saveLevelInventoryItemUsed != null && saveLevelInventoryItemUsed.Count > 0) {
            foreach (int collectionItem in saveLevelInventoryItemUsed) {
                levelSaveData.inventoryItemUsed.Add(collectionItem);
            }
        }
        if (saveWeaponCollection != null && saveWeaponCollection.Count > 0) {
            foreach (WeaponSaveData collectionItem in saveWeaponCollection) {
                levelSaveData.weaponCollection.Add(collectionItem);
            }
        }
        if (challenges != null && challenges.Count > 0) {
            foreach (ExpeditionChallengeInfoHolder collectionItem in challenges) {
                // Turns each runtime holder into a small record of tag and progress, so the
                // challenge info object itself is not written into the save.
                levelSaveData.challenges.Add(new ChallengeSaveData() { tag = collectionItem._Info.Tag, progress = collectionItem._Progress });
            }
        }
    }
}

/// <summary>
/// ScriptableObject asset event whose payload is a GameData. Loader raises it after loading, or
/// with null when there is no save.
/// </summary>
[CreateAssetMenu(fileName = "GameDataEvent.asset", menuName = "Game Events/Game Data Event", order = 121)]
public class GameDataEvent : GameEventBase<GameData> { }
