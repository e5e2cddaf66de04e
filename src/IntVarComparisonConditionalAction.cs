/*
 * Compares an int variable with compareToValue via the selected operator and fires onTrue or
 * onFalse, then onEvaluate with the result. The callback field chooses the lifecycle message that
 * triggers evaluation; with subscribeOnValueChanged set, changes to either IntReference also
 * re-evaluate.
 */
using System;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;

public class IntVarComparisonConditionalAction : MonoBehaviour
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
		// Removal runs whatever subscribeOnValueChanged was; delegates built from the same method
		// and instance are equal, so these match the ones from Awake.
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
	/// Evaluates a caller-supplied int in place of value, with the same event order as the
	/// parameterless overload.
	/// </summary>
	public virtual void Evaluate(int toCompare)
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

	protected bool EvaluateExpression(int toCompare)
	{
		switch (this.conditionalOperator)
		{
		case ConditionalOperator.GreaterThan:
			return toCompare > this.compareToValue.Value;
		case ConditionalOperator.GreaterThanOrEquals:
			return toCompare >= this.compareToValue.Value;
		case ConditionalOperator.Equals:
			return toCompare == this.compareToValue.Value;
		case ConditionalOperator.LessThanOrEquals:
			return toCompare <= this.compareToValue.Value;
		case ConditionalOperator.LessThan:
			return toCompare < this.compareToValue.Value;
		case ConditionalOperator.NotEquals:
			return toCompare != this.compareToValue.Value;
		case ConditionalOperator.Modulo:
			// True only for a nonzero exact multiple: 9 against 3 is true, 10 against 3 leaves 1
			// and is false, 0 is false. Since % runs before the zero test, a compareToValue of 0
			// throws DivideByZeroException.
			return toCompare % this.compareToValue.Value == 0 && toCompare != 0;
		default:
			// Operators not listed fall through to false.
			return false;
		}
	}

	[SerializeField]
	private bool subscribeOnValueChanged;

	[SerializeField]
	private Callback callback;

	[SerializeField]
	protected IntReference value;

	[SerializeField]
	private ConditionalOperator conditionalOperator;

	[SerializeField]
	private IntReference compareToValue;

	[SerializeField]
	protected OnEvaluate onEvaluate;

	[SerializeField]
	protected UnityEvent onTrue;

	[SerializeField]
	protected UnityEvent onFalse;
}
