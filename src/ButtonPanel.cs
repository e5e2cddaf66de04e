/*
 * Runs a four-button puzzle where each button toggles only itself, and the solution is the
 * enableConditional pattern set in the inspector. While the panel is not done, a click fires that
 * button's on or off event and flips its state. Check compares the states with the pattern; on a
 * match it raises a one-time hint, marks the panel done and records its collection type.
 * GetSaveData and LoadFromString persist the four states and the done flag, and loading reruns the
 * match and fires the fromSave event of each lit button.
 */
using System;
using System.Collections.Generic;
using TalnoDex.Scripts.Events;
using I2.Loc;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;

public class ButtonPanel : MonoBehaviour, ISaveLoadObject
{
    [SerializeField] IntCollection _ItemCollection;
    [SerializeField] TalnoDex.Scripts.Collectable.CollectionType _collectionType;
    [SerializeField] CollectionTypeEvent ItemCollectionEvent;
    [SerializeField] public string _ActionHintText;
    [SerializeField] StringGameEvent OnActionTriggered;

    /// <summary>
    /// Target state for each button. The list needs at least four entries, or Check and
    /// CheckFromSave throw when they index it.
    /// </summary>
    [SerializeField] public List<bool> enableConditional;

    [SerializeField] GlobusButton button1;
    [SerializeField] GlobusButton button2;
    [SerializeField] GlobusButton button3;
    [SerializeField] GlobusButton button4;

    [SerializeField] public UnityEvent onButton1_on;
    [SerializeField] public UnityEvent onButton1_off;
    [SerializeField] public UnityEvent onButton2_on;
    [SerializeField] public UnityEvent onButton2_off;
    [SerializeField] public UnityEvent onButton3_on;
    [SerializeField] public UnityEvent onButton3_off;
    [SerializeField] public UnityEvent onButton4_on;
    [SerializeField] public UnityEvent onButton4_off;

    /// <summary>
    /// Fired on load only for buttons restored as lit; unlit buttons get no event.
    /// </summary>
    [SerializeField] public UnityEvent onButton1_fromSave;
    [SerializeField] public UnityEvent onButton2_fromSave;
    [SerializeField] public UnityEvent onButton3_fromSave;
    [SerializeField] public UnityEvent onButton4_fromSave;

    [SerializeField] public UnityEvent onCompleted;
    [SerializeField] public UnityEvent onCompletedFromSave;


    /// <summary>
    /// Not serialized, so every button starts unlit until a click or a load.
    /// </summary>
    private bool button1_enabled;
    private bool button2_enabled;
    private bool button3_enabled;
    private bool button4_enabled;

    public bool IsDone
    {
        get;
        set;
    }

    [Serializable]
    public class ButtonPanelSaveData : BaseSaveData
    {
        [SerializeField] public bool button1_enabled;
        [SerializeField] public bool button2_enabled;
        [SerializeField] public bool button3_enabled;
        [SerializeField] public bool button4_enabled;
        [SerializeField] public bool isDone;
    }

    private ButtonPanelSaveData saveData;
    /// <summary>
    /// The save object must exist before Start, because InitSaveID writes its id there.
    /// </summary>
    void Awake()
    {
        saveData = new ButtonPanelSaveData();
    }

    void InitSaveID()
    {
        var saveIDComponent = this.GetComponent<SaveIDComponent>();
        if (saveIDComponent != null)
        {
            saveData.saveID = saveIDComponent.saveID;
        }
    }
    void Start()
    {
        InitSaveID();
        // Each handler flips only its own button and fires the event for the new state, so an
        // unlit button fires on and then becomes lit. Clicks never call Check.
        button1.Init(() =>
        {
            if (IsDone == false)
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
        });
        button2.Init(() =>
        {
            if (IsDone == false)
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
        });
        button3.Init(() =>
        {
            if (IsDone == false)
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
        });
        button4.Init(() =>
        {
            if (IsDone == false)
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
        });
    }

    /// <summary>
    /// Returns at the first button that differs from enableConditional. For example, with the
    /// pattern {true, false, true, false}, pressing buttons 1 and 3 once each passes. The hint
    /// fires only on the first success, but onCompleted and ItemCollectionEvent fire on every
    /// matching call.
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
            string text = LocalizationManager.GetTranslation(_ActionHintText);

            OnActionTriggered?.Raise(text);
        }

        IsDone = true;

        onCompleted?.Invoke();


        // Stops repeated successes from adding the same id twice.
        if (!_ItemCollection.Contains((int)_collectionType))
        {
            _ItemCollection.Add((int)_collectionType);
        }

        ItemCollectionEvent?.Raise(_collectionType);
    }

    /// <summary>
    /// Load-time variant: no hint is raised, and onCompletedFromSave fires in place of onCompleted.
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
    /// Fills the single reused save object and returns that same reference.
    /// </summary>
    public BaseSaveData GetSaveData()
    {
        saveData.button1_enabled = button1_enabled;
        saveData.button2_enabled = button2_enabled;
        saveData.button3_enabled = button3_enabled;
        saveData.button4_enabled = button4_enabled;
        saveData.isDone = IsDone;
        return saveData;
    }

    /// <summary>
    /// Restores from the first saved entry with this panel's saveID; without a match the panel
    /// keeps its current state. The cast throws if an entry of another type shares the id.
    /// </summary>
    public void LoadFromString(GameData data)
    {
        InitSaveID();
        if (data?.levelSaveData?.levelObjects != null)
        {
            if(data.levelSaveData?.levelObjects.Count > 0)
            {
                var loopIndex = -1;
                foreach (var saveData in data.levelSaveData.levelObjects)
                {
                    loopIndex++;
                    if(saveData.saveID == this.saveData.saveID)
                    {
                        this.saveData = (ButtonPanelSaveData)saveData;

                        button1_enabled = this.saveData.button1_enabled;
                        button2_enabled = this.saveData.button2_enabled;
                        button3_enabled = this.saveData.button3_enabled;
                        button4_enabled = this.saveData.button4_enabled;
                        IsDone = this.saveData.isDone;

                        // Runs after the states are restored, because it compares them.
                        CheckFromSave();

                        if (button1_enabled)
                        {
                            onButton1_fromSave?.Invoke();
                        }
                        if (button2_enabled)
                        {
                            onButton2_fromSave?.Invoke();
                        }
                        if (button3_enabled)
                        {
                            onButton3_fromSave?.Invoke();
                        }
                        if (button4_enabled)
                        {
                            onButton4_fromSave?.Invoke();
                        }

                        break;
                    }
                }

            }
        }
    }
}
