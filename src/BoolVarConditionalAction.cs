/*
 * Routes a shared bool variable to one of two UnityEvents: Evaluate reads the BoolReference, flips
 * the meaning when inverted is set, and fires ifTrueListeners or ifFalseListeners. Awake can
 * subscribe to value changes and evaluate at once, and Start can evaluate again.
 */
using System;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;

public class BoolVarConditionalAction : MonoBehaviour
{
	private void Awake()
	{
		if (this.subscribeToOnValueChanged)
		{
			this.condition.AddListener(new Action(this.Evaluate));
		}
		if (this.invokeOnAwake)
		{
			this.Evaluate();
		}
	}

	private void Start()
	{
		if (this.invokeOnStart)
		{
			this.Evaluate();
		}
	}

	private void OnDestroy()
	{
		// Runs even when subscribeToOnValueChanged was off; a fresh delegate to the same method
		// and instance equals the one added in Awake, so it removes that subscription.
		this.condition.RemoveListener(new Action(this.Evaluate));
	}

	public virtual void Evaluate()
	{
		this.Evaluate(this.condition.Value);
	}

	public void Evaluate(bool condition)
	{
		if (this.inverted)
		{
			if (!condition)
			{
				this.ifTrueListeners.Invoke();
				return;
			}
			this.ifFalseListeners.Invoke();
			return;
		}
		else
		{
			if (condition)
			{
				this.ifTrueListeners.Invoke();
				return;
			}
			this.ifFalseListeners.Invoke();
			return;
		}
	}

	[SerializeField]
	protected bool subscribeToOnValueChanged = true;

	[SerializeField]
	protected bool invokeOnAwake = true;

	[SerializeField]
	protected BoolReference condition;

	[SerializeField]
	protected bool inverted;

	[SerializeField]
	protected bool invokeOnStart;

	[SerializeField]
	protected UnityEvent ifTrueListeners;

	[SerializeField]
	protected UnityEvent ifFalseListeners;
}
