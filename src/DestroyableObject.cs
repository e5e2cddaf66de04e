/*
 * Lets a scene object fire one of two UnityEvent lists when triggered, picked by an enable flag,
 * and report decoration-destroying challenge progress once. TriggerDestroyable counts calls and
 * fires only when the count has reached eventTriggerCounter, while Instant fires at once and
 * blocks the later challenge report. Contact with a Player-tagged object can make its colliders
 * pass through.
 */
using UnityEngine;
using UnityEngine.Events;

public class DestroyableObject : MonoBehaviour
{
    [SerializeField] private ExpeditionChallengeDataEvent challengeDataEvent;
    [SerializeField] private DecorationID decorationID;
    [SerializeField] private UnityEvent onDestroyableTriggered;
    [SerializeField] private UnityEvent onDestroyableTriggeredDisabled;
    [SerializeField] protected int eventTriggerCounter;
    [SerializeField] private bool ignorePlayerCollision;
    [SerializeField] private bool isEnabled = true;
    private bool isChallengeEventTriggered=false;
    private int currentTrigger;

    public void TriggerDestroyable()
    {
        // With eventTriggerCounter at 2, the first two calls only count up. The third call fires,
        // and so does every call after it, since the count keeps growing.
        if (currentTrigger >= eventTriggerCounter)
        {
            if (isEnabled)
            {
                onDestroyableTriggered?.Invoke();
            } else
            {
                onDestroyableTriggeredDisabled?.Invoke();
            }
        }
        currentTrigger++;
    }

    public void Instant()
    {
        // Setting this first makes any later TriggerChallengeEvent raise nothing.
        isChallengeEventTriggered = true;
        if (isEnabled)
        {
            onDestroyableTriggered?.Invoke();
        }
        else
        {
            onDestroyableTriggeredDisabled?.Invoke();
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        if (ignorePlayerCollision && collision.gameObject != null && collision.gameObject.CompareTag("Player"))
        {
            // All of the player's child colliders are ignored, not only the one that hit, so no
            // other part of the player collides afterwards.
            foreach (Collider collider in collision.gameObject.GetComponentsInChildren<Collider>())
            {
                Physics.IgnoreCollision(collider, GetComponent<Collider>());
            }
        }
    }

    public void SetEnableState(bool state)
    {
        isEnabled = state;
    }

    public bool GetEnableState()
    {
        return isEnabled;
    }

    public void TriggerChallengeEvent()
    {
        if (!isChallengeEventTriggered)
        {
            challengeDataEvent?.Raise(new ExpeditionChallengeData()
            {
                ChallengeType = ExpeditionChallengeType.DecorationDestroying,
                Amount = 1,
                Tag = (int)decorationID
            });
            // Further calls do nothing, so this object reports at most once.
            isChallengeEventTriggered = true;
        }
    }

    public void SetChallengeEventAsTriggered()
    {
        isChallengeEventTriggered = true;
    }
}
