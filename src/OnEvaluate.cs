/*
 * Serializable UnityEvent<bool>, so inspector-wired callbacks receive an evaluated condition's
 * result.
 */
using System;
using UnityEngine.Events;

[Serializable]
public class OnEvaluate : UnityEvent<bool>
{
}
