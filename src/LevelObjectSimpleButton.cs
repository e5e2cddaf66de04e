/*
 * A button that raises a UnityEvent on Interact when the player is in range, a cooldown has passed
 * and uses remain. Elapsed time is accumulated in Update from TimeScaleController.DeltaTime.
 */
using UnityEngine;
using UnityEngine.Events;
using TalnoDex.Scripts.Player;
using Lean.Pool;
using DG.Tweening;
using TalnoDex;

//simple button that can be interacted with to trigger any effect
public class LevelObjectSimpleButton : MonoBehaviour, IObjectInteractable
{
    [SerializeField]
    public string _ActionText;

    [SerializeField]
    bool lockInteractState = true;
    [SerializeField]
    float availableAgainTime = 0.5f;

    /// <summary>
    /// -1 means unlimited uses. Any positive value counts down, and at 0, or any other negative
    /// value, Interact raises onButtonDisabled instead.
    /// </summary>
    [SerializeField]
    int maxAmount = -1;

    [SerializeField]
    UnityEvent onButtonTrigger;
    [SerializeField]
    UnityEvent onButtonDisabled;

    public bool WasInteracted { get; set; }
    public string ActionText { get; set; }
    public int RequiredPlayerLevel { get; set; }

    bool isInRange = false;

    float _playTime;
    float _currentTime;
    int currentAmount;

    public void Awake()
    {
        _playTime = 0;
        _currentTime = 0;
        ActionText = _ActionText;
        currentAmount = maxAmount;
    }

    public void Interact()
    {
        // Both clocks start at 0, so even the first trigger needs more than availableAgainTime of
        // accumulated time. With 0.5, a press at 0.4 is ignored and one at 0.6 fires.
        if(_currentTime - _playTime > availableAgainTime)
        {
            if (isInRange && !WasInteracted) {
                if (currentAmount > 0 || currentAmount == -1) {
                    onButtonTrigger?.Invoke();
                    // When this is set, further presses are ignored until ResetInteract is called.
                    if (lockInteractState)
                        WasInteracted = true;

                    _playTime = _currentTime;
                    if (currentAmount > 0)
                    {
                        currentAmount -= 1;
                    } 
                }
                else {
                    onButtonDisabled?.Invoke();
                }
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

    public void ResetInteract()
    {
        WasInteracted = false;
    }

    private void Update()
    {
        _currentTime += TimeScaleController.DeltaTime;

    }

    public void TriggerChallengeEvent() { }
}
