/*
 * Serializable UnityEvent taking a DinoPoint, so responses can be wired in the Inspector.
 */
using UnityEngine.Events;

[System.Serializable]
public sealed class DinoPointUnityEvent : UnityEvent<DinoPoint> { }
