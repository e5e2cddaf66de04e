/*
 * Listener component for TutorialHintDataEvent and the serializable UnityEvent that passes the
 * hint data to inspector callbacks.
 */
using System;
using ScriptableObjectArchitecture;
using UnityEngine.Events;

public class TutorialHintDataEventListener : BaseGameEventListener<TutorialHintData, TutorialHintDataEvent, TutorialHintDataUnityEvent>
{
}

[Serializable]
public sealed class TutorialHintDataUnityEvent : UnityEvent<TutorialHintData>
{
}
