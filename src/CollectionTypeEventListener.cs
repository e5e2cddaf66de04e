/*
 * Pairs a listener component for CollectionTypeEvent with a serializable
 * UnityEvent<CollectionType>, so inspector-wired responses receive the raised value.
 */
using System;
using static TalnoDex.Scripts.Collectable;
using ScriptableObjectArchitecture;
using UnityEngine.Events;

public class CollectionTypeEventListener : BaseGameEventListener<CollectionType, CollectionTypeEvent, CollectionTypeUnityEvent>
{
}

[Serializable]
public sealed class CollectionTypeUnityEvent : UnityEvent<CollectionType>
{
}
