/*
 * Drives an object through a cycle of visual phases, each a DotweenAnimationManager, and saves
 * which phase is shown. Awake starts at the configured phase and plays it. LoadFromString finds
 * the saved entry by saveID and replays its phase. SetNextPhase advances with wraparound and
 * writes the new phase into saveData. Interact, InitSaveID and the save hooks are virtual, so
 * subclasses can change them.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class LevelObjectMultiStateElement : MonoBehaviour, ISaveLoadObject, IObjectInteractable
{
    [SerializeField] public string _ActionText;
    [SerializeField] public string _ActionHintText;
    [SerializeField] public int _RequiredPlayerLevel;
    [SerializeField] public  int _CurrentPhase;
    [SerializeField] public  DotweenAnimationManager[] _Phases;
    [SerializeField] protected UnityEvent onAwake;
    [SerializeField] protected UnityEvent onFoundInSave;

    public bool WasInteracted { get; set; }
    public string ActionText { get; set; }
    public int RequiredPlayerLevel { get; set; }
    public int CurrentPhase { get; set; }
    private bool isInRange;
    
    private LeaverObjectMultiStatelementSaveData saveData;

    public virtual void Awake()
    {
        ActionText = _ActionText;
        CurrentPhase = _CurrentPhase;
        RequiredPlayerLevel = _RequiredPlayerLevel;
        // saveData must exist before SetPhase runs and before InitSaveID writes the save ID into
        // it.
        saveData = new LeaverObjectMultiStatelementSaveData();
        saveData.currentPhase = CurrentPhase;
        
        SetPhase();
        
        onAwake?.Invoke();
    }
    
    private void Start()
    {
        InitSaveID();
    }
    
    protected virtual void InitSaveID()
    {
        var saveIdComponent = GetComponent<SaveIDComponent>();
        if (saveIdComponent != null)
            saveData.saveID = saveIdComponent.saveID;
            
    }

    public virtual BaseSaveData GetSaveData()
    {
        return saveData;
    }

    public virtual void Interact()
    {
        
    }

    public void SetIsInRange(bool inRange)
    {
        isInRange = inRange;
    }

    public bool IsInRange()
    {
        return isInRange;
    }
    
    public virtual void LoadFromString(GameData data)
    {
        InitSaveID();
        if (data?.levelSaveData?.levelObjects != null)
        {
            if (data.levelSaveData?.levelObjects.Count > 0)
            {
                foreach (var item in data.levelSaveData.levelObjects)
                {
                    if (item.saveID == saveData.saveID)
                    {
                        // A matching saveID ends the search even when the type differs, and in
                        // that case the phase set in Awake stays.
                        if (item is LeaverObjectMultiStatelementSaveData)
                        {
                            // Keeping the loaded object as saveData means SetNextPhase writes into
                            // that saved entry.
                            saveData = (LeaverObjectMultiStatelementSaveData)item;
                            
                            CurrentPhase = saveData.currentPhase;
                            SetPhase();
                        }
                        return;
                    }
                }
            }
        }
    }

    public void TriggerChallengeEvent()
    {
        
    }

    /// <summary>
    /// Wraps past the last phase: with 3 phases, phase 2 goes back to 0. saveData is updated before
    /// the animation plays.
    /// </summary>
    public void SetNextPhase()
    {
        CurrentPhase++;
        if (CurrentPhase >= _Phases.Length)
        {
            CurrentPhase = 0;
        }
        
        saveData.currentPhase = CurrentPhase;
        SetPhase();
    }

    public void SetPhase()
    {
        // Indexes _Phases directly, so the array must be non-empty and CurrentPhase must lie
        // within it.
        _Phases[CurrentPhase].PlayAnimation(0.001f);
    }
    
    [System.Serializable]
    public class LeaverObjectMultiStatelementSaveData : BaseSaveData
    {
        [SerializeField] public int currentPhase;
    }
}
