/*
 * Compares a float variable with compareToValue using the selected operator, then fires onTrue or
 * onFalse followed by onEvaluate with the boolean result. The callback field picks which lifecycle
 * message runs the check, and subscribeOnValueChanged also re-runs it whenever either
 * FloatReference raises a change.
 */
using System;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;

public class FloatVarComparisonConditionalAction : MonoBehaviour
{
	public virtual void Awake()
	{
		if (this.callback == Callback.Awake)
		{
			this.Evaluate();
		}
		if (this.subscribeOnValueChanged)
		{
			this.value.AddListener(new Action(this.Evaluate));
			this.compareToValue.AddListener(new Action(this.Evaluate));
		}
	}

	public void Start()
	{
		if (this.callback == Callback.Start)
		{
			this.Evaluate();
		}
	}

	public void OnEnable()
	{
		if (this.callback == Callback.OnEnable)
		{
			this.Evaluate();
		}
	}

	public void OnDisable()
	{
		if (this.callback == Callback.OnDisable)
		{
			this.Evaluate();
		}
	}

	public virtual void OnDestroy()
	{
		if (this.callback == Callback.OnDestroy)
		{
			this.Evaluate();
		}
		// Runs even if subscribeOnValueChanged was off; a fresh delegate to the same method and
		// instance compares equal to the one added in Awake.
		this.value.RemoveListener(new Action(this.Evaluate));
		this.compareToValue.RemoveListener(new Action(this.Evaluate));
	}

	public void Update()
	{
		if (this.callback == Callback.Update)
		{
			this.Evaluate();
		}
	}

	public void FixedUpdate()
	{
		if (this.callback == Callback.FixedUpdate)
		{
			this.Evaluate();
		}
	}

	public virtual void Evaluate()
	{
		bool flag = this.EvaluateExpression(this.value.Value);
		if (flag)
		{
			this.onTrue.Invoke();
		}
		else
		{
			this.onFalse.Invoke();
		}
		this.onEvaluate.Invoke(flag);
	}

	/// <summary>
	/// Tests a caller-supplied float instead of value, raising the same events in the same order.
	/// </summary>
	public virtual void Evaluate(float toCompare)
	{
		bool flag = this.EvaluateExpression(toCompare);
		if (flag)
		{
			this.onTrue.Invoke();
		}
		else
		{
			this.onFalse.Invoke();
		}
		this.onEvaluate.Invoke(flag);
	}

	protected bool EvaluateExpression(float toCompare)
	{
		switch (this.conditionalOperator)
		{
		case ConditionalOperator.GreaterThan:
			return toCompare > this.compareToValue.Value;
		case ConditionalOperator.GreaterThanOrEquals:
			return toCompare >= this.compareToValue.Value;
		case ConditionalOperator.Equals:
			// Exact float equality, so a computed 0.3000001 does not equal 0.3.
			return toCompare == this.compareToValue.Value;
		case ConditionalOperator.LessThanOrEquals:
			return toCompare <= this.compareToValue.Value;
		case ConditionalOperator.LessThan:
			return toCompare < this.compareToValue.Value;
		case ConditionalOperator.NotEquals:
			return toCompare != this.compareToValue.Value;
		case ConditionalOperator.Modulo:
			// True only for a nonzero multiple: 6 against 3 leaves 0, so true; 7 against 3 leaves
			// 1, so false; 0 is excluded. A zero compareToValue gives NaN, so false.
			return toCompare % this.compareToValue.Value == 0f && toCompare != 0f;
		default:
			return false;
		}
	}

	[SerializeField]
	private bool subscribeOnValueChanged;

	[SerializeField]
	private Callback callback;

	[SerializeField]
	protected FloatReference value;

	[SerializeField]
	private ConditionalOperator conditionalOperator;

	[SerializeField]
	private FloatReference compareToValue;

	[SerializeField]
	protected OnEvaluate onEvaluate;

	[SerializeField]
	protected UnityEvent onTrue;

	[SerializeField]
	protected UnityEvent onFalse;
}
