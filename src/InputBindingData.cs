/*
 * Serializable binding record linking an input action to a key string and a required level
 * integer.
 */
using System;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class InputBindingData
{
	[SerializeField]
	public InputHelper.ActionID inputAction;

	[SerializeField]
	public string key;

	[SerializeField]
	public int requiredLevel;
}
