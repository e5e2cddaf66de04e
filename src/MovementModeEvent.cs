/*
 * Declares a game event asset that carries a NonPlayerController.MovementMode value, created from
 * the Game Events menu.
 */
using TalnoDex.Scripts.NonPlayer;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "MovementModeEvent.asset", menuName = "Game Events/MovementMode Event", order = 121)]
public class MovementModeEvent : GameEventBase<NonPlayerController.MovementMode>
{
}
