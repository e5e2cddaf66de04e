/*
 * Swaps the level's LOD distance settings in and out through one event. ChangeOn sends this
 * object's own list, and ChangeOff sends the list taken from the current level at Start, which
 * restores it.
 */
using System.Collections.Generic;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;

public class LOD_ChangeArea : MonoBehaviour
{
    [SerializeField]public List<LevelController.DistSettings> distSettings;
    [SerializeField] public DistSettingsListUnityEvent onDistSettingsLODOverrride;
    public LevelInfoVariable currentLevel;
    /// <summary>
    /// Stays null if no level is set at Start, and ChangeOff then invokes the event with null.
    /// </summary>
    private List<LevelController.DistSettings> cachedDistToOverride;

    public void Start()
    {
        if (currentLevel.Value != null)
        {
            cachedDistToOverride = currentLevel.Value.distSettingsToOverride;
        }
    }

    public void ChangeOn()
    {
        onDistSettingsLODOverrride?.Invoke(distSettings);
    }

    public void ChangeOff()
    {
        onDistSettingsLODOverrride?.Invoke(cachedDistToOverride);
    }
}
