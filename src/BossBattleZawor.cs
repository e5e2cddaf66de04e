/*
 * Runs an interactable valve through three states: Ready, Active and Cooldown. Interact, when
 * allowed, marks it used and starts a coroutine that counts the stream time down and raises
 * onCooldownStart. StartCooldown, which this class never calls itself, replaces that timer with a
 * cooldown countdown that raises onCooldownEnd. The state, both remaining times and the
 * interaction and range flags are mirrored into a ZaworSaveData object. GetSaveData hands that
 * object out, and LoadFromString finds its entry by save ID, restores it and resumes whichever
 * countdown was running.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class BossBattleZawor : MonoBehaviour, ISaveLoadObject, IObjectInteractable
{
    [SerializeField] public string _ActionText;
    [SerializeField] private UnityEvent onAwake;
    [SerializeField] private UnityEvent onLeaverTrigger;
    [SerializeField] private UnityEvent onCooldownStart;
    [SerializeField] private UnityEvent onCooldownEnd;

    [SerializeField] public float StreamTime = 10f;
    [SerializeField] public float CooldownTime = 30f;

    private bool isInRange;
    private bool fromSave;
    private float _streamTime;
    private float _cooldownTime;
    /// <summary>
    /// Changes only in Awake, Interact, StartCooldown and LoadFromString; neither coroutine sets it
    /// when its countdown ends.
    /// </summary>
    private ZaworState _zaworState;
    private Coroutine startZawor;
    private Coroutine cooldownZawor;
    /// <summary>
    /// Created in Awake, so every method that writes into it depends on Awake having run first.
    /// </summary>
    private ZaworSaveData saveData;

    public bool WasInteracted { get; set; }
    public string ActionText { get; set; }
    public int RequiredPlayerLevel { get; set; }

    public void Awake()
    {
        _streamTime = StreamTime;
        _cooldownTime = 0f;
        _zaworState = ZaworState.Ready;
        ActionText = _ActionText;
        saveData = new ZaworSaveData { wasInteracted = WasInteracted };
        onAwake?.Invoke();
    }

    private void Start()
    {
        InitSaveID();
    }

    private void InitSaveID()
    {
        var saveIdComponent = GetComponent<SaveIDComponent>();
        if (saveIdComponent != null)
        {
            saveData.saveID = saveIdComponent.saveID;
        }
    }

    public void Interact()
    {
        // Ignores the call when the player is out of range or the valve was already used. A true
        // fromSave bypasses both checks.
        if ((!isInRange || WasInteracted) && !fromSave)
            return;

        onLeaverTrigger?.Invoke();
        WasInteracted = true;
        saveData.wasInteracted = true;
        _streamTime = StreamTime;
        _cooldownTime = 0f;
        _zaworState = ZaworState.Active;

        // Both coroutines are stopped before the new one starts, so at most one countdown is ever
        // changing the timers.
        if (cooldownZawor != null)
        {
            StopCoroutine(cooldownZawor);
            cooldownZawor = null;
        }

        if (startZawor != null)
        {
            StopCoroutine(startZawor);
            startZawor = null;
        }

        startZawor = StartCoroutine(ZaworUpdate());
    }

    public BaseSaveData GetSaveData()
    {
        // Timers are truncated to whole units on save: 7.8 remaining is stored as 7, so a reload
        // resumes slightly earlier.
        saveData._streamTime = (int)_streamTime;
        saveData._cooldownTime = (int)_cooldownTime;
        saveData._zaworState = _zaworState;
        return saveData;
    }

    public void LoadFromString(GameData data)
    {
        // Called again here because loading may happen before Start has copied the save ID, and
        // the match below needs it.
        InitSaveID();

        var levelObjects = data?.levelSaveData?.levelObjects;
        if (levelObjects == null || levelObjects.Count <= 0)
            return;

        foreach (var levelObject in levelObjects)
        {
            if (levelObject.saveID != saveData.saveID)
                continue;

            // The whole saveData object is replaced by the loaded entry, which is assumed to be a
            // ZaworSaveData; a different type makes this cast throw.
            saveData = (ZaworSaveData)levelObject;
            isInRange = saveData.isInRange;
            WasInteracted = saveData.wasInteracted;
            _streamTime = saveData._streamTime;
            _cooldownTime = saveData._cooldownTime;
            _zaworState = saveData._zaworState;

            // Only the countdown that was running resumes, using the restored remaining time; a
            // Ready state starts nothing.
            if (_zaworState == ZaworState.Active)
            {
                if (cooldownZawor != null)
                {
                    StopCoroutine(cooldownZawor);
                    cooldownZawor = null;
                }

                if (startZawor != null)
                {
                    StopCoroutine(startZawor);
                    startZawor = null;
                }

                startZawor = StartCoroutine(ZaworUpdate());
            }
            else if (_zaworState == ZaworState.Cooldown)
            {
                if (startZawor != null)
                {
                    StopCoroutine(startZawor);
                    startZawor = null;
                }

                if (cooldownZawor != null)
                {
                    StopCoroutine(cooldownZawor);
                    cooldownZawor = null;
                }

                cooldownZawor = StartCoroutine(CooldownUpdate());
            }

            // Stops at the first entry whose ID matches, so duplicate IDs after it are ignored.
            return;
        }
    }

    /// <summary>
    /// Always restarts the cooldown from the full CooldownTime, discarding any remaining stream or
    /// cooldown time.
    /// </summary>
    public void StartCooldown()
    {
        _zaworState = ZaworState.Cooldown;
        _cooldownTime = CooldownTime;

        if (startZawor != null)
        {
            StopCoroutine(startZawor);
            startZawor = null;
        }

        if (cooldownZawor != null)
        {
            StopCoroutine(cooldownZawor);
            cooldownZawor = null;
        }

        cooldownZawor = StartCoroutine(CooldownUpdate());
    }

    /// <summary>
    /// Subtracts TimeScaleController.DeltaTime once per frame. A restored time of 0 skips the loop
    /// and fires onCooldownStart on the first step.
    /// </summary>
    public IEnumerator ZaworUpdate()
    {
        while (_streamTime > 0f)
        {
            _streamTime -= TimeScaleController.DeltaTime;
            yield return null;
        }

        onCooldownStart?.Invoke();
    }

    public IEnumerator CooldownUpdate()
    {
        while (_cooldownTime > 0f)
        {
            _cooldownTime -= TimeScaleController.DeltaTime;
            yield return null;
        }

        onCooldownEnd?.Invoke();
    }

    /// <summary>
    /// Also written to saveData so the range flag is saved and restored with the rest.
    /// </summary>
    public void SetIsInRange(bool inRange)
    {
        isInRange = inRange;
        saveData.isInRange = inRange;
    }

    public bool IsInRange()
    {
        return isInRange;
    }

    /// <summary>
    /// Clears the used flag, which lets Interact pass its guard again when in range.
    /// </summary>
    public void ResetInteracted()
    {
        WasInteracted = false;
        saveData.wasInteracted = false;
    }

    /// <summary>
    /// Draws a debug cube every frame: green once the valve has been used, red before that.
    /// </summary>
    private void Update()
    {
        var color = WasInteracted ? Color.green : Color.red;
        Popcron.Gizmos.Cube(transform.position, Quaternion.identity, Vector3.one * 0.5f, color, false);
    }

    public void TriggerChallengeEvent()
    {
    }

    [System.Serializable]
    public class ZaworSaveData : BaseSaveData
    {
        [SerializeField] public int _streamTime;
        [SerializeField] public int _cooldownTime;
        [SerializeField] public ZaworState _zaworState;
        [SerializeField] public bool wasInteracted;
        [SerializeField] public bool isInRange;
    }

    public enum ZaworState
    {
        Ready,
        Active,
        Cooldown
    }
}
