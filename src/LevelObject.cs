/*
 * Stores one "fulfilled" flag per placed object so the object can be restored from a save. Loading
 * looks up the object's record by saveID. A fulfilled record raises onFoundInSave, while an
 * unfulfilled or missing record registers any Collectable on the object for hints.
 * SetFullfiledState updates the live record that GetSaveData hands back for saving.
 */
using UnityEngine;
using UnityEngine.Events;
using TalnoDex.Scripts;

public class LevelObject : MonoBehaviour,ISaveLoadObject
{    
    LevelObjectSaveData saveData;
    [SerializeField] UnityEvent onFoundInSave;

    private void Awake()
    {
        saveData = new LevelObjectSaveData()
        {
            isFullfiled = false,            
        };
    }

    private void Start()
    {
        InitSaveID();
    }

    void InitSaveID()
    {
        SaveIDComponent c = GetComponent<SaveIDComponent>();
        if (c != null)
        {
            saveData.saveID = c.saveID;
        }
    }

    public BaseSaveData GetSaveData()
    {
        return saveData;
    }

    public void LoadFromString(GameData data)
    {
        InitSaveID();
        // Fetched before the lookup because it is needed both when a record is found unfulfilled
        // and when no record matches.
        Collectable col = GetComponent<Collectable>();        
  
        if (data?.levelSaveData?.levelObjects != null)
        {
            if (data.levelSaveData?.levelObjects.Count > 0)
            {
                int i = -1;
                foreach (BaseSaveData rec in data.levelSaveData.levelObjects)
                {
                    i++;
                    if (rec.saveID == saveData.saveID)
                    {
                        // Adopts the loaded instance as the live record, so later
                        // SetFullfiledState calls write into the game data's record.
                        saveData = (LevelObjectSaveData)rec;
                        if (saveData.isFullfiled)
                        {                                                    
                            onFoundInSave?.Invoke();
                        }
                        else
                        {
                            if(col!=null)
                                col.AddToHintList();
                        }
                        return;
                    }
                }
            }
        }
        // Reached only when no record matched, so an object with no save entry is also added to
        // the hint list.
        col?.AddToHintList();
    }

    /// <summary>
    /// Unlike the GameData overload, this one copies the flag into the existing record and never
    /// adds to the hint list. A null argument leaves the state unchanged.
    /// </summary>
    public void LoadFromString(LevelObjectSaveData data)
    {
        InitSaveID();
        if (data != null)
        {
            saveData.isFullfiled = data.isFullfiled;
            if (data.isFullfiled)
            {
                onFoundInSave?.Invoke();
            }
        }
    }

    public void SetFullfiledState(bool state)
    {
        saveData.isFullfiled = state;
    }
}

[System.Serializable]
public class LevelObjectSaveData : BaseSaveData
{
    [SerializeField] public bool isFullfiled;    
}
