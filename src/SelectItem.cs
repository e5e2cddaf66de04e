/*
 * Menu entry that shows a label and optional extra text, and forwards click, focus and unfocus to
 * callbacks handed in through Set. Select, deselect and mark raise UnityEvents wired in the
 * inspector. Selecting disables any CheckMouseOver on the same object, and deselecting enables it
 * again.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class SelectItem : MonoBehaviour
{
	[SerializeField] private Text text;
	[SerializeField] private Text extraText;

	private Action onClick;
	private Action onFocus;
	[SerializeField] private UnityEvent onSelect;
	[SerializeField] private UnityEvent onDeselect;
	[SerializeField] private UnityEvent onMark;

	private Action onUnFocus;
	private bool    cachedFocus;

	public void Set(string text, Action onClick, Action onFocus = null, Action onUnFocus = null, string extraText = null)
	{
		if (this.text != null)
		{
			this.text.text = text;
		}

		if (this.extraText != null)
		{
			this.extraText.text = extraText;
		}

		this.onClick   = onClick;
		this.onFocus   = onFocus;
		this.onUnFocus = onUnFocus;
	}

	/// <summary>
	/// Replaces only the callbacks and leaves both text fields as they were.
	/// </summary>
	public void Set(Action onClick, Action onFocus = null, Action onUnFocus = null)
	{
		this.onClick   = onClick;
		this.onFocus   = onFocus;
		this.onUnFocus = onUnFocus;
	}

	public void Click() { onClick?.Invoke(); }

	public void OnFocus()
	{
		onFocus?.Invoke();
		cachedFocus = true;
	}

	/// <summary>
	/// The unfocus callback runs only if OnFocus ran since the last unfocus, so repeated calls
	/// invoke it at most once per focus.
	/// </summary>
	public void OnUnFocus()
	{
		if (cachedFocus)
		{
			onUnFocus?.Invoke();
			cachedFocus = false;
		}
	}

	public void OnSelect()
	{
		var check = GetComponent<CheckMouseOver>();
		if (check != null)
		{
			check.enabled = false;
		}

		onSelect?.Invoke();
	}

	public void OnDeselect()
	{
		var check = GetComponent<CheckMouseOver>();
		if (check != null)
		{
			check.enabled = true;
		}

		onDeselect?.Invoke();
	}

	public void OnMark() { onMark?.Invoke(); }
}
