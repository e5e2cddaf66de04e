/*
 * Serializable tutorial hint payload pairing a LocKey string with an InputHelper action
 * identifier.
 */
using System;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;

[Serializable]
public class TutorialHintData
{
	public string LocKey;

	public InputHelper.ActionID ActionID;
}
