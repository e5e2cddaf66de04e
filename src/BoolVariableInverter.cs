/*
 * Flips the value held in a shared BoolVariable asset each time Invert is called.
 */
using DG.Tweening;
using ScriptableObjectArchitecture;
using TMPro;
using UnityEngine;

public class BoolVariableInverter : MonoBehaviour
{
    [SerializeField] public BoolVariable _variableToInvert;

    public void Invert()
    {
        _variableToInvert.Value = !_variableToInvert;
    }
}
