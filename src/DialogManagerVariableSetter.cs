using Doublsb.Dialog;
using ScriptableObjectArchitecture;
using UnityEngine;

/// <summary>
/// Hands the scene's DialogManager to the shared variable that dialogue triggers read, as
/// GameObjectVariableSetter does for a GameObject; a variable asset cannot point at a scene object.
/// </summary>
public class DialogManagerVariableSetter : MonoBehaviour
{
    [SerializeField] private DialogManagerVariable _dialogManagerVariable;
    [SerializeField] private DialogManager _dialogManager;

    private void Awake()
    {
        _dialogManagerVariable.Value = _dialogManager;
    }
}
