/*
 * Gives scene objects a listener component for MovementModeEvent plus the serializable UnityEvent
 * that forwards the raised movement mode.
 */
using System;
using TalnoDex.Scripts.NonPlayer;
using ScriptableObjectArchitecture;
using UnityEngine.Events;

public class MovementModeEventListener : BaseGameEventListener<NonPlayerController.MovementMode, MovementModeEvent, MovementModeUnityEvent>
{
}

[Serializable]
public sealed class MovementModeUnityEvent : UnityEvent<NonPlayerController.MovementMode>
{
}
