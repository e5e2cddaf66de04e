/*
 * Tracks whether an elevator is on for one CollectionType, firing ON or OFF events when a matching
 * type reaches CheckOn or CheckOff. GetSaveData copies _isOn into a record tagged with the
 * SaveIDComponent's ID, and LoadFromString restores it from the GameData record with that ID.
 */
using System;
using static TalnoDex.Scripts.Collectable;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class LevelObjectElevator : MonoBehaviour, ISaveLoadObject
{
    [SerializeField] private CollectionType _collectionType;

    [Header("Event")] [SerializeField] UnityEvent onElevatorTrigger_ON;
    [SerializeField] UnityEvent onElevatorTrigger_OFF;

    private LevelObjectElevatorSaveData saveData;

    [SerializeField] public bool _isOn;

    public void Awake()
    {
        saveData = new LevelObjectElevatorSaveData();
    }

    void Start()
    {
        InitSaveID();
    }

    /// <summary>
    /// Other types are ignored. A match fires the event even if _isOn already had that value.
    /// </summary>
    public void CheckOn(CollectionType type)
    {
        if (type == _collectionType)
        {
            _isOn = true;
            onElevatorTrigger_ON?.Invoke();
        }
    }

    public void CheckOff(CollectionType type)
    {
        if (type == _collectionType)
        {
            _isOn = false;
            onElevatorTrigger_OFF?.Invoke();
        }
    }

    void InitSaveID()
    {
        SaveIDComponent idComponent = GetComponent<SaveIDComponent>();
        if (idComponent != null)
        {
            saveData.saveID = idComponent.saveID;
        }
    }

    /// <summary>
    /// wasInteracted is refreshed from _isOn on every call.
    /// </summary>
    public BaseSaveData GetSaveData()
    {
        this.saveData.wasInteracted = _isOn;
        return this.saveData;
    }

    public void LoadFromString(GameData data)
    {
        // Fills saveID before the comparison below, whether or not Start has already run.
        InitSaveID();

        if (data?.levelSaveData?.levelObjects != null)
        {
            if (data.levelSaveData?.levelObjects.Count > 0)
            {
                foreach (BaseSaveData savedData in data.levelSaveData?.levelObjects)
                {
                    if (savedData.saveID == saveData.saveID)
                    {
                        this.saveData = (LevelObjectElevatorSaveData)savedData;
                        // Only the ON event is replayed; a record saved as off fires nothing.
                        _isOn = this.saveData.wasInteracted;
                        if (_isOn)
                        {
                            onElevatorTrigger_ON?.Invoke();
                        }
                        return;
                    }
                }
            }
        }
    }

    [Serializable]
    public class LevelObjectElevatorSaveData : BaseSaveData
    {
        [SerializeField] public bool wasInteracted;
    }
}
