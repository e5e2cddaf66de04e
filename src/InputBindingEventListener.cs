/*
 * Listener component for InputBindingEvent plus the serializable UnityEvent that hands the binding
 * data to callbacks.
 */
using System;
using ScriptableObjectArchitecture;
using UnityEngine.Events;

public class InputBindingEventListener : BaseGameEventListener<InputBindingData, InputBindingEvent, InputBindingUnityEvent>
{
}

[Serializable]
public sealed class InputBindingUnityEvent : UnityEvent<InputBindingData>
{
}
