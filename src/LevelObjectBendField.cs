/*
 * Saves and restores a list of bendable grass objects as a single save entry. GetSaveData collects
 * each grass object's data in list order under this object's saveID. LoadFromString finds the
 * entry with a matching saveID and hands the items back to the grass objects by index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelObjectBendField : MonoBehaviour, ISaveLoadObject
{
    [Serializable]
    public class BendFieldSaveData : BaseSaveData
    {
        [SerializeField] public List<LevelObjectBendGrass.BendGrassSaveData> bendItem;
    }

    [SerializeField] private List<LevelObjectBendGrass> bendList;
    private BendFieldSaveData saveData;

    private void Awake()
    {
        saveData = new BendFieldSaveData();
    }

    private void Start()
    {
        InitSaveID();
    }

    /// <summary>
    /// If no SaveIDComponent is present, the ID keeps whatever value it already had.
    /// </summary>
    private void InitSaveID()
    {
        SaveIDComponent s = GetComponent<SaveIDComponent>();
        if (s != null)
        {
            saveData.saveID = s.saveID;
        }
    }

    public BaseSaveData GetSaveData()
    {
        // Building a new list on each call stops items from piling up across repeated saves.
        saveData.bendItem = new List<LevelObjectBendGrass.BendGrassSaveData>();
        if (bendList != null && bendList.Count > 0)
        {
            for (int i = 0; i < bendList.Count; i++)
            {
                // Items that are not BendGrassSaveData are skipped. Every later item then moves
                // down one index, so it will load into an earlier grass object.
                var data = bendList[i].GetSaveData() as LevelObjectBendGrass.BendGrassSaveData;
                if (data != null)
                {
                    saveData.bendItem.Add(data);
                }
            }
        }


        return saveData;
    }

    public void LoadFromString(GameData data)
    {
        // Setting the ID here makes matching work even if loading runs before Start.
        InitSaveID();


        if (data?.levelSaveData?.levelObjects != null)
        {
            if (data.levelSaveData?.levelObjects.Count > 0)
            {
                foreach (var save in data.levelSaveData.levelObjects)
                {
                    if (save.saveID == saveData.saveID)
                    {
                        // The cast throws if an entry with the same ID is of another save type.
                        saveData = (BendFieldSaveData)save;

                        if (saveData.bendItem != null && saveData.bendItem.Count > 0 && bendList != null && bendList.Count > 0)
                        {
                            for (int i = 0; i < bendList.Count; i++)
                            {
                                // Extra grass objects beyond the saved count keep their current
                                // state.
                                if (i < saveData.bendItem.Count)
                                {
                                    bendList[i].LoadFromString(saveData.bendItem[i]);
                                }
                            }
                        }

                        // Only the first entry with a matching ID is applied.
                        return;
                    }
                }
            }
        }
    }
}
