/*
 * Records whether a one-time encounter has happened and replays it from a save. OnTrigger fires
 * onTriggered once and sets isFullfiled in the same record that GetSaveData returns.
 * LoadFromString finds the GameData record sharing the SaveIDComponent's ID, adopts it, and fires
 * onFoundInSave if it was fulfilled.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class LevelObjectEventEncounter : MonoBehaviour, ISaveLoadObject
{
    private LevelObjectEventEncounterSaveData saveData = null;

    [SerializeField] UnityEvent onFoundInSave;
    [SerializeField] UnityEvent onTriggered;
    
    private void Awake()
    {
        saveData = new LevelObjectEventEncounterSaveData()
        {
            isFullfiled = false
        };
    }

    void Start()
    {
        InitSaveID();
    }

    void InitSaveID()
    {
        SaveIDComponent idComponent = GetComponent<SaveIDComponent>();
        if (idComponent != null)
        {
            saveData.saveID = idComponent.saveID;
        }
    }

    public BaseSaveData GetSaveData()
    {
        return saveData;
    }

    public void LoadFromString(GameData data)
    {
        // Fills saveID before the comparison below, whether or not Start has already run.
        InitSaveID();

        if (data?.levelSaveData?.levelObjects != null)
        {
            if (data.levelSaveData?.levelObjects.Count > 0)
            {
                int loadIdIndex = -1;
                foreach (BaseSaveData savedData in data.levelSaveData?.levelObjects)
                {
                    loadIdIndex++;
                    if (savedData.saveID == saveData.saveID)
                    {
                        this.saveData = (LevelObjectEventEncounterSaveData) savedData;
                        if (saveData.isFullfiled)
                        {
                            onFoundInSave?.Invoke();
                        }

                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// This overload only fires onFoundInSave; it does not replace saveData, so a later OnTrigger
    /// still checks the current record.
    /// </summary>
    public void LoadFromString(LevelObjectEventEncounterSaveData data)
    {
        InitSaveID();

        if (data != null)
        { 
            if (data.isFullfiled)
            {
                onFoundInSave?.Invoke();
            }
        
        }
       
    }
    
    public void OnTrigger()
    {
        // After the first call, or after loading a fulfilled record, further calls do nothing.
        if (saveData.isFullfiled == false)
        {
            Debug.LogError(name + " OnTriggered");
            onTriggered?.Invoke();
            saveData.isFullfiled = true;
        }
    }
}

[Serializable]
public class LevelObjectEventEncounterSaveData : BaseSaveData
{
    /// <summary>
    /// Set by OnTrigger; false for a new record.
    /// </summary>
    [SerializeField] public bool isFullfiled;
}
