/*
 * Runs a three-row sliding puzzle. Each of three buttons rotates one row of slot types one step to
 * the right, redraws that row, re-evaluates every SampleToFindSlot column and counts its own
 * presses modulo 8. The slots' logical types live in the slotTypeRow arrays, which Awake copies
 * from each slot's default; the SingleSampleSlot objects only display them. When all three press
 * counters equal enableConditional, the puzzle is marked done, completion events fire and the
 * collection type is recorded. Save data holds only the three counters, and loading replays that
 * many rotations on each row.
 */
using System.Linq;
using static TalnoDex.Scripts.Collectable;
using TalnoDex.Scripts.Elevators;
using I2.Loc;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Przyciski ktore zmienaija wartosc na klawiszach
/// </summary>
public class SampleButtonPanel : MonoBehaviour, ISaveLoadObject
{
    /// <summary>
    /// Shared collection that receives the integer value of _collectionType on completion; the
    /// Contains check keeps it from being added twice.
    /// </summary>
    [SerializeField] private IntCollection _ItemCollection;
    [SerializeField] private CollectionType _collectionType;
    [SerializeField] private CollectionTypeEvent ItemCollectionEvent;
    [SerializeField] public string _ActionHintText;
    [SerializeField] private StringGameEvent OnActionTriggered;

    [SerializeField] private GlobusButton button1;
    [SerializeField] private GlobusButton button2;
    [SerializeField] private GlobusButton button3;

    [SerializeField] public SampleToFindSlot[] find;

    [SerializeField] public SingleSampleSlot[] row1;
    [SerializeField] public SingleSampleSlot[] row2;
    [SerializeField] public SingleSampleSlot[] row3;

    [SerializeField] public UnityEvent onClick;
    [SerializeField] public UnityEvent onCompleted;
    [SerializeField] public UnityEvent onCompletedFromSave;

    [SerializeField] private int button1Val = 0;
    [SerializeField] private int button2Val = 0;
    [SerializeField] private int button3Val = 0;

    /// <summary>
    /// Target press count for buttons 1, 2 and 3, compared index by index in Check and
    /// CheckFromSave, so it needs at least three entries; a target only matches if it is in 0–7,
    /// since the counters wrap there.
    /// </summary>
    [SerializeField] private int[] enableConditional;

    /// <summary>
    /// Logical type of each slot per row, kept in step with the slot arrays by index; rotations act
    /// on these and Refresh copies them onto the slots.
    /// </summary>
    SingleSampleSlot.SampleSlotType[] slotTypeRow1;
    SingleSampleSlot.SampleSlotType[] slotTypeRow2;
    SingleSampleSlot.SampleSlotType[] slotTypeRow3;

    /// <summary>
    /// Single instance reused by every GetSaveData call; LoadFromString replaces it with the loaded
    /// record.
    /// </summary>
    private SampleButtonSaveData saveData;

    [System.Serializable]
    public class SampleButtonSaveData : BaseSaveData
    {
        [SerializeField] public int button1Value;
        [SerializeField] public int button2Value;
        [SerializeField] public int button3Value;
        [SerializeField] public bool isDone;
    }

    /// <summary>
    /// Once true, the button handlers ignore presses.
    /// </summary>
    public bool IsDone { get; set; } = false;

    private void Awake()
    {
        saveData = new SampleButtonSaveData();

        // Sized from the slot rows so index i of a type array matches slot i of its row.
        slotTypeRow1 = new SingleSampleSlot.SampleSlotType[row1.Length];
        slotTypeRow2 = new SingleSampleSlot.SampleSlotType[row2.Length];
        slotTypeRow3 = new SingleSampleSlot.SampleSlotType[row3.Length];

        for (int i = 0; i < row1.Length; i++)
        {
            slotTypeRow1[i] = row1[i].defaultSlotType;
        }
        for (int i = 0; i < row2.Length; i++)
        {
            slotTypeRow2[i] = row2[i].defaultSlotType;
        }
        for (int i = 0; i < row3.Length; i++)
        {
            slotTypeRow3[i] = row3[i].defaultSlotType;
        }

        // Evaluates the targets against the default layout before any press.
        RefreshFind();
    }

    /// <summary>
    /// Rotates in place by one step to the right, moving the last entry to the front, e.g. [Empty,
    /// Left, Double] becomes [Double, Empty, Left]; null or one-element arrays are left as they
    /// are.
    /// </summary>
    private void ShiftRight(ref SingleSampleSlot.SampleSlotType[] array)
    {
        if (array == null || array.Length <= 1)
        {
            return;
        }

        SingleSampleSlot.SampleSlotType lastValue = array[array.Length - 1];
        for (int i = array.Length - 1; i > 0; i--)
        {
            array[i] = array[i - 1];
        }
        array[0] = lastValue;
    }

    private void RefreshFind()
    {
        // Column i of the three rows feeds target i, so every row needs at least find.Length
        // entries.
        for (int i = 0; i < find.Length; i++)
        {
            find[i].Check(slotTypeRow1[i], slotTypeRow2[i], slotTypeRow3[i]);
        }
    }

    private void Refresh(SingleSampleSlot.SampleSlotType[] slotTypes, SingleSampleSlot[] slots)
    {
        // slotTypes must be at least as long as slots, as each slot reads the type at its own
        // index.
        for (int i = 0; i < slots.Length; i++)
        {
            slots[i].Set(slotTypes[i]);
        }
    }

    private void InitSaveID()
    {
        // Called in Start and again at load, so the ID is set whether or not Start has already run
        // when the record is matched.
        var saveId = GetComponent<SaveIDComponent>();
        if (saveId != null)
        {
            saveData.saveID = saveId.saveID;
        }
    }

    private void Start()
    {
        InitSaveID();
        
        // The three handlers differ only in their row. The counter goes 0, 1, …, 7 and back to 0,
        // so at 7 a press gives 0, while the row rotates once per press; the wrap at 8 is
        // independent of the row length.
        button1.Init(() =>
        {
            if (!IsDone)
            {
                button1Val++;
                if (button1Val > 7)
                {
                    button1Val = 0;
                }

                ShiftRight(ref slotTypeRow1);
                Refresh(slotTypeRow1, row1);
                // All targets are re-evaluated, since each target reads every row.
                RefreshFind();

                // Check runs after the redraw so completion listeners see the updated layout.
                Check();

                onClick?.Invoke();
            }
        });

        button2.Init(() =>
        {
            if (!IsDone)
            {
                Debug.LogError("xx");
                button2Val++;
                if (button2Val > 7)
                {
                    button2Val = 0;
                }

                ShiftRight(ref slotTypeRow2);
                Refresh(slotTypeRow2, row2);
                RefreshFind();

                Check();

                onClick?.Invoke();
            }
        });

        button3.Init(() =>
        {
            if (!IsDone)
            {
                button3Val++;
                if (button3Val > 7)
                {
                    button3Val = 0;
                }

                ShiftRight(ref slotTypeRow3);
                Refresh(slotTypeRow3, row3);
                RefreshFind();

                Check();

                onClick?.Invoke();
            }
        });
    }

    /// <summary>
    /// Returns early unless all three counters equal their targets. On a match the hint is
    /// translated and raised only if the puzzle was not already done, then IsDone is set and
    /// onCompleted fires.
    /// </summary>
    public void Check()
    {
        if (enableConditional[0] != button1Val)
        {
            return;
        }

        if (enableConditional[1] != button2Val)
        {
            return;
        }

        if (enableConditional[2] != button3Val)
        {
            return;
        }

        if (!IsDone && !string.IsNullOrEmpty(_ActionHintText))
        {
            var message = LocalizationManager.GetTranslation(_ActionHintText);
            OnActionTriggered?.Raise(message);
        }
        IsDone = true;


        onCompleted?.Invoke();

        // The guarded add keeps the type's number in the collection at most once; the event is
        // raised either way.
        if (!_ItemCollection.Contains((int)_collectionType))
        {
            _ItemCollection.Add((int)_collectionType);
        }

        ItemCollectionEvent?.Raise(_collectionType);
    }

    /// <summary>
    /// Same test as Check, used after loading: no hint message is raised, and onCompletedFromSave
    /// fires instead of onCompleted.
    /// </summary>
    public void CheckFromSave()
    {
        if (enableConditional[0] != button1Val)
        {
            return;
        }

        if (enableConditional[1] != button2Val)
        {
            return;
        }

        if (enableConditional[2] != button3Val)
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
    /// Copies the current counters into the held record and returns that same object.
    /// </summary>
    public BaseSaveData GetSaveData()
    {
        saveData.button1Value = button1Val;
        saveData.button2Value = button2Val;
        saveData.button3Value = button3Val;

        return saveData;
    }

    public void LoadFromString(GameData data)
    {
        InitSaveID();
        // A missing or empty list leaves the panel in its default state.
        if (data?.levelSaveData?.levelObjects != null && data.levelSaveData?.levelObjects.Count > 0)
        {
            var index = -1;
            foreach (var baseSaveData in data.levelSaveData.levelObjects)
            {
                index++;
                if (baseSaveData.saveID != saveData.saveID)
                {
                    continue;
                }

                // The record matching this ID must be a SampleButtonSaveData, or the cast throws.
                saveData = (SampleButtonSaveData)baseSaveData;

                button1Val = saveData.button1Value;
                button2Val = saveData.button2Value;
                button3Val = saveData.button3Value;

                // Replays each saved counter as rotations from the current order, which is the
                // default after Awake; e.g. a counter of 3 turns [A, B, C, D] into [B, C, D, A].
                for (int i = 0; i < button1Val; i++)
                {
                    ShiftRight(ref slotTypeRow1);
                    Refresh(slotTypeRow1, row1);
                }
                for (int i = 0; i < button2Val; i++)
                {
                    ShiftRight(ref slotTypeRow2);
                    Refresh(slotTypeRow2, row2);
                }
                for (int i = 0; i < button3Val; i++)
                {
                    ShiftRight(ref slotTypeRow3);
                    Refresh(slotTypeRow3, row3);
                }

                RefreshFind();

                CheckFromSave();
                // Only the first matching record is applied.
                return;
            }
        }
    }
}
