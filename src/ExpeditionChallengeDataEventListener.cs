/*
 * Provides the listener component for ExpeditionChallengeDataEvent and the serializable UnityEvent
 * it invokes, so inspector-assigned callbacks receive the raised challenge data.
 */
using System;
using static TalnoDex.Scripts.Collectable;
using ScriptableObjectArchitecture;
using UnityEngine.Events;

public class ExpeditionChallengeDataEventListener : BaseGameEventListener<ExpeditionChallengeData, ExpeditionChallengeDataEvent, ExpeditionChallengeDataUnityEvent>
{
}

[Serializable]
public sealed class ExpeditionChallengeDataUnityEvent : UnityEvent<ExpeditionChallengeData>
{
}
