/*
 * Sends gameplay telemetry to Unity Analytics. Start, on a scene object, initializes Unity
 * Services and starts data collection when the serialized flag allows it. The static Send methods
 * each copy their arguments into a named CustomEvent and pass it to RecordEvent, which records and
 * flushes at once. Every Send method first checks the global service state and returns silently
 * unless it is Initialized, so events raised before initialization finishes, or after it fails,
 * are dropped rather than queued. Failures during setup or recording are logged instead of thrown.
 */
using System;
using Unity.Services.Analytics;
using Unity.Services.Core;
using UnityEngine;

public class Analytics : MonoBehaviour
{
    /// <summary>
    /// Inspector toggle: when false, Start returns before initializing, so this component leaves
    /// services uninitialized and every Send method returns early unless services are initialized
    /// elsewhere.
    /// </summary>
    [SerializeField]
    private bool isEnabled = true;

    /// <summary>
    /// Unity calls Start without awaiting it, so initialization finishes on later frames, and Send
    /// calls made in between hit the state guard and are dropped. Because the method is async void,
    /// the try/catch below is the only place its exceptions are handled.
    /// </summary>
    async void Start()
    {
        if (!isEnabled){
            return;
        }
        try
        {
            await UnityServices.InitializeAsync();
            // The await orders this after initialization, so it only runs once InitializeAsync has
            // completed without throwing.
            AnalyticsService.Instance.StartDataCollection();
        }
        catch (Exception e)
        {
            // Only the message is logged, with no retry, so analytics stays off for the rest of
            // the session.
            Debug.LogError("Can't setup unity analytics: " + e.Message);
        }
    }

    /// <summary>
    /// Each argument is stored under a key spelled exactly like its parameter, and the analytics
    /// dashboard matches these key strings, so renaming a key changes the recorded data.
    /// </summary>
    public static void SendLevelEndWithChallengesGameEvent(
        string levelName,
        string levelDifficulty,
        int levelFirstFinishTime,
        int levelFinishTime,
        int levelSecretsFound,
        int levelMemoFound,
        int totalLevelPoints,
        int pistolAmmoLeft,
        int shotgunAmmoLeft,
        int submachineAmmoLeft,
        int crossbowAmmoLeft,
        int laserAmmoLeft,
        int grenadeLeft,
        int pistolMode,
        int shotgunMode,
        int submachineMode,
        int crossbowMode,
        int laserMode,
        int grenadeMode,
        int waveNumber,
        int completedChallenges,
        int challengesTier
    ){
        // Covers the not-yet-initialized, initializing and failed states alike; in all of them the
        // event is discarded without a log.
        if (UnityServices.State != ServicesInitializationState.Initialized){
            return;
        }

        var levelEndWithChallengesEvent = new CustomEvent("levelEndWithChallengesEvent");
        levelEndWithChallengesEvent.Add("levelName", levelName);
        levelEndWithChallengesEvent.Add("levelDifficulty", levelDifficulty);
        levelEndWithChallengesEvent.Add("levelFinishTime", levelFinishTime);
        levelEndWithChallengesEvent.Add("levelFirstFinishTime", levelFirstFinishTime);
        levelEndWithChallengesEvent.Add("levelSecretsFound", levelSecretsFound);
        levelEndWithChallengesEvent.Add("levelMemoFound", levelMemoFound);
        levelEndWithChallengesEvent.Add("totalLevelPoints", totalLevelPoints);
        levelEndWithChallengesEvent.Add("pistolAmmoLeft", pistolAmmoLeft);
        levelEndWithChallengesEvent.Add("shotgunAmmoLeft", shotgunAmmoLeft);
        levelEndWithChallengesEvent.Add("submachineAmmoLeft", submachineAmmoLeft);
        levelEndWithChallengesEvent.Add("crossbowAmmoLeft", crossbowAmmoLeft);
        levelEndWithChallengesEvent.Add("laserAmmoLeft", laserAmmoLeft);
        levelEndWithChallengesEvent.Add("grenadeLeft", grenadeLeft);
        levelEndWithChallengesEvent.Add("pistolMode", pistolMode);
        levelEndWithChallengesEvent.Add("shotgunMode", shotgunMode);
        levelEndWithChallengesEvent.Add("submachineMode", submachineMode);
        levelEndWithChallengesEvent.Add("crossbowMode", crossbowMode);
        levelEndWithChallengesEvent.Add("laserMode", laserMode);
        levelEndWithChallengesEvent.Add("grenadeMode", grenadeMode);
        levelEndWithChallengesEvent.Add("waveNumber", waveNumber);
        levelEndWithChallengesEvent.Add("completedChallenges", completedChallenges);
        levelEndWithChallengesEvent.Add("challengesTier", challengesTier);

        RecordEvent(levelEndWithChallengesEvent);
    }

    /// <summary>
    /// Same weapon ammo and mode keys as the level-end event, plus the killer name and the death
    /// position.
    /// </summary>
    public static void SendPlayerDeadGameEvent(
        string levelName,
        string levelDifficulty,
        string playerKilledBy,
        int pistolAmmoLeft,
        int shotgunAmmoLeft,
        int submachineAmmoLeft,
        int crossbowAmmoLeft,
        int laserAmmoLeft,
        int grenadeLeft,
        int pistolMode,
        int shotgunMode,
        int submachineMode,
        int crossbowMode,
        int laserMode,
        int grenadeMode,
        Vector3 position
    ){
        // Discards the event silently unless initialization has completed.
        if (UnityServices.State != ServicesInitializationState.Initialized){
            return;
        }

        var playerDeadEvent = new CustomEvent("playerDeadEvent");
        playerDeadEvent.Add("levelName", levelName);
        playerDeadEvent.Add("levelDifficulty", levelDifficulty);
        playerDeadEvent.Add("playerKilledBy", playerKilledBy);
        playerDeadEvent.Add("pistolAmmoLeft", pistolAmmoLeft);
        playerDeadEvent.Add("shotgunAmmoLeft", shotgunAmmoLeft);
        playerDeadEvent.Add("submachineAmmoLeft", submachineAmmoLeft);
        playerDeadEvent.Add("crossbowAmmoLeft", crossbowAmmoLeft);
        playerDeadEvent.Add("laserAmmoLeft", laserAmmoLeft);
        playerDeadEvent.Add("grenadeLeft", grenadeLeft);
        playerDeadEvent.Add("pistolMode", pistolMode);
        playerDeadEvent.Add("shotgunMode", shotgunMode);
        playerDeadEvent.Add("submachineMode", submachineMode);
        playerDeadEvent.Add("crossbowMode", crossbowMode);
        playerDeadEvent.Add("laserMode", laserMode);
        playerDeadEvent.Add("grenadeMode", grenadeMode);
        // The Vector3 is split into three float parameters, one per axis, under separate keys.
        playerDeadEvent.Add("playerDeadPosX", position.x);
        playerDeadEvent.Add("playerDeadPosY", position.y);
        playerDeadEvent.Add("playerDeadPosZ", position.z);

        RecordEvent(playerDeadEvent);
    }

    public static void SendPlayerEarlyAccessFinishedGameEvent(
        int totalFirstTimes,
        int totalFastestTimes
    ){
        // Discards the event silently unless initialization has completed.
        if (UnityServices.State != ServicesInitializationState.Initialized){
            return;
        }

        // Event and key names carry an earlyAccess1 prefix that the C# parameter names do not, so
        // the recorded keys are set only by these strings.
        var earlyAccess1FinishedEvent = new CustomEvent("earlyAccess1FinishedEvent");
        earlyAccess1FinishedEvent.Add("earlyAccess1_totalFirstTimes", totalFirstTimes);
        earlyAccess1FinishedEvent.Add("earlyAccess1_totalFastestTimes", totalFastestTimes);
        RecordEvent(earlyAccess1FinishedEvent);
    }

    public static void SendCharacterUpgradeGameEvent(
        int characterLevel,
        int paleontologyLevel,
        int enduranceLevel,
        int healingLevel,
        int vitalityLevel,
        int luckLevel,
        int characterPointLeft,
        int completedE1M1_counter,
        int completedE1M2_counter,
        int completedE1M3_counter,
        int completedE1M4_counter,
        int completedE1M5_counter,
        int completedE1M6_counter,
        int completedE1M7_counter,
        int completedE1M8_counter,
        int completedEndless1_counter
    ){
        // Discards the event silently unless initialization has completed.
        if (UnityServices.State != ServicesInitializationState.Initialized){
            return;
        }

        // One counter parameter per map is stored under the same name; adding a map means adding
        // both a parameter and a key here.
        var characterUpgrade1_Event = new CustomEvent("characterUpgrade1_Event");
        characterUpgrade1_Event.Add("characterLevel", characterLevel);
        characterUpgrade1_Event.Add("paleontologyLevel", paleontologyLevel);
        characterUpgrade1_Event.Add("enduranceLevel", enduranceLevel);
        characterUpgrade1_Event.Add("healingLevel", healingLevel);
        characterUpgrade1_Event.Add("vitalityLevel", vitalityLevel);
        characterUpgrade1_Event.Add("luckLevel", luckLevel);
        characterUpgrade1_Event.Add("characterPointLeft", characterPointLeft);
        characterUpgrade1_Event.Add("completedE1M1_counter", completedE1M1_counter);
        characterUpgrade1_Event.Add("completedE1M2_counter", completedE1M2_counter);
        characterUpgrade1_Event.Add("completedE1M3_counter", completedE1M3_counter);
        characterUpgrade1_Event.Add("completedE1M4_counter", completedE1M4_counter);
        characterUpgrade1_Event.Add("completedE1M5_counter", completedE1M5_counter);
        characterUpgrade1_Event.Add("completedE1M6_counter", completedE1M6_counter);
        characterUpgrade1_Event.Add("completedE1M7_counter", completedE1M7_counter);
        characterUpgrade1_Event.Add("completedE1M8_counter", completedE1M8_counter);
        characterUpgrade1_Event.Add("completedEndless1_counter", completedEndless1_counter);

        RecordEvent(characterUpgrade1_Event);
    }
    // Save Corrupted issue
    public static void SendSaveCorruptedGameEvent(
        GameData save
    ){
        // Checked before serializing, so no JSON work is done when the event would be dropped
        // anyway.
        if (UnityServices.State != ServicesInitializationState.Initialized){
            return;
        };

        // TypeNameHandling.All writes a $type entry for serialized objects, so the payload shows
        // their concrete types. ReferenceLoopHandling.Ignore skips a member that refers back to an
        // object already being written, instead of throwing on the loop.
        var settings = new Newtonsoft.Json.JsonSerializerSettings 
        { 
            TypeNameHandling = Newtonsoft.Json.TypeNameHandling.All, 
            ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore
        };
        // The whole save becomes a single string parameter. This call sits outside RecordEvent's
        // try, so a serialization exception propagates to the caller.
        var serializeObject = Newtonsoft.Json.JsonConvert.SerializeObject(save, settings);

        var saveCorruptedEvent = new CustomEvent("saveCorrupted");
        saveCorruptedEvent.Add("saveData", serializeObject);
        RecordEvent(saveCorruptedEvent);
    }

    /// <summary>
    /// Shared sink for all Send methods. Flush runs after each record, so every event is sent
    /// immediately rather than waiting for the service's own batching.
    /// </summary>
    private static void RecordEvent(Unity.Services.Analytics.Event e){
        try
        {
            AnalyticsService.Instance.RecordEvent(e);
            AnalyticsService.Instance.Flush();
        }
        catch (Exception ex)
        {
            // Recording errors are logged and swallowed, so a failed send never interrupts the
            // gameplay code that raised it.
            Debug.LogError("Can't recordEvent: " + ex.Message);
        }
    }
}
