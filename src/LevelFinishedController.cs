/*
 * Moves the game between levels by writing the shared current-level variable and firing
 * onLevelFinished for listeners to load it. LevelFinished asks the episodes database for the level
 * after the current one. When there is one, it caches weapon data, refills the expedition
 * challenge list with randomized default-tier challenges, and stores the returned index as the
 * selected episode. When there is none, it fires the early access or game finished event and sets
 * ENABLE_ENDLESS_MODE to an empty string. ForceLevelLoad, PlayLevelFromHUB and PlayHub reach the
 * same event from a named level, the hub selection or the hub level, and each path sets the
 * move-to-next-level flag.
 */
using System.Collections.Generic;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;
using TalnoDex.Scripts;

public class LevelFinishedController : MonoBehaviour
{
    [BackgroundColorELVARO(0, 0, 1, 1)] [SerializeField]
    private LevelInfoVariable _CurrentLevel;

    [SerializeField] private LevelInfoVariable _HUBSelectedLevel;
    [SerializeField] private ExpeditionChallengeCollection _challengeCollections;

    [BackgroundColorELVARO(0, 0, 1, 1)] [SerializeField] private EpisodesDatabase _EpisodesDatabase;

    [SerializeField] private HUBDataVariable _hubDataVariable;

    [SerializeField] private BoolVariable _IsMoveToNextLevel;
    [SerializeField] private LevelInfo _HubLevel;

    [SerializeField] private WeaponSystems _weaponSystems;

    [BackgroundColorELVARO] [SerializeField]
    private bool isEarlyAccess = true;

    [BackgroundColorELVARO] [SerializeField]
    private UnityEvent onLevelFinished;

    [BackgroundColorELVARO] [SerializeField]
    private bool isControllerEnabled = true;

    [SerializeField] private UnityEvent onGameFinished;
    [SerializeField] private UnityEvent onEarlyAccessFinished;

    public void LevelFinished()
    {
        // With the controller disabled through SetEnableState, no level changes and no event
        // fires, yet the flag at the end is still set to true.
        if (isControllerEnabled)
        {
            var index = 0;
            var obj = _EpisodesDatabase.GetNextLevel(_CurrentLevel.Value, out index);

            if (obj != null)
            {
                // The current level is written before the challenges are drawn, because
                // GetRandomizedChallenges is called on the new value.
                _CurrentLevel.Value = obj;
                _weaponSystems?.CacheTransfromWeaponData();
                // Clearing before the refill keeps challenges from the previous level from
                // carrying over.
                _challengeCollections?.List?.Clear();

                if (_challengeCollections != null)
                {
                    var data = _CurrentLevel.Value.GetRandomizedChallenges(_hubDataVariable, TierType.Default);

                    for (var i = 0; i < data.Count; i++)
                        _challengeCollections.List.Add(data[i]);
                }

                if (_hubDataVariable.Value != null) _hubDataVariable.Value.selectedEpisodeUI = index;

                onLevelFinished?.Invoke();
            }
            else
            {
                if (isEarlyAccess)
                    onEarlyAccessFinished?.Invoke();
                else
                    onGameFinished?.Invoke();

                FBPP.SetString("ENABLE_ENDLESS_MODE", string.Empty);
            }
        }

        _IsMoveToNextLevel.Value = true;
    }

    // Método para cambiar directamente al nivel sin validaciones
    public bool ForceLevelLoad(string levelScriptableName)
    {
        // Looks the level up by its asset name and applies it as LevelFinished does, but leaves
        // the selected episode index untouched. When the name is not found, it returns false and
        // changes nothing.
        var level = _EpisodesDatabase.GetLevelByScriptableName(levelScriptableName);

        if (level != null)
        {
            _CurrentLevel.Value = level;
            _weaponSystems?.CacheTransfromWeaponData();
            _challengeCollections?.List?.Clear();

            if (_challengeCollections != null)
            {
                var data = _CurrentLevel.Value.GetRandomizedChallenges(_hubDataVariable, TierType.Default);

                for (var i = 0; i < data.Count; i++)
                    _challengeCollections.List.Add(data[i]);
            }

            onLevelFinished?.Invoke();
            _IsMoveToNextLevel.Value = true;

            return true;
        }

        return false;
    }

    private void OnDisable()
    {
    }

    public void PlayLevelFromHUB()
    {
        // Starts the level chosen in the hub and counts one more hub visit; nothing happens when
        // no level is selected. The challenge list is not refilled on this path.
        if (_HUBSelectedLevel.Value != null)
        {
            _IsMoveToNextLevel.Value = true;
            _CurrentLevel.Value = _HUBSelectedLevel.Value;
            _weaponSystems?.CacheTransfromWeaponData();
            _hubDataVariable.Value.hubVisitCounter++;

            onLevelFinished?.Invoke();
        }
    }

    public void PlayHub()
    {
        // Returns to the assigned hub level without counting a visit or touching the challenge
        // list.
        if (_HubLevel != null)
        {
            _IsMoveToNextLevel.Value = true;
            _CurrentLevel.Value = _HubLevel;
            _weaponSystems?.CacheTransfromWeaponData();
            onLevelFinished?.Invoke();
        }
    }

    public void SetEnableState(bool state)
    {
        isControllerEnabled = state;
    }
}
