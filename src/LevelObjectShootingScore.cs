/*
 * Keeps a shared integer score and its on-screen label in step: Awake and ResetScore set it to
 * zero, UpdateScore adds one, and both rewrite the text.
 */
using UnityEngine;
using UnityEngine.Events;
using ScriptableObjectArchitecture;
using TMPro;

public class LevelObjectShootingScore : MonoBehaviour {

    [SerializeField]
    TextMeshPro textUI;
    [SerializeField]
    IntVariable CurrentShootingVariable;

    void Awake() {
        ResetScore();
    }
    public void ResetScore()
    {
        CurrentShootingVariable.Value = 0;
        textUI.text = "SCORE : " + CurrentShootingVariable.Value;
    }

    public void UpdateScore()
    {
        CurrentShootingVariable.Value += 1;
        textUI.text = "SCORE : " + CurrentShootingVariable.Value;
    }
}
