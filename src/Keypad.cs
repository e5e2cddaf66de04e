/*
 * Implements a keypad lock that builds a code of up to four digits on a TextMeshPro display. Digit
 * buttons append, reset deletes the last character, and enter compares the display with validCode.
 * A correct code marks the keypad done, raises the localized hint, records the collection type and
 * fires onSuccess. A wrong code shows "ERR." and fires onFailure, and the next digit or reset
 * clears that message. Every press fires onClick, even after completion. Saves keep only isDone,
 * and loading a finished keypad replays the collection and success events through CheckFromSave.
 */
using System;
using I2.Loc;
using ScriptableObjectArchitecture;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

public class Keypad : MonoBehaviour, ISaveLoadObject
{
    [SerializeField] private IntCollection _ItemCollection;
    [SerializeField] private TalnoDex.Scripts.Collectable.CollectionType _collectionType;
    [SerializeField] private CollectionTypeEvent ItemCollectionEvent;
    public bool IsDone { get; set; }
    [SerializeField] public string _ActionHintText;
    [SerializeField] private StringGameEvent OnActionTriggered;
    [SerializeField] private GlobusButton button1;
    [SerializeField] private GlobusButton button2;
    [SerializeField] private GlobusButton button3;
    [SerializeField] private GlobusButton button4;
    [SerializeField] private GlobusButton button5;
    [SerializeField] private GlobusButton button6;
    [SerializeField] private GlobusButton button7;
    [SerializeField] private GlobusButton button8;
    [SerializeField] private GlobusButton button9;
    [SerializeField] private GlobusButton button0;

    [SerializeField] private GlobusButton button_enter;

    [SerializeField] private GlobusButton button_reset;

    [SerializeField] private TextMeshPro text;

    /// <summary>
    /// Matched by exact string equality against the display, which never holds more than four
    /// characters.
    /// </summary>
    [SerializeField] private StringReference validCode;

    [SerializeField] private UnityEvent onSuccess;
    [SerializeField] private UnityEvent onFailure;
    [SerializeField] private UnityEvent onClick;

    private KeypadSaveData saveData;

    [Serializable]
    public class KeypadSaveData : BaseSaveData
    {
        [SerializeField] public bool isDone;
    }

    private void Awake()
    {

        // The save id stays at its default until InitSaveID finds a SaveIDComponent.
        saveData = new KeypadSaveData();
    }

    private void InitSaveID()
    {
        var saveComponent = GetComponent<SaveIDComponent>();
        if (saveComponent != null)
        {
            saveData.saveID = saveComponent.saveID;
        }
    }

    void Start()
    {
        InitSaveID();
        
        text.text = string.Empty;

        button0.Init(() => { SetNextDigit(0); });
        button1.Init(() => { SetNextDigit(1); });
        button2.Init(() => { SetNextDigit(2); });
        button3.Init(() => { SetNextDigit(3); });
        button4.Init(() => { SetNextDigit(4); });
        button5.Init(() => { SetNextDigit(5); });
        button6.Init(() => { SetNextDigit(6); });
        button7.Init(() => { SetNextDigit(7); });
        button8.Init(() => { SetNextDigit(8); });
        button9.Init(() => { SetNextDigit(9); });

        button_reset.Init(() =>
        {
            if (!IsDone)
            {
                // On an error display, reset only clears it: "ERR." becomes empty, so the removal
                // below has nothing to delete.
                if (text.text.Equals("ERR."))
                {
                    text.text = string.Empty;
                }
                
                if (text.text.Length > 0)
                {
                    // Drops the last character, so "123" becomes "12".
                    text.text = text.text.Remove(text.text.Length - 1);
                }
            }
            onClick?.Invoke();
        });

        button_enter.Init(() =>
        {
            if (!IsDone)
            {
                if (text.text.Equals(validCode.Value))
                {
                    if (!IsDone)
                    {
                        if (!string.IsNullOrEmpty(_ActionHintText))
                        {
                            string loc = LocalizationManager.GetTranslation(_ActionHintText);
                            OnActionTriggered?.Raise(loc);
                        }
                    }
                    
                    IsDone = true;
                    // The Contains test keeps the collection from getting a duplicate entry.
                    if(!_ItemCollection.Contains((int)_collectionType)){
                        _ItemCollection.Add((int)_collectionType);
                    }
                    ItemCollectionEvent?.Raise(_collectionType);
                    onSuccess?.Invoke();
                }
                else
                {
                    // The error text replaces the input; the next digit or reset clears it before
                    // doing anything else.
                    text.text = "ERR.";
                    onFailure?.Invoke();
                }
            }
            onClick?.Invoke();
        });
    }

    /// <summary>
    /// Replays the completion effects for a keypad loaded as done, without raising the hint text.
    /// </summary>
    public void CheckFromSave()
    {
        if (IsDone)
        {
            if(!_ItemCollection.Contains((int)_collectionType)){
                _ItemCollection.Add((int)_collectionType);
            }
            ItemCollectionEvent?.Raise(_collectionType);
            onSuccess?.Invoke();
        }
    }
    
    private void SetNextDigit(int digit)
    {
        if (!IsDone)
        {
            if (text.text.Equals("ERR."))
            {
                text.text = string.Empty;
            }
            
            // A fifth digit is ignored: "1234" stays "1234" when 5 is pressed.
            if (text.text.Length < 4)
            {
                text.text = text.text + digit;
            }
        }
        onClick?.Invoke();
    }

    public BaseSaveData GetSaveData()
    {
        saveData.isDone = IsDone;
        return saveData;
    }

    public void LoadFromString(GameData data)
    {
        InitSaveID();
        
        if(data?.levelSaveData?.levelObjects != null)
        {
            if (data.levelSaveData?.levelObjects.Count > 0)
            {
                int index = -1;
                foreach (var dat in data.levelSaveData.levelObjects)
                {
                    index += 1;
                    if (dat.saveID == saveData.saveID)
                    {
                        // The first entry with a matching id is used; a different save type under
                        // that id makes the cast throw.
                        saveData = (KeypadSaveData)dat;
                        IsDone = saveData.isDone;
                        // Completion effects fire again on load only when the saved flag is true.
                        CheckFromSave();
                        break;
                    }
                }
            }
        }
    }
}
