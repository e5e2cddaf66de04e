/*
 * Declares a ScriptableObject event asset broadcasting TutorialHintData, created from the Game
 * Events asset menu.
 */
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "TutorialHintDataEvent.asset", menuName = "Game Events/TutorialHintData Event", order = 121)]
public class TutorialHintDataEvent : GameEventBase<TutorialHintData>
{
}
