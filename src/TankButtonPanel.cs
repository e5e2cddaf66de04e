/*
 * A pouring puzzle with a 3-unit and a 5-unit source tank and a 10-unit target tank, solved when
 * the target holds exactly 7. Pressing the 3 or 5 button pours as much as fits into the target,
 * and a source that empties is refilled to full; the 10 button empties the target. Each press
 * animates the Progressor bars through FadeProgressor coroutines. Then, through ResetButtons, it
 * waits a delay before setting button states, refreshing the texts and running Check, which marks
 * IsDone and records _collectionType. The save pair stores the three levels and IsDone; loading
 * restores them and calls CheckFromSave.
 */
using System.Collections;
using System.Collections.Generic;
using Doozy.Engine.Progress;
using DarkTonic.MasterAudio;
using I2.Loc;
using ScriptableObjectArchitecture;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TankButtonPanel : MonoBehaviour, ISaveLoadObject
{
    [SerializeField] private IntCollection _ItemCollection;
    [SerializeField] private TalnoDex.Scripts.Collectable.CollectionType _collectionType;
    [SerializeField] private CollectionTypeEvent ItemCollectionEvent;

    [SerializeField] public string _ActionHintText;
    [SerializeField] private StringGameEvent OnActionTriggered;

    [SerializeField] private GlobusButton button_fuel3;
    [SerializeField] private GlobusButton button_fuel5;
    [SerializeField] private GlobusButton button_fuel10;

    [SerializeField] public Progressor progressorFuel3;
    [SerializeField] public Progressor progressorFuel5;
    [SerializeField] public Progressor progressorFuel10;

    [SerializeField] public TextMeshPro fuel3_Text;
    [SerializeField] public TextMeshPro fuel5_Text;
    [SerializeField] public TextMeshPro fuel10_Text;

    /// <summary>
    /// Raised with the new level when the matching tank changes; the 3 and 5 events fire only when
    /// some fuel actually moved.
    /// </summary>
    [SerializeField] private IntUnityEvent onFuelLevel3Update;
    [SerializeField] private IntUnityEvent onFuelLevel5Update;
    [SerializeField] private IntUnityEvent onFuelLevel10Update;
    [SerializeField] private UnityEvent onRefill;

    [SerializeField] public UnityEvent onClick;
    [SerializeField] public UnityEvent onCompleted;
    /// <summary>
    /// Invoked instead of onCompleted when a loaded state is already solved.
    /// </summary>
    [SerializeField] public UnityEvent onCompletedFromSave;

    public bool IsDone { get; set; }


    /// <summary>
    /// Current tank contents: each source stays within 0 and its capacity, and fuelLevel10 stays
    /// within 0 and 10.
    /// </summary>
    private int fuelLevel3;
    private int fuelLevel5;
    private int fuelLevel10;

    private TankButtonPanelSaveData saveData;

    /// <summary>
    /// Handles for the running fades, kept so that a new fade on the same bar stops the old one
    /// first and OnDestroy can stop them.
    /// </summary>
    private Coroutine fuelLevel3coroutine;
    private Coroutine fuelLevel5coroutine;
    private Coroutine fuelLevel10coroutine;

    /// <summary>
    /// Delayed refill fades for the source bars; cancelled if that source is poured again before
    /// they finish.
    /// </summary>
    private Coroutine fuelLevel3_Fullfillcoroutine;
    private Coroutine fuelLevel5_Fullfillcoroutine;
    /// <summary>
    /// The pending delayed callback from ResetButtons; a new press replaces it, so only the latest
    /// press's callback runs.
    /// </summary>
    private Coroutine resetButtons;

    private void Awake()
    {
        saveData = new TankButtonPanelSaveData();
        // Start state: both sources full, target empty. Bars and texts are set directly, without
        // animation.
        fuelLevel3 = 3;
        fuelLevel5 = 5;
        fuelLevel10 = 0;

        progressorFuel3.SetProgress(fuelLevel3 / 3f);
        progressorFuel5.SetProgress(fuelLevel5 / 5f);
        progressorFuel10.SetProgress(fuelLevel10 / 10f);

        fuel3_Text.text = fuelLevel3.ToString();
        fuel5_Text.text = fuelLevel5.ToString();
        fuel10_Text.text = fuelLevel10.ToString();
    }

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

        // Presses are ignored once the panel is solved; onClick is invoked only for accepted
        // presses.
        button_fuel3.Init(delegate
        {
            if (!IsDone)
            {
                ChangeButtonFuel3_State();

                onClick?.Invoke();
            }
        });

        button_fuel5.Init(delegate
        {
            if (!IsDone)
            {
                ChangeButtonFuel5_State();
                onClick?.Invoke();
            }
        });

        button_fuel10.Init(delegate
        {
            if (!IsDone)
            {
                ChangeButtonFuel10_State();
                onClick?.Invoke();
            }
        });
    }


    /// <summary>
    /// Pours from the 3 tank into the target. Nothing happens, not even ResetButtons, when the
    /// target is already at 10.
    /// </summary>
    private void ChangeButtonFuel3_State()
    {
        if (IsDone)
        {
            return;
        }


        //Fuel10
        if (fuelLevel10 < 10)
        {
            // The amount is the target's free space, capped by what the source holds. Example:
            // with 3 in the source and 8 in the target, the free space of 2 gives amount 2,
            // leaving 1 in the source.
            int amount = 10 - fuelLevel10;
            if (amount > fuelLevel3)
            {
                amount = fuelLevel3;
            }

            fuelLevel3 = fuelLevel3 - amount;

            // A pending refill fade from an earlier press is stopped so that it cannot override
            // the fade started below.
            if (fuelLevel3_Fullfillcoroutine != null)
            {
                StopCoroutine(fuelLevel3_Fullfillcoroutine);
                fuelLevel3_Fullfillcoroutine = null;
            }

            if (amount > 0)
            {
                if (fuelLevel3coroutine != null)
                {
                    StopCoroutine(fuelLevel3coroutine);
                    fuelLevel3coroutine = null;
                }

                fuelLevel3coroutine =
                    StartCoroutine(FadeProgressor(progressorFuel3, fuelLevel3 / 3f));
                onFuelLevel3Update?.Invoke(fuelLevel3);
            }

            fuelLevel10 += amount;

            if (fuelLevel10coroutine != null)
            {
                StopCoroutine(fuelLevel10coroutine);
                fuelLevel10coroutine = null;
            }

            fuelLevel10coroutine =
                StartCoroutine(FadeProgressor(progressorFuel10, fuelLevel10 / 10f));
            onFuelLevel10Update?.Invoke(fuelLevel10);
            // An emptied source is refilled at once in data. Its bar first fades to 0 over 2
            // seconds; then, after a 2.1 second delay, the refill fade fires onRefill and rises to
            // full over 1 second.
            if (fuelLevel3 == 0)
            {
                fuelLevel3 = 3;
                fuelLevel3_Fullfillcoroutine = StartCoroutine(FadeProgressor(progressorFuel3, fuelLevel3 / 3f,1,2.1f,delegate
                {
                    onRefill?.Invoke();
                }));

                // Only the target text updates now; the source text shows the refilled value when
                // the delayed callback runs.
                fuel10_Text.text = fuelLevel10.ToString();
                // 3.2 seconds outlasts the 2.1 second delay plus the 1 second refill fade, so the
                // texts and Check run after the bar is full.
                ResetButtons(3.2f);
            }
            else
            {
                ResetButtons(2f);
            }

        }

       
    }

    /// <summary>
    /// Same pouring rules as the 3 tank, applied to the 5 tank.
    /// </summary>
    private void ChangeButtonFuel5_State()
    {
        if (IsDone)
        {
            return;
        }

//Fuel10
        if (fuelLevel10 < 10)
        {
            // Example from the start state: the target holds 0, so the free space of 10 is capped
            // to 5; the 5 tank empties and the target holds 5.
            int amount = 10 - fuelLevel10;
            if (amount > fuelLevel5)
            {
                amount = fuelLevel5;
            }

            fuelLevel5 = fuelLevel5 - amount;

            if (fuelLevel5_Fullfillcoroutine != null)
            {
                StopCoroutine(fuelLevel5_Fullfillcoroutine);
                fuelLevel5_Fullfillcoroutine = null;
            }

            if (amount > 0)
            {
                if (fuelLevel5coroutine != null)
                {
                    StopCoroutine(fuelLevel5coroutine);
                    fuelLevel5coroutine = null;
                }

                fuelLevel5coroutine =
                    StartCoroutine(FadeProgressor(progressorFuel5, fuelLevel5 / 5f));
                onFuelLevel5Update?.Invoke(fuelLevel5);
            }

            fuelLevel10 += amount;

            if (fuelLevel10coroutine != null)
            {
                StopCoroutine(fuelLevel10coroutine);
                fuelLevel10coroutine = null;
            }

            fuelLevel10coroutine =
                StartCoroutine(FadeProgressor(progressorFuel10, fuelLevel10 / 10f));
            onFuelLevel10Update?.Invoke(fuelLevel10);

            // Here onRefill fires at once and again when the 2 second refill delay ends. The
            // ResetButtons delay of 3 seconds equals that delay plus the 1 second fade.
            if (fuelLevel5 == 0)
            {
                onRefill?.Invoke();
                fuelLevel5 = 5;

                fuelLevel5_Fullfillcoroutine = StartCoroutine(FadeProgressor(progressorFuel5, fuelLevel5 / 5f,1,2f,delegate
                {
                    onRefill?.Invoke();
                }));

                fuel10_Text.text = fuelLevel10.ToString();
                ResetButtons(3f);
            }
            else
            {
                ResetButtons(2f);
            }

        }
    }

    /// <summary>
    /// Empties the target with a fade; the source tanks are untouched.
    /// </summary>
    private void ChangeButtonFuel10_State()
    {
        if (IsDone)
        {
            return;
        }

        fuelLevel10 = 0;

        if (fuelLevel10coroutine != null)
        {
            StopCoroutine(fuelLevel10coroutine);
            fuelLevel10coroutine = null;
        }

        fuelLevel10coroutine =
            StartCoroutine(FadeProgressor(progressorFuel10, fuelLevel10 / 10f));
        onFuelLevel10Update?.Invoke(fuelLevel10);
        ResetButtons(2f);
    }

    /// <summary>
    /// Calls ChangeButtonState(true) on all three buttons at once. After the delay, it sets the 3
    /// and 5 buttons to false unless the target is full at 10, and sets the 10 button to false.
    /// </summary>
    private void ResetButtons(float delay)
    {
        if (IsDone)
        {
            return;
        }

        button_fuel3.ChangeButtonState(true);
        button_fuel5.ChangeButtonState(true);
        button_fuel10.ChangeButtonState(true);

        // Stopping the earlier pending callback means rapid presses run Check only once, after the
        // last press's delay.
        if (resetButtons != null)
        {
            StopCoroutine(resetButtons);
            resetButtons = null;
        }
        resetButtons = StartCoroutine(Delay(delegate
        {
            if (!IsDone)
            {
                if (fuelLevel10 != 10)
                {
                    button_fuel3.ChangeButtonState(false);
                }
                else
                {
                    button_fuel3.ChangeButtonState(true);
                }

                if (fuelLevel10 != 10)
                {
                    button_fuel5.ChangeButtonState(false);
                }
                else
                {
                    button_fuel5.ChangeButtonState(true);
                }

                button_fuel10.ChangeButtonState(false);
            }

            // The texts are refreshed after the delay even if the panel is done by then.
            fuel3_Text.text = fuelLevel3.ToString();
            fuel5_Text.text = fuelLevel5.ToString();
            fuel10_Text.text = fuelLevel10.ToString();

            // Completion is detected only here, after the delay, not at the moment of pouring.
            Check();
        }, delay));
    }

    /// <summary>
    /// Solved exactly when the target holds 7. The hint is raised only on the first solve; IsDone
    /// is then set and onCompleted invoked before the collection update.
    /// </summary>
    public void Check()
    {
        if (fuelLevel10 == 7)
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

            IsDone = true;
            onCompleted?.Invoke();

            if (!_ItemCollection.Contains((int) _collectionType))
            {
                _ItemCollection.Add((int) _collectionType);
            }

            ItemCollectionEvent?.Raise(_collectionType);
        }
    }
    
    
    /// <summary>
    /// Decides from the restored target level alone, not from the saved isDone flag: a level of 7
    /// marks the panel done and fires onCompletedFromSave, without the hint.
    /// </summary>
    public void CheckFromSave()
    {
        if (fuelLevel10 == 7)
        {
            IsDone = true;
            onCompletedFromSave?.Invoke();

            if (!_ItemCollection.Contains((int) _collectionType))
            {
                _ItemCollection.Add((int) _collectionType);
            }

            ItemCollectionEvent?.Raise(_collectionType);
        }
    }

    /// <summary>
    /// Copies the current state into the reused saveData. During a refill animation, the source
    /// level is already the refilled value.
    /// </summary>
    public BaseSaveData GetSaveData()
    {
        saveData.isDone = IsDone;
        saveData.fuelLevel3 = fuelLevel3;
        saveData.fuelLevel5 = fuelLevel5;
        saveData.fuelLevel10 = fuelLevel10;
        return saveData;
    }

    /// <summary>
    /// Casts the first entry with this panel's saveID to TankButtonPanelSaveData, which throws for
    /// another save type. Bars and texts are then set directly, without fades. When nothing
    /// matches, the start state stays.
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
                       
                        saveData = (TankButtonPanelSaveData) levelObject;

                        fuelLevel3 = saveData.fuelLevel3;
                        
                        fuelLevel5 = saveData.fuelLevel5;
                        
                        fuelLevel10 = saveData.fuelLevel10;

                        progressorFuel3.SetProgress(fuelLevel3 / 3f);
                        progressorFuel5.SetProgress(fuelLevel5 / 5f);
                        progressorFuel10.SetProgress(fuelLevel10 / 10f);

                        fuel3_Text.text = fuelLevel3.ToString();
                        fuel5_Text.text = fuelLevel5.ToString();
                        fuel10_Text.text = fuelLevel10.ToString();

                        // The loaded isDone is applied before CheckFromSave, which can still set
                        // it to true when the target holds 7.
                        IsDone = saveData.isDone;

                        CheckFromSave();

                        return;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Stops every stored coroutine and clears its handle.
    /// </summary>
    private void OnDestroy()
    {
        if (resetButtons != null)
        {
            StopCoroutine(resetButtons);
            resetButtons = null;
        }

        if (fuelLevel3coroutine != null)
        {
            StopCoroutine(fuelLevel3coroutine);
            fuelLevel3coroutine = null;
        }
            
        if (fuelLevel5coroutine != null)
        {
            StopCoroutine(fuelLevel5coroutine);
            fuelLevel5coroutine = null;
        }

        if (fuelLevel10coroutine != null)
        {
            StopCoroutine(fuelLevel10coroutine);
            fuelLevel10coroutine = null;
        }
            
        if (fuelLevel3_Fullfillcoroutine != null)
        {
            StopCoroutine(fuelLevel3_Fullfillcoroutine);
            fuelLevel3_Fullfillcoroutine = null;
        }

        if (fuelLevel5_Fullfillcoroutine != null)
        {
            StopCoroutine(fuelLevel5_Fullfillcoroutine);
            fuelLevel5_Fullfillcoroutine = null;
        }
        
    }
    
    /// <summary>
    /// Runs the callback after the delay, counted in scaled time as WaitForSeconds does.
    /// </summary>
    private IEnumerator Delay(UnityAction onDelay, float delay)
    {
        yield return new WaitForSeconds(delay);
        onDelay?.Invoke();
    }

    /// <summary>
    /// Waits for the delay, runs the callback, then reads the bar's current Value as the start and
    /// lerps toward dest. Each frame, progress grows by TimeScaleController.DeltaTime / duration;
    /// for example, duration 1 with steps of 0.02 takes about 50 frames. The final SetValue lands
    /// exactly on dest, because the loop can stop short of 1.
    /// </summary>
    private IEnumerator FadeProgressor(Progressor progressor, float dest, float duration = 2f, float delay = 0f,
        UnityAction onDelayEnd = null)
    {
        yield return new WaitForSeconds(delay);
        onDelayEnd?.Invoke();
        float progress = 0;
        float startValue = progressor.Value;
        while (progress <= 1)
        {
            progressor.SetProgress(Mathf.Lerp(startValue, dest, progress));
            progress += TimeScaleController.DeltaTime / duration;
            yield return null;
        }

        progressor.SetValue(dest);
    }
    
    /// <summary>
    /// Save record holding the three levels and the solved flag.
    /// </summary>
    [System.Serializable]
    public class TankButtonPanelSaveData : BaseSaveData
    {
        [SerializeField] public int fuelLevel3;
        [SerializeField] public int fuelLevel5;
        [SerializeField] public int fuelLevel10;
        
        [SerializeField] public bool isDone;
    }
}
