using DarkTonic.MasterAudio;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A component whose Start and Update bodies are empty, so it adds no behaviour.
/// </summary>
public class CorruptedSavePopupSetter : MonoBehaviour
{
    private void Start()
    {

    }

    private void Update()
    {

    }

}
