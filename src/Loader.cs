/*
 * Restores game state when a scene starts. It reads a JSON string from a shared variable and
 * pushes each saved value into ScriptableObject variables and collections. Start clears the
 * runtime collections and then calls LoadGame. LoadGame takes one of three paths: a save with a
 * level snapshot, a save without one, or no save at all. The first two paths end in
 * StarLevelWithSaveData, which raises the loaded event and turns an InvalidCastException into a
 * version-aware corrupted-save event. The no-save path raises the event with null.
 */
using System.Collections.Generic;
using ScriptableObjectArchitecture;
using UnityEngine;
using Newtonsoft.Json;
using UnityEngine.Serialization;
using static TalnoDex.Scripts.Collectable;
using UnityEngine.Events;

public class Loader : MonoBehaviour
{
    /// <summary>
    /// Serialized GameData as JSON. A null or empty value means there is no save to load.
    /// </summary>
    [BackgroundColorELVARO(0, 0, 1)][SerializeField] private StringVariable playerSaveData;
    [SerializeField] private GameDataEvent m_OnGameLoaded; 

    [SerializeField] private IntCollection _ItemCollection;
    [SerializeField] private IntCollection _LevelInventoryItemCollection;
    [SerializeField] private IntCollection _LevelInventoryItemUsed;
    [SerializeField] private WeaponSaveDataCollection _weaponCollection;
    [SerializeField] private BoolReference m_IsGameLoaded;
    [SerializeField] private IntVariable m_PlayerHealth;
    [SerializeField] private BoolVariable m_forcePlayerHealth;
    [SerializeField] private CollectionTypeEvent _ItemCollectionEvent;
    [SerializeField] private BoolVariable m_IsFlashLight;
    [SerializeField] private BoolVariable m_IsCrouching;
    [SerializeField] private Vector3Variable m_PlayerPosition;
    [SerializeField] private Vector4Variable m_PlayerRotation;
    [SerializeField] private Vector4Variable m_EnviroCamRotation;
    [SerializeField] private IntVariable m_KillCounter;
    [SerializeField] private IntVariable m_SecretCounter;
    [SerializeField] private IntVariable m_CurrentRoomIndex;
    [SerializeField] private FloatVariable m_Stamina;
    [SerializeField] private FloatVariable m_FootKickStamina;
    [SerializeField] private FloatVariable m_Air;
    [SerializeField] private IntVariable m_LevelTimer;
    [SerializeField] private IntVariable m_TotalLevelPoints;
    [SerializeField] private HUBDataVariable m_HubSaveDataVariable;
    [SerializeField] private ExpeditionChallengeCollection m_ChallengeCollection;
    [SerializeField] private LevelInfoVariable currentLevelInfo;
    [SerializeField] private ChallengesDatabase m_ChallengeDatabase;
    [SerializeField] private BoolVariable m_IntruderMode;

    [BackgroundColorELVARO]
    [SerializeField] private bool loadOnStart = true;

    [SerializeField] private UnityEvent onLoadFinished;
    [SerializeField] private UnityEvent onSaveCorrupted;
    [SerializeField] private UnityEvent onOldSaveNotSupported;


    /// <summary>
    /// Kept after deserialization so StarLevelWithSaveData can raise it and report its versions.
    /// </summary>
    private GameData m_GameData;

    private void Awake() {
        m_IsGameLoaded.Value = false;
    }

    private void Start() {
        // Resets the time scale to 1 before anything else runs in this scene.
        Time.timeScale = 1;
        // The collections are cleared before loading because LoadGame only appends to them.
        // Without this, entries left from a previous scene would mix with the restored ones.
        _ItemCollection.List.Clear();
        _LevelInventoryItemCollection.List.Clear();
        _LevelInventoryItemUsed.List.Clear();
        _weaponCollection.List.Clear();

        // Invoked before LoadGame runs, not after it.
        onLoadFinished?.Invoke();

        if (loadOnStart)
            LoadGame();
    }

    public void LoadGame() {
        if (!string.IsNullOrEmpty(playerSaveData.Value)) {


            // TypeNameHandling.All reads the type names stored in the JSON so subclasses come back
            // as their own types. The names are resolved through SaveDataSerializationBinder.
            JsonSerializerSettings serSetting = new JsonSerializerSettings() {
                TypeNameHandling = TypeNameHandling.All,
                SerializationBinder = new SaveDataSerializationBinder(),
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            };

            m_GameData = JsonConvert.DeserializeObject<GameData>(playerSaveData.Value, serSetting);
            // Applied on every path that has a save, before the check for a level snapshot.
            m_IntruderMode.Value = m_GameData.intruderMode;

            if (m_GameData.levelSaveData != null) {

                m_PlayerHealth.Value = m_GameData.levelSaveData.playerHealth;
                // Flags the health value to be applied as saved.
                m_forcePlayerHealth.Value = true;

                if (m_GameData.levelSaveData.itemCollected != null && m_GameData.levelSaveData.itemCollected.Count > 0) {
                    foreach (int index in m_GameData.levelSaveData.itemCollected) {
                        // A CollectionType event is raised only for indices the enum defines.
                        // Every index is still added to _ItemCollection. For example, an undefined
                        // index is stored silently, with no event.
                        if (System.Enum.IsDefined(typeof(CollectionType), index)) {
                            CollectionType type = (CollectionType)index;
                            _ItemCollectionEvent?.Raise(type);
                        }
                        _ItemCollection.List.Add(index);
                    }
                }
                if (m_GameData.levelSaveData.inventoryItemCollected != null && m_GameData.levelSaveData.inventoryItemCollected.Count > 0) {
                    foreach (int index in m_GameData.levelSaveData.inventoryItemCollected) {
                        _LevelInventoryItemCollection.List.Add(index);
                    }
                }
                if (m_GameData.levelSaveData.inventoryItemUsed != null && m_GameData.levelSaveData.inventoryItemUsed.Count > 0) {
                    foreach (int index in m_GameData.levelSaveData.inventoryItemUsed) {
                        _LevelInventoryItemUsed.List.Add(index);
                    }
                }

                if (m_GameData.levelSaveData.weaponCollection != null && m_GameData.levelSaveData.weaponCollection.Count > 0) {
                    foreach (WeaponSaveData collectionItem in m_GameData.levelSaveData.weaponCollection) {
                        _weaponCollection.List.Add(collectionItem);
                    }
                }

                // Cleared before refilling, so restored challenges replace any that are already
                // present.
                m_ChallengeCollection.List.Clear();
                if (m_GameData.levelSaveData.challenges != null && m_GameData.levelSaveData.challenges.Count > 0) {
                    foreach (ChallengeSaveData challenge in m_GameData.levelSaveData.challenges) {
                        // Tags that the database cannot resolve are dropped, so a saved challenge
                        // whose info no longer exists does not come back.
                        var info = m_ChallengeDatabase.GetChallengeInfoWithTag(challenge.tag);
                        if (info != null) {
                            m_ChallengeCollection.List.Add(new ExpeditionChallengeInfoHolder() { _Info = info, _Progress = challenge.progress });
                        }
                    }
                }


                m_PlayerPosition.Value = m_GameData.levelSaveData.playerPositon;
                m_PlayerRotation.Value = m_GameData.levelSaveData.playerRotation;
                m_EnviroCamRotation.Value = m_GameData.levelSaveData.enviroCamRotation;
                m_IsFlashLight.Value = m_GameData.levelSaveData.isFlashLight;
                m_IsCrouching.Value = m_GameData.levelSaveData.isCrouching;
                m_LevelTimer.Value = m_GameData.levelSaveData.levelTimer;
                m_CurrentRoomIndex.Value = m_GameData.levelSaveData.currentRoomIndex;

                // Kill and secret counters are not part of the level snapshot and always restart
                // at 0.
                m_KillCounter.Value = 0;
                m_SecretCounter.Value = 0;

                // The snapshot stores these as ints, and they are widened into float variables.
                m_Stamina.Value = m_GameData.levelSaveData.stamina; 
                m_FootKickStamina.Value = m_GameData.levelSaveData.footKickStamina;
                m_Air.Value = m_GameData.levelSaveData.air;

                m_TotalLevelPoints.Value = m_GameData.levelSaveData.levelPoints;
                // Replaces the hub variable with the saved hub data, as given.
                m_HubSaveDataVariable.Value = m_GameData.hubSaveData;
                StarLevelWithSaveData();
            }
            else {
                // Save without a level snapshot: existing hub data is kept when present, otherwise
                // a fresh empty HubSaveData is made.
                if (m_HubSaveDataVariable.Value == null)
                    m_HubSaveDataVariable.Value = new GameData.HubSaveData();

                // One endurance value from the hub's endurance level fills stamina, foot-kick
                // stamina and air alike.
                int enduranceValue = AlgorithmsHolder.GetPlayerEnduranceValue(m_HubSaveDataVariable.Value.enduranceLevel);
                m_forcePlayerHealth.Value = true;
                m_IsCrouching.Value = false;
                m_Stamina.Value = enduranceValue;
                m_FootKickStamina.Value = enduranceValue;
                m_Air.Value = enduranceValue;
                m_KillCounter.Value = 0;
                m_SecretCounter.Value = 0;
                m_LevelTimer.Value = 0;
                m_TotalLevelPoints.Value = 0;
                m_CurrentRoomIndex.Value = 0;

                // Makes sure the Flashlight item is unlocked, adding it only once.
                if (!m_HubSaveDataVariable.Value.unlockedItems.Contains(ItemID.Flashlight))
                    m_HubSaveDataVariable.Value.unlockedItems.Add(ItemID.Flashlight);
                //flashlight
                if (currentLevelInfo.Value != null) {
                    // The flashlight is switched off unless the current level forces it on. When
                    // it is forced on, m_IsFlashLight keeps whatever value it already had.
                    if (!currentLevelInfo.Value.forceFlashlightEnabled) {
                        m_IsFlashLight.Value = false;
                    }
                }
                else
                    m_IsFlashLight.Value = false;
                
                // Raises m_GameData here even though its levelSaveData is null.
                StarLevelWithSaveData();
            }

        }
        else {
            // No save at all: same hub-based reset as above, but the flashlight is always off.
            if (m_HubSaveDataVariable.Value == null)
                m_HubSaveDataVariable.Value = new GameData.HubSaveData();

            int enduranceValue = AlgorithmsHolder.GetPlayerEnduranceValue(m_HubSaveDataVariable.Value.enduranceLevel);
            // Normalizes a null save string to empty.
            playerSaveData.Value = string.Empty;

            m_forcePlayerHealth.Value = true;
            m_IsFlashLight.Value = false;
            m_IsCrouching.Value = false;
            m_Stamina.Value = enduranceValue;
            m_FootKickStamina.Value = enduranceValue;
            m_Air.Value = enduranceValue;
            m_KillCounter.Value = 0;
            m_SecretCounter.Value = 0;
            m_LevelTimer.Value = 0;
            m_TotalLevelPoints.Value = 0;
            m_CurrentRoomIndex.Value = 0;

            if (!m_HubSaveDataVariable.Value.unlockedItems.Contains(ItemID.Flashlight))
                m_HubSaveDataVariable.Value.unlockedItems.Add(ItemID.Flashlight);


            // Listeners receive null on this path and must handle a missing GameData.
            m_OnGameLoaded?.Raise(null);
        }
    }

    /// <summary>
    /// Wraps the raise so an InvalidCastException is caught here. Other exception types are not
    /// caught and propagate.
    /// </summary>
    private void StarLevelWithSaveData() {
        try {
            m_OnGameLoaded?.Raise(m_GameData);
            Debug.Log($"SAVE LOADED [Created on AppVer: {m_GameData.appVersion} , SaveVer: {m_GameData.saveVersion}]");

        } catch ( System.InvalidCastException err ) {
            if (m_GameData != null) {

                // A save version that differs from the current constant is reported as an
                // unsupported old save. A matching version is reported as corrupted.
                if (m_GameData.saveVersion != ELVARO_Constants.SaveVersion) {
                    Debug.LogError($"OLD SAVE IS CORRUPTED [ SaveAppVer: {m_GameData.appVersion}, SaveVer: {m_GameData.saveVersion}, Curren App Ver: {Application.version}, Curren Save Ver: {ELVARO_Constants.SaveVersion}] : {err.Message} , {err.StackTrace}");
                    onOldSaveNotSupported?.Invoke();
                } else {
                    Debug.LogError($"SAVE IS CORRUPTED [ SaveAppVer: {m_GameData.appVersion}, SaveVer: {m_GameData.saveVersion}, Curren App Ver: {Application.version}, Curren Save Ver: {ELVARO_Constants.SaveVersion}] : {err.Message} , {err.StackTrace}");
                    onSaveCorrupted?.Invoke();
                }

                // The analytics call is guarded on its own, so a failure while reporting only logs
                // and does not hide the event that was already invoked.
                try {
                    Analytics.SendSaveCorruptedGameEvent(m_GameData);

                } catch( System.Exception) {
                    Debug.LogError("Can't collect corrupted data");
                }
            } else {
                Debug.LogError("Can't collect corrupted data");
            }
        }
    }


}
