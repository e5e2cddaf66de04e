/*
 * Makes a destroyable object a savable find: it stores a done flag and the inherited
 * eventTriggerCounter under its save ID, restores both on load, and fires onLoadFromSave when the
 * loaded state is done. TriggerAction raises its text key as a game event.
 */
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Sekretny plad ktora mozna znalesc
/// </summary>
public class SecretObject : DestroyableObject, ISaveLoadObject
{
    [SerializeField] private UnityEvent onLoadFromSave;

    [SerializeField] private StringGameEvent OnActionTriggered;
    [SerializeField] private string locTextKey;

    private SecretSaveData saveData;

    [System.Serializable]
    public class SecretSaveData : BaseSaveData
    {
        [SerializeField] public bool isDone;
        [SerializeField] public int eventTriggerCounter;
    }

    public bool IsDone { get; set; } = false;

    private void Awake()
    {
        // Created in Awake so InitSaveID, called from both Start and LoadFromString, has a record
        // to write the ID into.
        saveData = new SecretSaveData();
    }

    private void Start()
    {
        InitSaveID();
    }

    private void InitSaveID()
    {
        var saveId = GetComponent<SaveIDComponent>();
        if (saveId != null)
        {
            saveData.saveID = saveId.saveID;
        }
    }

    public void SetAsDone()
    {
        IsDone = true;
    }

    public BaseSaveData GetSaveData()
    {
        saveData.isDone = IsDone;
        saveData.eventTriggerCounter = eventTriggerCounter;

        return saveData;
    }

    public void LoadFromString(GameData data)
    {
        InitSaveID();
        if (data?.levelSaveData?.levelObjects != null && data.levelSaveData?.levelObjects.Count > 0)
        {
            foreach (var baseSaveData in data.levelSaveData.levelObjects)
            {
                // Records with another ID are skipped; no return follows a match, so if the ID
                // appears twice the last record wins.
                if (baseSaveData.saveID != saveData.saveID)
                {
                    continue;
                }

                saveData = (SecretSaveData)baseSaveData;
                IsDone = saveData.isDone;
                eventTriggerCounter = saveData.eventTriggerCounter;

                // Only a done state fires the event; loading a not-done record changes nothing in
                // the scene.
                if (IsDone)
                {
                    onLoadFromSave?.Invoke();
                }
            }
        }
    }

    public void TriggerAction()
    {
        if (!string.IsNullOrEmpty(locTextKey))
        {
            // The key itself is raised, not a translated string.
            OnActionTriggered?.Raise(locTextKey);
        }
    }
}
