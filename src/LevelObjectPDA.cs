/*
 * Lets the player read a PDA once per reset. When the player is in range and the game is not
 * paused, Interact publishes the PDA's details key to a shared string variable, fires
 * onPDAInteract and records the PDA id in the HUB.
 */
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;

public class LevelObjectPDA : MonoBehaviour, IObjectInteractable
{
    [SerializeField] public string _ActionText;
    [SerializeField] public StringVariable _MemoKey;
    [SerializeField] public PDA_Info pda;
    private bool isInRange;
    [SerializeField] private UnityEvent onPDAInteract;
    [SerializeField] private UnityEvent onPDADownloaded;
    public bool WasInteracted { get; set; }
    public string ActionText { get; set; }
    public int RequiredPlayerLevel { get; set; }

    public void Awake()
    {
        ActionText = _ActionText;
        WasInteracted = false;
    }
    
    public void SetIsInRange(bool inRange)
    {
        isInRange = inRange;
    }

    public bool IsInRange()
    {
        return isInRange;
    }

    public void Interact()
    {
        if (TimeScaleController.IsGamePaused)
        {
            return;
        }
        if (isInRange)
        {
            if (!WasInteracted)
            {
                // The key is set before onPDAInteract fires, so listeners read the new memo.
                _MemoKey.Value = pda.detailsKey;
                onPDAInteract?.Invoke();
                WasInteracted = true;
                // The HasKey guard keeps the same PDA id from being added to the HUB twice.
                if (!HUBController.HasKey(pda.id,HUBController.HUBPrefType.PDA))
                {
                    HUBController.AddKey(pda.id,HUBController.HUBPrefType.PDA);
                }
                
            }
        }
    }

    /// <summary>
    /// Clears the one-shot flag so Interact works again.
    /// </summary>
    public void ResetInteracted()
    {
        WasInteracted = false;
    }

    private void Update()
    {
    }

    public void TriggerChallengeEvent()
    {
        
    }
}
