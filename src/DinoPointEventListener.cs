/*
 * Listener component that forwards a DinoPointEvent's DinoPoint to a UnityEvent.
 */
using UnityEngine;
using ScriptableObjectArchitecture;

public class DinoPointEventListener : BaseGameEventListener<DinoPoint, DinoPointEvent, DinoPointUnityEvent> { }
