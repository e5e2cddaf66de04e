/*
 * Raises a tutorial hint carrying the localization key and the input action. It fires when an
 * object on the named layer enters the trigger while enabled. GetKeyName finds the element mapped
 * to the action's positive pole in the default category for the current controller. It returns
 * that element's identifier ID as text, or an empty string when no mapping is found.
 */
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;
using Rewired;

public class TutorialObject : MonoBehaviour
{
    [SerializeField]
    private string _TutorialKey;

    [BackgroundColorELVARO(1f, 0f, 0f, 1f)]
    [SerializeField]
    private InputHelper.ActionID _ActionID;

    [BackgroundColorELVARO(0, 0, 1f, 1f)]
    [SerializeField]
    private PlayerInputActionsVariable _playerInputActionsVariable;

    [SerializeField]
    private ControllerVariable _controllerVariable;

    [SerializeField]
    private string collideLayerName = "ThirdPerson";

    [BackgroundColorELVARO]
    [SerializeField]
    private TutorialHintDataUnityEvent _OnTutorialDataEventTrigger;

    [BackgroundColorELVARO()]
    [SerializeField]
    private bool _IsEnabled = true;

    private void OnTriggerEnter(Collider other)
    {
        if (_IsEnabled)
        {
            // The layer index is looked up by name on every entry.
            if (other.gameObject.layer == LayerMask.NameToLayer(collideLayerName))
            {
                _OnTutorialDataEventTrigger.Invoke(new TutorialHintData { LocKey = _TutorialKey, ActionID = _ActionID });
            }
        }
    }

    /// <summary>
    /// Get key name based on _ActionID.
    /// </summary>
    private string GetKeyName()
    {
        // Uses whatever input actions and controller the shared variables hold at call time.
        ActionElementMap actionElementMap = InputHelper.GetActionElementMapForController(_playerInputActionsVariable.Value, _ActionID, _controllerVariable.Value, Pole.Positive, InputHelper.ActionCategory.Default);
        if (actionElementMap != null)
        {
            return actionElementMap.elementIdentifierId.ToString();
        }
      
        return string.Empty;
    }
}
