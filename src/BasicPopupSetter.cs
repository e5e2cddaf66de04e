/*
 * Turns UI input on or off through InputHelper around a popup's lifetime, according to the
 * serialized mode.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class BasicPopupSetter : MonoBehaviour
{
    [System.Serializable]
    public enum InputStateOverrideMode
    {
        None,
        Awake,
        Destroy,
        OnDemand,
        /// <summary>
        /// All is an alias with the same value as OnDemand, so selecting it behaves exactly as
        /// OnDemand.
        /// </summary>
        All = OnDemand
    }
    
    [SerializeField]
    private InputStateOverrideMode _InputState;

    public virtual void Awake()
    {
        // OnDemand turns UI input on at Awake and off at OnDestroy, and it is the only mode
        // OverrideInputState acts on; None never touches input.
        if (_InputState == InputStateOverrideMode.Awake || _InputState == InputStateOverrideMode.OnDemand)
        {
            InputHelper.SetUIInput(true);
        }
    }

    public virtual void OnDestroy()
    {
        if (_InputState == InputStateOverrideMode.Destroy || _InputState == InputStateOverrideMode.OnDemand)
        {
            InputHelper.SetUIInput(false);
        }
    }

    public void OverrideInputState(bool isActive)
    {
        if (_InputState == InputStateOverrideMode.OnDemand)
        {
            InputHelper.SetUIInput(isActive);
        }
    }
}
