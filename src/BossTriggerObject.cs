/*
 * Invokes onBossTriggered on the first SetStay call only; isStay blocks every later call.
 */
using UnityEngine;
using UnityEngine.Events;

public class BossTriggerObject : MonoBehaviour
{
	[SerializeField] private UnityEvent onBossTriggered;

	bool isStay;

	public void SetStay()
    {
		if (isStay == false)
        {
			onBossTriggered?.Invoke();
			isStay = true;
		}
	}
}
