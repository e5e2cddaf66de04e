/*
 * Once the player holds the item of type _EmmiterTrigger, this object reports the player's scaled
 * distance every frame the player is within distanceTrigger. Checktem arms it a single time by
 * setting WasInteracted, and Update does nothing before then or during the level-end cutscene.
 */
using static TalnoDex.Scripts.Collectable;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;

public class LevelObjectEventEmmiter : MonoBehaviour
{
    [SerializeField] private IntCollection _ItemCollection;
    [SerializeField] private CollectionType _EmmiterTrigger;
    [SerializeField] float distanceTrigger = 5;
    [SerializeField] float multiplier = 1f;
    [SerializeField] private GameObjectVariable _player;
    
    [Header("Event")] 
    [SerializeField] FloatUnityEvent onEventTrigger;
    [SerializeField] UnityEvent onCheckValid;

    public bool WasInteracted { get; set; }
    private bool isChecked = false;

    public bool HasItem()
    {
        // True only before arming and while the collection holds the trigger type.
        return !WasInteracted && this._ItemCollection.List.Contains((int)_EmmiterTrigger);
    }

    public void Update()
    {
        if (StartLevelEndCutscene.isPlaying || _player.Value == null || WasInteracted == false)
        {
            return;  
        }

        var dist = CalcDist();
 
        // For example, with distanceTrigger 5 and multiplier 2, a player 3 units away sends 6; at
        // 5 or more nothing is sent.
        if (dist < distanceTrigger)
        {
            onEventTrigger?.Invoke(dist * multiplier);
        }
    }

    float CalcDist()
    {
        Vector3 playerPos = _player.Value != null ? _player.Value.transform.position : transform.position;
        return Vector3.Distance(transform.position, playerPos);
    }

    public void Checktem()
    {
        if (!isChecked)
        {
            if (this._ItemCollection.List.Contains((int)_EmmiterTrigger))
            {
                WasInteracted = true;
                onCheckValid?.Invoke();
                isChecked = true;
            }
        }
    }
}
