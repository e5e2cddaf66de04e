/*
 * Fills the wave-results popup text through UnityEvents. For wave levels it also merges this run
 * into the hub's saved per-level records and sends a level-end analytics event. Set runs from
 * Start, raises the display events, then finds or creates the FinishedLevelInfo entry for the
 * level name. It keeps the higher kills, waves and points and the lower time, and increments the
 * finish count. The run's points are added to the hub total once per component instance. The first
 * recorded time for each level is stored under an FBPP key and sent with the event, and any
 * exception while gathering or sending is caught and logged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Diagnostics;
using ScriptableObjectArchitecture;
using TalnoDex.Scripts;
using static GameData;
public class WaveInfoPopupSetter : MonoBehaviour
{
    [SerializeField]
    private DifficultyLevelVariable currentDifficulityLevel = null;
    [SerializeField]
    private WeaponSpaceManagerVariable weaponSpaceManagerVariable = null;
    [SerializeField]
    private HUBDataVariable hubData = null;
    [SerializeField]
    private IntVariable _KillCounter = null;
    [SerializeField]
    private IntVariable _LevelTimer = null;
    [SerializeField]
    private IntVariable _CurrentWaveNumber = null;
    [SerializeField]
    private IntVariable _TotalPoints = null;
    [SerializeField]
    private LevelInfoVariable _levelIndo = null;
    [Space]
    [SerializeField]
    private StringUnityEvent onKillTextSet = null;
    [SerializeField]
    private StringUnityEvent onCurrentWaveNumberSet = null;
    [SerializeField]
    private StringUnityEvent onLevelTimerSet = null;
    [SerializeField]
    private StringUnityEvent onPointsTextSet = null;
    [Space]
    [SerializeField]
    private UnityEvent onSet = null;

    /// <summary>
    /// Guards the addition to hubData's collectedPoints, so calling Set more than once on this
    /// instance adds the run's points only once.
    /// </summary>
    private bool pointsIncremented = false;

    void Start()
    {
        this.Set();
    }

    public void Set()
    {
        // onSet is raised before any text events, so listeners can prepare the popup before values
        // arrive.
        onSet?.Invoke();
        onKillTextSet?.Invoke(_KillCounter.Value.ToString());
        var stringBuilder = new System.Text.StringBuilder();
        // Writes the level timer into the builder using the Timer helper's minute-based format.
        Timer.AppendFormattedTimeToStringBuilderMinutes(
            _LevelTimer.Value,
            stringBuilder
        );
        // Scores below 1000 are padded to four digits, so 42 shows as "+0042"; scores of 1000 or
        // more are shown as they are.
        if(_TotalPoints.Value<1000){
            onPointsTextSet?.Invoke("+"+_TotalPoints.Value.ToString("0000"));
        }else{
            onPointsTextSet?.Invoke("+"+_TotalPoints.Value.ToString());
        }
        
        onLevelTimerSet?.Invoke(stringBuilder.ToString());
        // The wave counter is zero-based, so it is shown plus one; for example, 0 displays as "1".
        onCurrentWaveNumberSet?.Invoke((_CurrentWaveNumber.Value+1).ToString());


        if(_levelIndo.Value.levelType == LevelType.Wave)
        {
            string _levelName = _levelIndo.Value.levelName;
            // Looks up the saved entry by level name. If none exists, an entry keyed by that name
            // is appended, creating the list first if needed, and the lookup runs again.
            HubSaveData.FinishedLevelInfo _levelInfo = hubData.Value.GetLevelInfoSaveData(_levelName);
            if(_levelInfo == null)
            {
                if(hubData.Value.finishedLevelInfos == null)
                {
                    hubData.Value.finishedLevelInfos = new List<HubSaveData.FinishedLevelInfo>();
                }
                hubData.Value.finishedLevelInfos.Add(new HubSaveData.FinishedLevelInfo(){key = _levelName});
                _levelInfo = hubData.Value.GetLevelInfoSaveData(_levelName);
            }
            // Each comparison uses >=, so a tie rewrites the same value and a better run replaces
            // the record.
            if(_KillCounter.Value >= _levelInfo.killCounter)
            {
                _levelInfo.killCounter = _KillCounter.Value;
            }
            if(_CurrentWaveNumber.Value >= _levelInfo.waveCounter)
            {
                _levelInfo.waveCounter = _CurrentWaveNumber.Value;
            }
            if(_TotalPoints.Value >= _levelInfo.totalPoints)
            {
                _levelInfo.totalPoints = _TotalPoints.Value;
            }
            // For the timer, lower is better, so the saved time is replaced only by an equal or
            // shorter run.
            if(_LevelTimer.Value <= _levelInfo.levelTimer)
            {
                _levelInfo.levelTimer = _LevelTimer.Value;
            }
            // Unlike collectedPoints, this counter increases on every call to Set.
            _levelInfo.finishCounter++;
            if(!pointsIncremented)
            {
                hubData.Value.collectedPoints += _TotalPoints.Value;
                pointsIncremented = true;
            }
            // Only the first finishing time per level name is stored; later runs leave the key
            // unchanged.
            if(!FBPP.HasKey(_levelName+"_levelTimerFirstTime"))
            {
                FBPP.SetInt(_levelName+"_levelTimerFirstTime", _LevelTimer.Value);
            }
            try {
                int primaryAmmo = 0;
                int secondaryAmmo = 0;
                int rightMeleeAmmo = 0;
                int leftMeleeAmmo = 0;
                int lightArmorAmmo = 0;
                int heavyArmorAmmo = 0;
                int primaryType = 0;
                int secondaryType = 0;
                int rightMeleeType = 0;
                int leftMeleeType = 0;
                int lightArmorType = 0;
                int heavyArmorType = 0;
                int levelTimerFirstTime = FBPP.GetInt(_levelName+"_levelTimerFirstTime", 0);
                // If there is no weapon manager or it has no weapons, every ammo and mode value
                // stays 0 in the event.
                if(weaponSpaceManagerVariable.Value != null)
                {
                    if(weaponSpaceManagerVariable.Value.GetAllWeapons() != null)
                    {
                        // Slots 1 to 6 are read in the order primary, secondary, right melee, left
                        // melee, light armor and heavy armor, matching the variable names.
                        primaryAmmo = WeaponSystems.GetWeaponAmmo(weaponSpaceManagerVariable, 1);
                        secondaryAmmo = WeaponSystems.GetWeaponAmmo(weaponSpaceManagerVariable, 2);
                        rightMeleeAmmo = WeaponSystems.GetWeaponAmmo(weaponSpaceManagerVariable, 3);
                        leftMeleeAmmo = WeaponSystems.GetWeaponAmmo(weaponSpaceManagerVariable, 4);
                        lightArmorAmmo = WeaponSystems.GetWeaponAmmo(weaponSpaceManagerVariable, 5);
                        heavyArmorAmmo = WeaponSystems.GetWeaponAmmo(weaponSpaceManagerVariable, 6);
                        primaryType = WeaponSystems.GetWeaponMode(weaponSpaceManagerVariable, 1);
                        secondaryType = WeaponSystems.GetWeaponMode(weaponSpaceManagerVariable, 2);
                        rightMeleeType = WeaponSystems.GetWeaponMode(weaponSpaceManagerVariable, 3);
                        leftMeleeType = WeaponSystems.GetWeaponMode(weaponSpaceManagerVariable, 4);
                        lightArmorType = WeaponSystems.GetWeaponMode(weaponSpaceManagerVariable, 5);
                        heavyArmorType = WeaponSystems.GetWeaponMode(weaponSpaceManagerVariable, 6);
                    }
                }
                Analytics.SendLevelEndWithChallengesGameEvent(_levelName, 
                    currentDifficulityLevel.Value.ToString(),
                    levelTimerFirstTime, 
                    _LevelTimer.Value, 
                    0,
                    0,
                    _TotalPoints,
                    primaryAmmo,
                    secondaryAmmo,
                    rightMeleeAmmo,
                    leftMeleeAmmo,
                    lightArmorAmmo,
                    heavyArmorAmmo,
                    primaryType,
                    secondaryType,
                    rightMeleeType,
                    leftMeleeType,
                    lightArmorType,
                    heavyArmorType,
                    _CurrentWaveNumber.Value,
                    -1,
                    -1
                );
                UnityEngine.Debug.LogError("FINISHED ["+_levelIndo.Value.levelName+"]");
            }
            catch (Exception exc) {
                UnityEngine.Debug.LogError("Can't collect level end data");
            }
        }

    }
}
