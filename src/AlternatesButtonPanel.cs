/*
 * Runs a four-button toggle puzzle where each button also flips its neighbours, and the solution
 * is one lit button chosen at random. Awake picks the target index, shows the matching back object
 * and builds the target pattern. Start wires the click handlers, which flip states and fire the
 * per-button on and off events. Check, which clicks never call, compares the four states with the
 * target; on a match it marks the panel done and records its collection type. GetSaveData and
 * LoadFromString persist the states, target index and done flag, and loading reruns the match and
 * replays the button events.
 */
using System;
using I2.Loc;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using Random = UnityEngine.Random;

public class AlternatesButtonPanel : MonoBehaviour, ISaveLoadObject
{
    /// <summary>
    /// Shared set of collection ids; a completed puzzle adds _collectionType here as an int if it
    /// is not already present.
    /// </summary>
    [SerializeField] IntCollection _ItemCollection;
    [SerializeField] TalnoDex.Scripts.Collectable.CollectionType _collectionType;
    [SerializeField] CollectionTypeEvent ItemCollectionEvent;
    /// <summary>
    /// Localization key for the hint raised on the first completion; a null or empty key skips the
    /// hint.
    /// </summary>
    [SerializeField] public string _ActionHintText;
    [SerializeField] StringGameEvent OnActionTriggered;

    [SerializeField] private GlobusButton button1;
    [SerializeField] private GlobusButton button2;
    [SerializeField] private GlobusButton button3;
    [SerializeField] private GlobusButton button4;
    [SerializeField] private GameObject back1;
    [SerializeField] private GameObject back2;
    [SerializeField] private GameObject back3;
    [SerializeField] private GameObject back4;
    [SerializeField] public UnityEvent onClick;

    [SerializeField] public UnityEvent onButton1_on;
    [SerializeField] public UnityEvent onButton1_off;
    [SerializeField] public UnityEvent onButton2_on;
    [SerializeField] public UnityEvent onButton2_off;
    [SerializeField] public UnityEvent onButton3_on;
    [SerializeField] public UnityEvent onButton3_off;
    [SerializeField] public UnityEvent onButton4_on;
    [SerializeField] public UnityEvent onButton4_off;

    [SerializeField] public UnityEvent onCompleted;
    [SerializeField] public UnityEvent onCompletedFromSave;


    /// <summary>
    /// Current lit state of each button. These are serialized, so a scene can start with some
    /// buttons lit, and which presses solve the puzzle depends on that start.
    /// </summary>
    [SerializeField] private bool button1_enabled;
    [SerializeField] private bool button2_enabled;
    [SerializeField] private bool button3_enabled;
    [SerializeField] private bool button4_enabled;
    /// <summary>
    /// Index 0..3 of the button that must be the only lit one; it is saved so a reload keeps the
    /// same solution.
    /// </summary>
    private int randomizedIndex;

    /// <summary>
    /// Once true, clicks are ignored; Check, CheckFromSave and loading set it.
    /// </summary>
    public bool IsDone
    {
        get;
        set;
    }

    /// <summary>
    /// Target pattern of four entries with only the one at randomizedIndex true; built in
    /// RandomizedBack and rebuilt on load.
    /// </summary>
    private bool[] enableConditional;

    [Serializable]
    public class AlternatesButtonSaveData : BaseSaveData
    {
        [SerializeField] public bool button1_enabled;
        [SerializeField] public bool button2_enabled;
        [SerializeField] public bool button3_enabled;
        [SerializeField] public bool button4_enabled;
        [SerializeField] public bool isDone;
        [SerializeField] public int randomizedIndex;
    }

    /// <summary>
    /// One save object reused by GetSaveData; loading replaces it with the matching entry from the
    /// save.
    /// </summary>
    private AlternatesButtonSaveData saveData;
    void Awake()
    {
        // Created here because Start's InitSaveID and LoadFromString both write into it.
        saveData = new AlternatesButtonSaveData();

        RandomizedBack();
    }

    void RandomizedBack()
    {
        // The int overload excludes the upper bound, so index is 0, 1, 2 or 3. For index 2 only
        // back3 is shown and enableConditional becomes {false, false, true, false}.
        var index = Random.Range(0,4);

        back1.SetActive(index == 0);
        back2.SetActive(1 == index);
        back3.SetActive(2 == index);
        back4.SetActive(3 == index);

        randomizedIndex = index;

        // A fresh array is all false, so setting one entry leaves exactly one button that must be
        // lit.
        enableConditional = new bool[4];

        enableConditional[index] = true;
    }

    void InitSaveID()
    {
        // Without a SaveIDComponent, saveID keeps its default, and LoadFromString then matches
        // only entries carrying that same id.
        var saveIDComponent = this.GetComponent<SaveIDComponent>();
        if (saveIDComponent != null)
        {
            saveData.saveID = saveIDComponent.saveID;
        }
    }
    void Start()
    {
        InitSaveID();
    
        // Each press flips the pressed button and its direct neighbours: 1 flips 1-2, 2 flips 1-3,
        // 3 flips 2-4, and 4 flips 3-4. From all unlit, pressing 1, 3 and 4 goes 1100, then 1011,
        // then 1000, which leaves only button 1 lit and solves target index 0.
        button1.Init(() =>
        {
            if (IsDone == false)
            {
                ChangeButton1_State();
                ChangeButton2_State();
                onClick?.Invoke();
            }
        });
        button2.Init(() =>
        {
            if (IsDone == false)
            {
                ChangeButton1_State();
                ChangeButton2_State();
                ChangeButton3_State();
                onClick?.Invoke();
            }
        });
        button3.Init(() =>
        {
            if (IsDone == false)
            {
                ChangeButton2_State();
                ChangeButton3_State();
                ChangeButton4_State();
                onClick?.Invoke();
            }
        });
        button4.Init(() =>
        {
            if (IsDone == false)
            {
                ChangeButton3_State();
                ChangeButton4_State();
                onClick?.Invoke();
            }
        });
    }

    /// <summary>
    /// The event follows the state before the flip, so a lit button fires onButton1_off and then
    /// becomes unlit. The other three methods work the same way for their own button.
    /// </summary>
    void ChangeButton1_State()
    {
        if (button1_enabled == true)
        {
            onButton1_off?.Invoke();
        }
        else
        {
            onButton1_on?.Invoke();
        }

        button1_enabled = !button1_enabled;
    }

    void ChangeButton2_State()
    {
        if (button2_enabled == true)
        {
            onButton2_off?.Invoke();
        }
        else
        {
            onButton2_on?.Invoke();
        }

        button2_enabled = !button2_enabled;
    }

    void ChangeButton3_State()
    {
        if (button3_enabled == true)
        {
            onButton3_off?.Invoke();
        }
        else
        {
            onButton3_on?.Invoke();
        }

        button3_enabled = !button3_enabled;
    }

    void ChangeButton4_State()
    {
        if (button4_enabled == true)
        {
            onButton4_off?.Invoke();
        }
        else
        {
            onButton4_on?.Invoke();
        }

        button4_enabled = !button4_enabled;
    }

    /// <summary>
    /// All four states must equal the target, and the first mismatch returns with no effect. On a
    /// match the hint is raised only while IsDone is still false, but onCompleted and
    /// ItemCollectionEvent fire on every matching call.
    /// </summary>
    public void Check()
    {
        if (enableConditional[0] != button1_enabled)
        {
            return;
        }
        if (enableConditional[1] != button2_enabled)
        {
            return;
        }
        if (enableConditional[2] != button3_enabled)
        {
            return;
        }
        if (enableConditional[3] != button4_enabled)
        {
            return;
        }

        if (IsDone == false && !string.IsNullOrEmpty(_ActionHintText))
        {
            // Translates the key through I2 Localization before raising it as a string event.
            string text = LocalizationManager.GetTranslation(_ActionHintText);

            OnActionTriggered?.Raise(text);
        }

        IsDone = true;

        onCompleted?.Invoke();


        // Stops the same id being added twice when the check succeeds more than once.
        if (!_ItemCollection.Contains((int)_collectionType))
        {
            _ItemCollection.Add((int)_collectionType);
        }

        ItemCollectionEvent?.Raise(_collectionType);
    }

    /// <summary>
    /// Same match test as Check but used on load: no hint is raised, and onCompletedFromSave fires
    /// in place of onCompleted.
    /// </summary>
    public void CheckFromSave()
    {
        if (enableConditional[0] != button1_enabled)
        {
            return;
        }
        if (enableConditional[1] != button2_enabled)
        {
            return;
        }
        if (enableConditional[2] != button3_enabled)
        {
            return;
        }
        if (enableConditional[3] != button4_enabled)
        {
            return;
        }

        IsDone = true;

        onCompletedFromSave?.Invoke();

        if (!_ItemCollection.Contains((int)_collectionType))
        {
            _ItemCollection.Add((int)_collectionType);
        }

        ItemCollectionEvent?.Raise(_collectionType);
    }

    /// <summary>
    /// Copies live state into the reused save object and returns that same reference each time.
    /// </summary>
    public BaseSaveData GetSaveData()
    {
        saveData.button1_enabled = button1_enabled;
        saveData.button2_enabled = button2_enabled;
        saveData.button3_enabled = button3_enabled;
        saveData.button4_enabled = button4_enabled;
        saveData.isDone = IsDone;
        saveData.randomizedIndex = randomizedIndex;
        return saveData;
    }

    /// <summary>
    /// Scans the saved level objects for the first entry whose saveID equals this panel's. With no
    /// match, the random target from Awake stays. The cast throws if an entry of another type
    /// carries the same id.
    /// </summary>
    public void LoadFromString(GameData data)
    {
        InitSaveID();
        if (data?.levelSaveData?.levelObjects != null)
        {
            if (data.levelSaveData?.levelObjects.Count > 0)
            {
                var loopIndex = -1;
                foreach (var saveData in data.levelSaveData.levelObjects)
                {
                    loopIndex++;
                    if (saveData.saveID == this.saveData.saveID)
                    {
                        this.saveData = (AlternatesButtonSaveData)saveData;

                        button1_enabled = this.saveData.button1_enabled;
                        button2_enabled = this.saveData.button2_enabled;
                        button3_enabled = this.saveData.button3_enabled;
                        button4_enabled = this.saveData.button4_enabled;
                        // The saved index replaces the one rolled in Awake; a value outside 0..3
                        // makes the array write below throw.
                        randomizedIndex = this.saveData.randomizedIndex;

                        enableConditional = new bool[4];

                        enableConditional[randomizedIndex] = true;

                        back1.SetActive(randomizedIndex == 0);
                        back2.SetActive(1 == randomizedIndex);
                        back3.SetActive(2 == randomizedIndex);
                        back4.SetActive(3 == randomizedIndex);

                        IsDone = this.saveData.isDone;

                        // Runs only after the states and target are restored, because it compares
                        // them. It can set IsDone to true even when the save held false.
                        CheckFromSave();

                        // Fires on or off for every button from its restored state so the visuals
                        // match. Clicks differ: they choose the event by the state before the
                        // flip.
                        if (button1_enabled)
                        {
                            onButton1_on?.Invoke();
                        }
                        else
                        {
                            onButton1_off?.Invoke();
                        }
                        if (button2_enabled)
                        {
                            onButton2_on?.Invoke();
                        }
                        else
                        {
                            onButton2_off?.Invoke();
                        }
                        if (button3_enabled)
                        {
                            onButton3_on?.Invoke();
                        }
                        else
                        {
                            onButton3_off?.Invoke();
                        }
                        if (button4_enabled)
                        {
                            onButton4_on?.Invoke();
                        }
                        else
                        {
                            onButton4_off?.Invoke();
                        }

                        break;
                    }
                }

            }
        }
    }
}
