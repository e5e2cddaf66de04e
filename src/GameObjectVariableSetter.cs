/*
 * In Awake, stores a chosen object in a shared GameObjectVariable, so other components holding the
 * same asset can read it once this Awake has run.
 */
using ScriptableObjectArchitecture;
using UnityEngine;

public class GameObjectVariableSetter : MonoBehaviour
{
    [SerializeField] private GameObjectVariable _gameObjectVariable;
    [SerializeField] private GameObject _gameObject;

    private void Awake()
    {
        _gameObjectVariable.Value = _gameObject;
    }
}
