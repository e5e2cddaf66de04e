/*
 * Scores each defeated enemy and runs a combo. AddDinoPoint appends the point to a list and turns
 * the count of matching entries into a bonus. It then applies the boost and crisis multipliers,
 * adds the result to the totals and raises display and challenge events. Each call restarts a
 * five-second countdown. When the countdown ends, the combo state clears, which ForceResetCombo
 * also does at once.
 */
using ScriptableObjectArchitecture;
using UnityEngine;
using System.Collections;
using UnityEngine.Events;
using System.Collections.Generic;

public class PointsController : MonoBehaviour
{
	[SerializeField]
	[BackgroundColorELVAROAttribute(0f, 0f, 1f, 1f)]
	private EnemyDatabase _enemyDatabase;
	[SerializeField]
	private IntVariable TotalPoints;

	[SerializeField]
	private HUBDataVariable hubDataVariable;
	[SerializeField]
	private ExpeditionChallengeDataEvent challengeDataEvent;	
	[SerializeField]
	private IntGameEvent OnComboShow;
	[SerializeField]
	private IntGameEvent OnComboPointsSet;
	[SerializeField]
	private IntGameEvent OnPointsShow;
	[SerializeField]
	private GameEvent OnComboHide;

	private int ComboPoints;
	private int ComboValue;
	private Coroutine comboTimer;

	private void Start()
	{
		ComboPoints = 0;
		ComboValue = 0;
		pointsList.Clear();
		if (comboTimer != null)
		{
			StopCoroutine(comboTimer);
			comboTimer = null;
		}
	}
	private void OnDestroy()
	{
		if (comboTimer != null)
		{
			StopCoroutine(comboTimer);
			comboTimer = null;
		}
	}
	public void AddDinoPoint(DinoPoint point)
	{
		ComboValue += 1;
		if (comboTimer != null)
		{
			StopCoroutine(comboTimer);
			comboTimer = null;
		}
		pointsList.Add(point);
		// The count includes the point just added, so the first enemy of a kind gets 0 bonus steps
		// and the third gets 2, clamped to the database maximum.
		var currentCombo = GetCurrentComboNumber(point) - 1;
		var maxCombo = _enemyDatabase.GetMaxComboNumber(point);
		currentCombo = Mathf.Clamp(currentCombo, 0, maxCombo);
		var singleComboVal = _enemyDatabase.GetSingleComboVal(point);
		// Example: a base of 100, a step of 20 and 2 steps give 100 + 2*20 = 140 before any
		// multiplier.
		int points = _enemyDatabase.GetPoints(point) + currentCombo * singleComboVal;

		if(hubDataVariable.Value.selectedBoostID == ItemID.ComboDoubledPoints)
        {
			points *= 2;
        }
		else if(hubDataVariable.Value.selectedBoostID == ItemID.ComboTrippledPoints)
        {
			points *= 3;
        }

		// emulate crisis
		points = (int) (points * AlgorithmsHolder.GeCrisisPointsMultiplier(hubDataVariable.Value.crisisLevel));

		OnPointsShow?.Raise(points);
		OnComboShow?.Raise(ComboValue);
		TotalPoints.Value += points;
		ComboPoints += points;
		OnComboPointsSet?.Raise(ComboPoints);
		// Challenges receive the combo's point total, the number of enemies in the current combo,
		// and the overall total.
		challengeDataEvent?.Raise(new ExpeditionChallengeData {ChallengeType = ExpeditionChallengeType.Combo, Amount = ComboPoints, Tag = (int)ComboChallengeType.TotalScore });
		challengeDataEvent?.Raise(new ExpeditionChallengeData { ChallengeType = ExpeditionChallengeType.Combo, Amount = pointsList.Count, Tag = (int)ComboChallengeType.EnemiesInRow });
		challengeDataEvent?.Raise(new ExpeditionChallengeData { ChallengeType = ExpeditionChallengeType.Points, Amount = TotalPoints.Value });
		// Replaces the stopped timer, so the combo hides and resets only after five seconds pass
		// with no new point.
		comboTimer = StartCoroutine(Delay(() =>
		{
			OnComboHide?.Raise();
			pointsList.Clear();
			ComboPoints = 0;
			ComboValue = 0;
		}));
	}

	public void ForceResetCombo()
    {
		if (comboTimer != null)
		{
			StopCoroutine(comboTimer);
			comboTimer = null;
		}
		pointsList.Clear();
		ComboPoints = 0;
		ComboValue = 0;
	}


	//counting the same amount of animals
	List<DinoPoint> pointsList = new List<DinoPoint>();
	/// <summary>
	/// Counts entries that match on both tag and movement mode, so the same enemy in another mode
	/// keeps its own count.
	/// </summary>
	private int GetCurrentComboNumber(DinoPoint point)
	{
		int num = 0;
		for (int i = 0; i < pointsList.Count; i++)
		{
			if (pointsList[i]._DinoTag == point._DinoTag && pointsList[i]._MovementMode == point._MovementMode)
				num += 1;
		}
		return num;
	}
	public IEnumerator Delay(UnityAction onDelay)
	{
		var counter = 0f;
		// Sums TimeScaleController.DeltaTime once per frame, so the countdown halts while the time
		// scale is 0.
		while (counter < 5f)
		{
			counter += TimeScaleController.DeltaTime;
			yield return null;
		}

		onDelay?.Invoke();
	}
}
