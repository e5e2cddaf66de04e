/*
 * Handles one collectable VHS tape. Awake creates a blank save record, and Start fills in its ID
 * from the object's SaveIDComponent. On load, onFoundInSave fires when the hub save already lists
 * this tape type. When the player interacts while in range, the type is recorded in HUBController
 * if it is new. Then the tape's localized name is raised through the string event, and onVHSGet
 * fires.
 */
using I2.Loc;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// VHS tape collectable
/// </summary>
public class LevelObjectVHS : MonoBehaviour, ISaveLoadObject, IObjectInteractable
{
    [SerializeField] public string _ActionText = default;

    [SerializeField] public VHS_Type _VhsType = default;

    [SerializeField] private StringGameEvent ItemCollectionStringEvent = default;
    [SerializeField] private UnityEvent onFoundInSave;
    [SerializeField] private UnityEvent onVHSGet;

    public bool WasInteracted { get; set; }
    public string ActionText { get; set; }
    public int RequiredPlayerLevel { get; set; }

    private bool isInRange;
    private BaseSaveData saveData;

    public void Awake()
    {
        ActionText = _ActionText;

        saveData = new BaseSaveData();
    }

    void Start()
    {
        InitSaveID();
    }

    /// <summary>
    /// Called from Start and again from LoadFromString, so the ID is set whichever of the two runs
    /// first.
    /// </summary>
    private void InitSaveID()
    {
        SaveIDComponent saveIDComponent = GetComponent<SaveIDComponent>();
        if (saveIDComponent != null)
            saveData.saveID = saveIDComponent.saveID;
    }

    public BaseSaveData GetSaveData()
    {
        return saveData;
    }

    public void LoadFromString(GameData data)
    {
        InitSaveID();

        // The save list must be non-null, hold this tape type, and that type must not be None
        // before the found-in-save event fires.
        if(data?.hubSaveData?.foundVHS != null)
        {
            if(data?.hubSaveData?.foundVHS.Count > 0
            && data.hubSaveData.foundVHS.Contains(_VhsType)
            && _VhsType != VHS_Type.None)
            {
                onFoundInSave?.Invoke();
            }
        }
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
        if (isInRange)
        { 
            // Both branches raise the name and fire onVHSGet, so picking up a tape again gives the
            // same feedback. Only the first pickup records it.
            if(!HUBController.HasFoundVHS(_VhsType))
            {
                HUBController.AddVHSFound(_VhsType);
                SetBasicCollectableName("Item/TAPE", false);
                onVHSGet?.Invoke();
            }
            else
            {
                SetBasicCollectableName("Item/TAPE", false);
                onVHSGet?.Invoke();
            }
        }
    }

    private void SetBasicCollectableName(string collectableName, bool toUpper)
    {
        string val = collectableName;
        if (toUpper)
            val = val?.ToUpper();

        if (!string.IsNullOrEmpty(val))
        {
            // Looks up the key through I2 Localization and upper-cases the result. Because toUpper
            // is false here, "Item/TAPE" is used as the key as written.
            string loc = LocalizationManager.GetTranslation(val, true, 0, true, false, null, null, true)?.ToUpper();
            ItemCollectionStringEvent?.Raise(loc);
        }
        else
            ItemCollectionStringEvent?.Raise(collectableName?.ToUpper());
    }

    public void TriggerChallengeEvent()
    {

    }
}
