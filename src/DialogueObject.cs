/*
 * When an object on the named layer enters the trigger, this starts a coroutine on the shared
 * dialog manager. After the set delay, it turns the linked DialogueInfo lines into DialogData
 * entries and shows them. The trigger event fires at once, not after the delay. A coroutine
 * started on another MonoBehaviour keeps running after this object is gone, so OnDestroy stops it
 * on the manager.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Doublsb.Dialog;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;

public class DialogueObject : MonoBehaviour
{
	[BackgroundColorELVARO(0f, 0f, 1f, 1f)]
	[SerializeField]
	private DialogManagerVariable _dialogManagerVariable;

	[BackgroundColorELVARO]
	[SerializeField]
	private string collideLayerName = "ThirdPerson";

	[SerializeField]
	private DialogueInfo _dialogueInfo;

	[SerializeField]
	private float delay;

	[SerializeField]
	private UnityEvent _OnDialogueTrigger;

	private Coroutine dialogueDelayCoroutine;

	private void OnTriggerEnter(Collider other)
	{
		// The double negation reduces to a plain layer equality test; nothing runs if the manager
		// variable is empty.
		if (!(other.gameObject.layer != LayerMask.NameToLayer(collideLayerName)) && _dialogManagerVariable.Value != null)
		{
			dialogueDelayCoroutine = _dialogManagerVariable.Value.StartCoroutine(DelaySpawn(delegate
			{
				Trigger();
			}, delay));
			_OnDialogueTrigger?.Invoke();
		}
	}

	private void OnDestroy()
	{
		if (dialogueDelayCoroutine != null)
		{
			// The manager may already be gone, so it is checked first; the handle is cleared
			// either way.
			if (_dialogManagerVariable.Value != null) _dialogManagerVariable.Value.StopCoroutine(dialogueDelayCoroutine);
			dialogueDelayCoroutine = null;
		}
	}

	private void Trigger()
	{
		List<DialogData> list = new List<DialogData>();
		if (_dialogueInfo != null)
		{
			// Timing is passed as inline wait tags, and invariant culture keeps the decimal point,
			// so 0.5 becomes "/wait:0.5/" and not "/wait:0,5/".
			string startWait = "/wait:" + _dialogueInfo._WaitAtStart.ToString(CultureInfo.InvariantCulture) + "/";
			for (int i = 0; i < _dialogueInfo._Datas.Count; i++)
			{
				string endWait = "/wait:" + _dialogueInfo._Datas[i].waitAtTheEnd.ToString(CultureInfo.InvariantCulture) + "/";
				if (!string.IsNullOrEmpty(_dialogueInfo._Datas[i]._Line))
				{
					string text = "Story/" + _dialogueInfo._Datas[i]._Line;
					if (string.IsNullOrEmpty(text))
					{
						continue;
					}
					// Only the first line gets the start wait and its own speed in the first speed
					// slot; later lines pass 0.1 and an empty start tag.
					if (i == 0)
					{
						DialogData item = new DialogData(text, _dialogueInfo._Character.ToString(), null, isAsk: false, _dialogueInfo._Datas[i].speed, _dialogueInfo._Datas[i].speed, _dialogueInfo._Datas[i]._VoiceClip, startWait, endWait);
						list.Add(item);
					}
					else
					{
						DialogData item2 = new DialogData(text, _dialogueInfo._Character.ToString(), null, isAsk: false, 0.1f, _dialogueInfo._Datas[i].speed, _dialogueInfo._Datas[i]._VoiceClip, string.Empty, endWait);
						list.Add(item2);
					}
				}
			}
		}
		// Nothing is shown when no asset is set or every line is empty.
		if (list.Count > 0)
		{
			_dialogManagerVariable.Value.Show(list, 23);
		}
	}

	/// <summary>
	/// Throws if no DialogueInfo is assigned.
	/// </summary>
	public DIALOGUE_ID GetDialogueID()
	{
		return _dialogueInfo._ID;
	}

	private IEnumerator DelaySpawn(UnityAction action, float time)
	{
		yield return new WaitForSeconds(time);
		action?.Invoke();
	}
}
