/*
 * Runs a panel puzzle over a list of lights. Interacting from the Menu state swaps the panel to
 * its phase view at phase zero, and each phase marks one light as malfunctioning while the rest
 * work. IncrementPhase advances the phase; passing the last light shows the access-granted view,
 * records the collection entry and marks the panel done. State, phase and a random set of light
 * indices live in one save record that GetSaveData refreshes and LoadFromString replaces,
 * restoring the matching view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;


public class PowerSwitches : MonoBehaviour, IObjectInteractable, ISaveLoadObject
{
    public enum PowerSwitchesState
    {
        Menu,
        InProgress,
        Done,
        Locked,
    }

    [Serializable]
    public class PowerSwitchesSaveData : BaseSaveData
    {
        [SerializeField] public bool isDone;
        [SerializeField] public PowerSwitchesState currentState;
        [SerializeField] public int currentPhase;
        [SerializeField] public List<int> malfunctioningLightsIndexes;
    }

    [SerializeField] public string _ActionText;
    [SerializeField] public string _TutorialAfterStart;
    [SerializeField] private ScriptableObjectArchitecture.IntCollection _ItemCollection;
    [SerializeField] private TalnoDex.Scripts.Collectable.CollectionType _collectionType;
    [SerializeField] private CollectionTypeEvent ItemCollectionEvent;
    [SerializeField] private bool _disableCollectionCheck;
    [SerializeField] private ScriptableObjectArchitecture.DifficultyLevelVariable _difficultyLevelVariable;
    [SerializeField] private TutorialHintDataUnityEvent _OnTutorialDataEventTrigger;
    [SerializeField] private List<PowerSwitchLight> lights;
    [SerializeField] public UnityEvent onClick;
    [SerializeField] public UnityEvent onStart;
    [SerializeField] public UnityEvent onAccessGranted;
    [SerializeField] public UnityEvent onAccessDenied;
    [SerializeField] public BoxCollider currentCollider;
    [SerializeField] public GameObject startPiv;
    [SerializeField] public GameObject phasesPiv;
    [SerializeField] public GameObject accessGrantedPiv;
    [SerializeField] public GameObject powerGridText;

    private bool isInRange;
    /// <summary>
    /// GetSaveData hands out this same instance after refreshing its fields, and LoadFromString
    /// swaps it for the loaded record.
    /// </summary>
    private PowerSwitchesSaveData saveData;
    private PowerSwitchesState CurrentState;
    private int CurrentPhase;
    /// <summary>
    /// Holds three distinct random indices into lights, chosen in Awake and carried through saves;
    /// SetPhase does not read it.
    /// </summary>
    private List<int> MalfunctioningLightsIndexes;
    
    public bool WasInteracted { get; set; }
    public string ActionText { get; set; }
    public int RequiredPlayerLevel { get; set; }
    public bool IsDone { get; set; }

    public void Awake()
    {
        CurrentState = PowerSwitchesState.Menu;
        CurrentPhase = 0;
        saveData = new PowerSwitchesSaveData()
        {
            isDone = IsDone,
            currentState = CurrentState,
            currentPhase = CurrentPhase,
        };
        ActionText = _ActionText;
        // lights must be assigned before Awake, since its Count is read here; with fewer than
        // three lights the list is empty.
        MalfunctioningLightsIndexes = GetThreeUniqueIndices(lights.Count);
    }

    private void Start()
    {
        InitSaveID();
    }

    public void SetIsInRange(bool inRange)
    {
        isInRange = inRange;
    }

    public bool IsInRange()
    {
        return isInRange;
    }

    public void Interact()
    {
        // Once WasInteracted is set, later calls do nothing until something clears it; it is set
        // even when the state is not Menu.
        if (isInRange && !WasInteracted)
        {
            onStart?.Invoke();
            if (CurrentState == PowerSwitchesState.Menu)
            {
                // Starting from the menu begins at phase zero; a panel loaded in progress keeps
                // its saved phase.
                CurrentPhase = 0;
                onClick?.Invoke();
                CurrentState = PowerSwitchesState.InProgress;
                startPiv.SetActive(false);
                accessGrantedPiv.SetActive(false);
                phasesPiv.SetActive(true);
                SetPhase(CurrentPhase);
                _OnTutorialDataEventTrigger.Invoke(new TutorialHintData
                {
                    LocKey = this._TutorialAfterStart,
                    ActionID = InputHelper.ActionID.NONE
                });
                
            }
            WasInteracted = true;
        }
    }

    public void IncrementPhase()
    {
        CurrentPhase++;
        SetPhase(CurrentPhase);
    }

    public void SetPhase(int currentPhase)
    {
        // Every light is first set to Working, which also fires each light's onWorking event, then
        // one light is picked by phase index. With four lights, phase 2 leaves lights 0, 1 and 3
        // working and light 2 malfunctioning; phase 4 grants access and completes.
        if (lights == null || lights.Count == 0)
        {
            return;
        }

        for (int i = 0; i < lights.Count; i++)
        {
            lights[i].SetState(PowerSwitchLight.PowerSwitchLightState.Working);
        }

        if (currentPhase < lights.Count)
        {
            onAccessDenied?.Invoke();
            lights[currentPhase].SetState(PowerSwitchLight.PowerSwitchLightState.Malfunctioning);
        }
        else
        {
            onAccessGranted?.Invoke();
            Complete();
        }
    }

    private void Complete()
    {
        // Reached both on passing the last phase and when a Done save is loaded, so the collection
        // add is guarded by Contains while the event is raised each time.
        CurrentState = PowerSwitchesState.Done;
        startPiv.SetActive(false);
        phasesPiv.SetActive(false);
        accessGrantedPiv.SetActive(true);
        if(!_disableCollectionCheck)
        {
            if(!_ItemCollection.Contains((int)_collectionType))
            {
                _ItemCollection.Add((int)_collectionType, true);
            }
            ItemCollectionEvent?.Raise(_collectionType);
        }

        IsDone = true;
    }

    private void OnDestroy()
    {
    }


    private void InitSaveID()
    {
        SaveIDComponent currentObjectSaveIDComp = GetComponent<SaveIDComponent>();
        if (currentObjectSaveIDComp != null)
        {
            saveData.saveID = currentObjectSaveIDComp.saveID;
        }
    }

    public BaseSaveData GetSaveData()
    {
        saveData.isDone = IsDone;
        saveData.currentState = CurrentState;
        saveData.currentPhase = CurrentPhase;
        saveData.malfunctioningLightsIndexes = MalfunctioningLightsIndexes;
        return saveData;
    }

    public void LoadFromString(GameData data)
    {
        // Fills saveData.saveID first so the comparison below uses this object's ID.
        InitSaveID();
        if (data?.levelSaveData?.levelObjects != null && data.levelSaveData?.levelObjects.Count > 0)
        {
            foreach (var levelObject in data.levelSaveData.levelObjects)
            {
                if (levelObject.saveID == this.saveData.saveID)
                {
                    // The cast throws if a record of another type shares this saveID; the loaded
                    // index list replaces the one chosen in Awake.
                    saveData = (PowerSwitchesSaveData)levelObject;
                    IsDone = saveData.isDone;
                    CurrentState = saveData.currentState;
                    CurrentPhase = saveData.currentPhase;
                    MalfunctioningLightsIndexes = saveData.malfunctioningLightsIndexes;
                    // Menu and Locked restore only the fields; InProgress rebuilds the phase view
                    // from the saved phase, and Done reapplies the completed view.
                    switch (CurrentState)
                    {
                        case PowerSwitchesState.InProgress:
                            startPiv.SetActive(false);
                            accessGrantedPiv.SetActive(false);
                            phasesPiv.SetActive(true);
                            SetPhase(CurrentPhase);
                            break;
                        case PowerSwitchesState.Done:
                            Complete();
                            break;
                    }
                    return;
                }
            }
        }
        // Reached only when no record carries this panel's saveID: every light is set to None,
        // hidden and unreachable.
        for (int i = 0; i < lights.Count; i++)
        {
            lights[i].SetState(PowerSwitchLight.PowerSwitchLightState.None);
        }
    }

    public void TriggerChallengeEvent()
    {

    }
    
    private List<int> GetThreeUniqueIndices(int count)
    {
        if (count < 3)
        {
            return new List<int>(); // Невозможно выбрать 3 уникальных числа из меньшего количества элементов
        }

        HashSet<int> uniqueIndices = new HashSet<int>();

        // Duplicate draws are simply retried, so with count 5 the draws 4, 1, 4, 0 end with three
        // entries; the loop can finish only because count is at least three.
        while (uniqueIndices.Count < 3)
        {
            int randomIndex = UnityEngine.Random.Range(0, count); // Генерация случайного числа в диапазоне [0, count)
            uniqueIndices.Add(randomIndex); // Добавляем случайное число в HashSet (добавится только уникальное)
        }

        return uniqueIndices.ToList(); // Возвращаем список уникальных индексов
    }
}
