/*
 * Drives one indicator light: SetState shows at most one of two child objects, fires the matching
 * inspector event and leaves the light reachable only while it is malfunctioning. EnableLightOn
 * then acts only on that reachable light, switching it to working and firing its trigger event.
 */
using UnityEngine;
using UnityEngine.Events;

public class PowerSwitchLight : MonoBehaviour, ISaveLoadObject, IObjectInteractable
{
    public enum PowerSwitchLightState
    {
        None,
        Working,
        Malfunctioning,
    }

    protected bool isInRange;
    protected bool fromSave;

    [SerializeField] public GameObject lightWorking;
    [SerializeField] public GameObject lightMalfunctioning;
    [SerializeField] private UnityEvent onTriggered;
    [SerializeField] private UnityEvent onWorking;
    [SerializeField] private UnityEvent onMalfunctioning;

    public bool WasInteracted { get; set; }
    public bool WasCollected { get; set; }
    public string ActionText { get; set; }
    public int RequiredPlayerLevel { get; set; }

    public void SetState(PowerSwitchLightState state)
    {
        // Each call first clears reachability and hides both objects, so None leaves the light
        // dark and unreachable, and Working leaves it visible but unreachable.
        SetIsInRange(false);
        if(lightWorking.activeSelf) lightWorking.SetActive(false);
        if(lightMalfunctioning.activeSelf) lightMalfunctioning.SetActive(false);
        switch (state)
        {
            case PowerSwitchLightState.Working:
                if(!lightWorking.activeSelf) lightWorking.SetActive(true);
                onWorking?.Invoke();
                break;
            case PowerSwitchLightState.Malfunctioning:
                if(!lightMalfunctioning.activeSelf) lightMalfunctioning.SetActive(true);
                onMalfunctioning?.Invoke();
                SetIsInRange(true);
                break;
        }
    }

    public void SetIsInRange(bool inRange)
    {
        isInRange = inRange;
    }

    public void Interact()
    {
    }

    public void EnableLightOn() {
        // Acts only after SetState(Malfunctioning) or an outside SetIsInRange(true); since Working
        // clears reachability, a second call right after does nothing.
        if(isInRange)
        {
            SetState(PowerSwitchLightState.Working);
            onTriggered?.Invoke();
        }
    }

    public BaseSaveData GetSaveData()
    {
        return null;
    }

    public void LoadFromString(GameData data)
    {
    }

    public void TriggerChallengeEvent()
    {
    }

    public bool IsInRange()
    {
        return isInRange;
    }
}
