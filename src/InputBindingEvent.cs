/*
 * Declares a game event asset that raises InputBindingData, created from the Game Events menu.
 */
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "InputBindingEvent.asset", menuName = "Game Events/InputBindingEvent", order = 121)]
public class InputBindingEvent : GameEventBase<InputBindingData>
{
}
