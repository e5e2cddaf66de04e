/*
 * Implements a one-shot interactable button that toggles an item's CollectionType in a shared
 * IntCollection. Interact runs only while the button is marked in range through SetIsInRange and
 * has not yet been used. With a linked elevator that is off, it adds the type and raises the add
 * event. With one that is on, it removes the type and raises the remove event. With no elevator,
 * it always adds. ResetInteract or ResetInteractWithType reopen the button.
 */
using System;
using System.Collections.Generic;
using static TalnoDex.Scripts.Collectable;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class LevelObjectElevatorButton : MonoBehaviour, IObjectInteractable
{
    [SerializeField]
    private IntCollection _ItemCollection;
    [SerializeField]
    public string _ActionText;
    [SerializeField]
    private CollectionType _collectionType;
    [SerializeField]
    private CollectionTypeUnityEvent _OnCollectionTypeToAdd;
    [SerializeField]
    private CollectionTypeUnityEvent _OnCollectionTypeToRemove;
    [Header("Event")]
    [SerializeField]
    UnityEvent onButtonTrigger;
    [SerializeField]
    UnityEvent onButtonReset;

    [SerializeField] public LevelObjectElevator elevator;
    public bool WasInteracted { get; set; }
    public string ActionText { get; set; }
    public int RequiredPlayerLevel { get; set; }
    bool isInRange;
    
    public void Awake()
    {
        // Copies the serialized text into the interface property, so callers reading ActionText
        // see the Inspector value.
        this.ActionText = this._ActionText;
    }
    public void Interact()
    {
        if (this.isInRange && !this.WasInteracted)
        {
            this.onButtonTrigger?.Invoke();

            if (elevator != null)
            {
                if(elevator._isOn == false)
                {
                   
                    // The Contains check keeps the type from being added twice; the add event
                    // fires even when the type was already present.
                    if (!this._ItemCollection.Contains((int)this._collectionType))
                    {
                        this._ItemCollection.Add((int)this._collectionType, true);
                    }
                    this._OnCollectionTypeToAdd?.Invoke(_collectionType);
                }
                else
                {
                   
                    if (this._ItemCollection.Contains((int)this._collectionType))
                    {
                        this._ItemCollection.Remove((int)this._collectionType);
                    }

                    this._OnCollectionTypeToRemove?.Invoke(_collectionType);
                }
            }
            else
            {
               
                if (!this._ItemCollection.Contains((int)this._collectionType))
                {
                    this._ItemCollection.Add((int)this._collectionType, true);
                }
                this._OnCollectionTypeToAdd?.Invoke(_collectionType);
            }
           

            // Set after every branch, so later calls do nothing until a reset.
            this.WasInteracted = true;
        }
    }
    /// <summary>
    /// Fires only onButtonTrigger, with no range check, no collection change and no change to
    /// WasInteracted.
    /// </summary>
    public void ForceInteract()
    {
        this.onButtonTrigger?.Invoke();
    }

    public void SetIsInRange(bool inRange)
    {
        this.isInRange = inRange;
    }

    public bool IsInRange()
    {
        return this.isInRange;
    }
    
    public void ResetInteract()
    {
        this.WasInteracted = false;
        this.onButtonReset?.Invoke();
    }
    
    public void ResetInteractWithType(CollectionType collectionType)
    {
        // Only a reset carrying this button's type reopens it.
        if (collectionType != this._collectionType)
        {
            return;
        }

        this.WasInteracted = false;
        this.onButtonReset?.Invoke();
    }
    
    public void TriggerChallengeEvent()
    {
    }
}
