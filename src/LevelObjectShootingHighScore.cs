/*
 * Shows and saves the shooting gallery's high score on a TextMeshPro label. Start writes the
 * shared high-score variable to the label. LoadFromString finds this object's saved entry and
 * raises events for a destroyed state or for a saved record above the variable. It then pushes the
 * saved record into both the variable and the label. CheckScore compares the current run's score
 * with the variable and stores a new record in saveData.
 */
using System;
using ScriptableObjectArchitecture;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class LevelObjectShootingHighScore : MonoBehaviour, ISaveLoadObject {
    [SerializeField] private TextMeshPro textUI;
    [SerializeField] private IntVariable CurrentShootingVariable;
    [SerializeField] private IntVariable ShootingHighScoreVariable;

    private LevelObjectHighScoreSaveData saveData;

    [SerializeField] private UnityEvent onDestroyFoundInSave;
    [SerializeField] private UnityEvent onRecordFoundInSave;
    [SerializeField] private UnityEvent onRecord;
    
    private void Awake() {
        saveData = new LevelObjectHighScoreSaveData();
        saveData.isDestroyed = false;
        saveData.record = 26;
    }
    
    private void Start()
    {
        InitSaveID();
        textUI.text = "HIGH SCORE : "+ShootingHighScoreVariable.Value.ToString();
    }
    
    private void InitSaveID()
    {
        var saveIdComponent = GetComponent<SaveIDComponent>();
        if (saveIdComponent != null)
            saveData.saveID = saveIdComponent.saveID;
            
    }
    
    public BaseSaveData GetSaveData()
    {
        return saveData;
    }

    public void LoadFromString(GameData data)
    {
        InitSaveID();
        if (data?.levelSaveData?.levelObjects != null)
        {
            if (data.levelSaveData?.levelObjects.Count > 0)
            {
                var i = -1;
                foreach (var item in data.levelSaveData.levelObjects)
                {
                    i++;
                    if (item.saveID == saveData.saveID)
                    {
                        // If an entry with a matching saveID has another save type, the cast
                        // throws; the error is written to the console and rethrown.
                        try
                        {
                            saveData = (LevelObjectHighScoreSaveData)item;
                        }
                        catch (Exception e)
                        {
                            Console.WriteLine(e);
                            throw;
                        }
                        if (saveData.isDestroyed)
                        {
                            onDestroyFoundInSave?.Invoke();
                        }

                        // The comparison runs before the assignment below, so this event means the
                        // saved record beats the variable's current value.
                        if (saveData.record > ShootingHighScoreVariable.Value)
                        {
                            onRecordFoundInSave?.Invoke();
                        }
                        
                        ShootingHighScoreVariable.Value = saveData.record;
                        textUI.text = "HIGH SCORE : " + saveData.record.ToString();
                        
                        return;
                    }
                }
            }
        }
    }

    public void SetDestroyState(bool state)
    {
        saveData.isDestroyed = state;
    }

    /// <summary>
    /// Only the label and saveData.record change here; ShootingHighScoreVariable keeps its value
    /// until the next load assigns the record.
    /// </summary>
    public void CheckScore()
    {
        if (CurrentShootingVariable.Value > ShootingHighScoreVariable.Value)
        {
            textUI.text = "HIGH SCORE : "+CurrentShootingVariable.Value.ToString();
            saveData.record = CurrentShootingVariable.Value;
            onRecord?.Invoke();
        }
    }

}

/// <summary>
/// Saved state for the high-score object: whether it is destroyed, and the best score.
/// </summary>
[System.Serializable]
public class LevelObjectHighScoreSaveData : BaseSaveData
{
    [SerializeField] public bool isDestroyed;
    [SerializeField] public int record;
}
