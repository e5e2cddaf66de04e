/*
 * A four-wheel code lock: each wheel holds a digit from 0 to 9 that its own up and down buttons
 * change, and its renderer shows the material listed for that digit. A wheel change rebuilds text
 * from the four digits. The enter button compares text with validCode.Value. A match sets IsDone,
 * records _collectionType in the shared collection, raises the collection event and invokes
 * onSuccess; a miss shows and stores ERR. and zeroes the wheels. Once IsDone is true, no button
 * changes the pad's state, and the save pair stores only that flag, replaying the success effects
 * through CheckFromSave on load.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using I2.Loc;
using ScriptableObjectArchitecture;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Doozy.Engine.Progress;

public class Symbolpad : MonoBehaviour, ISaveLoadObject
{
    

    [SerializeField] private IntCollection _ItemCollection;
    [SerializeField] private TalnoDex.Scripts.Collectable.CollectionType _collectionType;
    [SerializeField] private CollectionTypeEvent ItemCollectionEvent;
    /// <summary>
    /// Localization term; when it is not empty, its translation is raised through OnActionTriggered
    /// on the first correct entry.
    /// </summary>
    [SerializeField] public string _ActionHintText;
    [SerializeField] private StringGameEvent OnActionTriggered;

    [SerializeField] private GlobusButton button1_symbol_up;
    [SerializeField] private GlobusButton button1_symbol_down;

    [SerializeField] private GlobusButton button2_symbol_up;
    [SerializeField] private GlobusButton button2_symbol_down;

    [SerializeField] private GlobusButton button3_symbol_up;
    [SerializeField] private GlobusButton button3_symbol_down;

    [SerializeField] private GlobusButton button4_symbol_up;
    [SerializeField] private GlobusButton button4_symbol_down;

    [SerializeField] private GlobusButton button_enter;
    [SerializeField] private GlobusButton button_reset;
    /// <summary>
    /// The code entered so far, compared verbatim with validCode.Value. It is seeded from the
    /// inspector and only rebuilt from the digits when a wheel button is pressed, so until then
    /// enter compares the serialized value, not the wheels, which start at 0.
    /// </summary>
    [SerializeField] private string text;

    [SerializeField] private TextMeshPro errorText;

    [SerializeField] private StringReference validCode;

    [SerializeField] private Renderer digitRenerer1;
    [SerializeField] private Renderer digitRenerer2;
    [SerializeField] private Renderer digitRenerer3;
    [SerializeField] private Renderer digitRenerer4;

    /// <summary>
    /// The list GetMaterial searches; a digit with no entry gets a null material.
    /// </summary>
    [SerializeField] private List<DigitsCodeRandomizerLevelObject.DigitMaterial> materials;

    [SerializeField] private UnityEvent onSuccess;
    [SerializeField] private UnityEvent onFailure;
    [SerializeField] private UnityEvent onClick;

   
    /// <summary>
    /// Wheel values, kept within 0 to 9 by the wrap in each button handler; they start at 0 and are
    /// not saved.
    /// </summary>
    private int digit1;
    private int digit2;
    private int digit3;
    private int digit4;

    public bool IsDone { get; set; }

    /// <summary>
    /// Created in Awake and then reused: GetSaveData writes into it, and LoadFromString replaces it
    /// with the matching loaded object.
    /// </summary>
    private KeypadSaveData saveData;

    private void Awake()
    {
        // Created here because InitSaveID and GetSaveData write into it.
        saveData = new KeypadSaveData();
    }

    /// <summary>
    /// Copies the ID from a SaveIDComponent on the same GameObject, if there is one; without one,
    /// saveID keeps its default and loading matches on that value.
    /// </summary>
    private void InitSaveID()
    {
        var saveComp = GetComponent<SaveIDComponent>();
        if (saveComp != null)
        {
            saveData.saveID = saveComp.saveID;
        }
    }

    private void Start()
    {
        InitSaveID();

        // Draws the starting digits, all 0, before any press.
        RefreshSymbols();

        // Each wheel pair follows one pattern: step the digit with wraparound (9 up becomes 0, 0
        // down becomes 9), rebuild text, clear the error line, then redraw. These handlers do not
        // invoke onClick.
        button1_symbol_up.Init(delegate
        {
            if (!IsDone)
            {
                digit1++;
                if (digit1 > 9)
                {
                    digit1 = 0;
                }

                // Example: digits 4, 0, 7, 1 give text "4071". This also overwrites an ERR. left
                // by a failed entry.
                text = $"{digit1}{digit2}{digit3}{digit4}";
                errorText.text = string.Empty;

                RefreshSymbols();
            }
        });

        button1_symbol_down.Init(delegate
        {
            if (!IsDone)
            {
                digit1--;
                if (digit1 < 0)
                {
                    digit1 = 9;
                }

                text = $"{digit1}{digit2}{digit3}{digit4}";
                errorText.text = string.Empty;

                RefreshSymbols();
            }
        });

        button2_symbol_up.Init(delegate
        {
            if (!IsDone)
            {
                digit2++;
                if (digit2 > 9)
                {
                    digit2 = 0;
                }

                text = $"{digit1}{digit2}{digit3}{digit4}";
                errorText.text = string.Empty;

                RefreshSymbols();
            }
        });

        button2_symbol_down.Init(delegate
        {
            if (!IsDone)
            {
                digit2--;
                if (digit2 < 0)
                {
                    digit2 = 9;
                }

                text = $"{digit1}{digit2}{digit3}{digit4}";
                errorText.text = string.Empty;

                RefreshSymbols();
            }
        });

        button3_symbol_up.Init(delegate
        {
            if (!IsDone)
            {
                digit3++;
                if (digit3 > 9)
                {
                    digit3 = 0;
                }

                text = $"{digit1}{digit2}{digit3}{digit4}";
                errorText.text = string.Empty;

                RefreshSymbols();
            }
        });

        button3_symbol_down.Init(delegate
        {
            if (!IsDone)
            {
                digit3--;
                if (digit3 < 0)
                {
                    digit3 = 9;
                }

                text = $"{digit1}{digit2}{digit3}{digit4}";
                errorText.text = string.Empty;

                RefreshSymbols();
            }
        });

        button4_symbol_up.Init(delegate
        {
            if (!IsDone)
            {
                digit4++;
                if (digit4 > 9)
                {
                    digit4 = 0;
                }

                text = $"{digit1}{digit2}{digit3}{digit4}";
                errorText.text = string.Empty;

                RefreshSymbols();
            }
        });

        button4_symbol_down.Init(delegate
        {
            if (!IsDone)
            {
                digit4--;
                if (digit4 < 0)
                {
                    digit4 = 9;
                }

                text = $"{digit1}{digit2}{digit3}{digit4}";
                errorText.text = string.Empty;

                RefreshSymbols();
            }
        });

        // Reset is ignored after success but still invokes onClick.
        button_reset.Init(delegate
        {
            if (!IsDone)
            {
                // After a failure, text holds ERR.; it is emptied first, so the trimming below
                // leaves it empty.
                if (text.Equals("ERR."))
                {
                    text = string.Empty;
                    errorText.text = string.Empty;
                }

                if (text.Length > 0)
                {
                    // Drops only the last character while the wheels go to 0, so text and the
                    // shown digits differ until the next wheel press. Example: "4071" becomes
                    // "407" with 0000 shown, and pressing wheel 1 up then makes text "1000".
                    text = text.Remove(text.Length - 1);
                }

                digit1 = 0;
                digit2 = 0;
                digit3 = 0;
                digit4 = 0;
                RefreshSymbols();
            }

            onClick?.Invoke();
        });

        button_enter.Init(delegate
        {
            if (!IsDone)
            {
                // Exact string comparison, so the entry must match character for character.
                if (text.Equals(validCode.Value))
                {
                    if (!IsDone)
                    {
                        if (!string.IsNullOrEmpty(_ActionHintText))
                        {
                            string computerHint =
                                LocalizationManager.GetTranslation(_ActionHintText, true);

                            OnActionTriggered?.Raise(computerHint);
                        }
                    }

                    // Set before the collection update and onSuccess, so listeners already see the
                    // pad as done and later presses do nothing.
                    IsDone = true;

                    // The Contains check keeps a second entry for this type out of the collection.
                    if (!_ItemCollection.Contains((int) _collectionType))
                    {
                        _ItemCollection.Add((int) _collectionType);
                    }

                    ItemCollectionEvent?.Raise(_collectionType);

                    onSuccess?.Invoke();
                }
                else
                {
                    errorText.text = $"ERR.";
                    digit1 = 0;
                    digit2 = 0;
                    digit3 = 0;
                    digit4 = 0;
                    RefreshSymbols();
                    // Storing ERR. in text lets reset clear it; a wheel press overwrites it with
                    // the digits.
                    text = $"ERR.";
                    onFailure?.Invoke();
                }
            }

            onClick?.Invoke();
        });
    }


    /// <summary>
    /// Applies each digit's material to its renderer; runs once in Start and after every digit
    /// change.
    /// </summary>
    private void RefreshSymbols()
    {
        digitRenerer1.material = GetMaterial(digit1);
        digitRenerer2.material = GetMaterial(digit2);
        digitRenerer3.material = GetMaterial(digit3);
        digitRenerer4.material = GetMaterial(digit4);
    }

    /// <summary>
    /// Linear search that returns the first entry whose digit matches, or null when none does.
    /// </summary>
    private Material GetMaterial(int digit)
    {
        for (int i = 0; i < materials.Count; i++)
        {
            if (materials[i].digit == digit)
            {
                return materials[i].material;
            }
        }

        return null;
       
    }
    
    /// <summary>
    /// Replays the success effects for a pad loaded as done, without the hint event; does nothing
    /// while IsDone is false.
    /// </summary>
    public void CheckFromSave()
    {
        if (IsDone)
        {
            if (!_ItemCollection.Contains((int) _collectionType))
            {
                _ItemCollection.Add((int) _collectionType);
            }

            ItemCollectionEvent?.Raise(_collectionType);
            
            onSuccess?.Invoke();
        }
    }
    
    
    
    /// <summary>
    /// Writes the current IsDone into the shared saveData instance and returns that same object.
    /// </summary>
    public BaseSaveData GetSaveData()
    {
        saveData.isDone = IsDone;
        return saveData;
    }

    /// <summary>
    /// Finds this pad's entry by saveID and stops at the first match. The ID is read again here, so
    /// matching does not depend on Start having run. The entry is cast to KeypadSaveData, which
    /// throws if it is another save type. When nothing matches, the pad is left unchanged.
    /// </summary>
    public void LoadFromString(GameData data)
    {
        InitSaveID();
        if (data?.levelSaveData?.levelObjects != null)
        {
            if (data.levelSaveData?.levelObjects.Count > 0)
            {
                int index = -1;
                foreach (var levelObject in data.levelSaveData.levelObjects)
                {
                    index++;
                    if (levelObject.saveID == saveData.saveID)
                    {
                       
                        saveData = (KeypadSaveData) levelObject;

                        IsDone = saveData.isDone;

                        CheckFromSave();

                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Save record holding only the solved flag; the wheel digits are not persisted.
    /// </summary>
    [System.Serializable]
    public class KeypadSaveData : BaseSaveData
    {
        [SerializeField] public bool isDone;
    }
}
