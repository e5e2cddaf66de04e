/*
 * Invokes a UnityEvent at once, after a delay in seconds, or on the next frame, through the
 * coroutine helpers in MonoBehaviourExtensions.
 */
using UnityEngine;
using UnityEngine.Events;

public class DelayedAction : MonoBehaviour
{
    [Header("Standard delay")]
    [SerializeField]
    private float m_Delay;

    [Header("Next frame delay")]
    [SerializeField]
    private bool m_DelayUntilNextFrame;

    [Space]
    [SerializeField]
    private UnityEvent m_OnAction;

    [ContextMenu("Execute")]
    public void Execute()
    {
        Execute(m_Delay);
    }

    public void Execute(float delay)
    {
        // The next-frame flag takes priority and ignores the delay. A delay of zero or less
        // invokes at once, and anything larger waits in a coroutine on this component.
        if (m_DelayUntilNextFrame)
        {
            this.InvokeOnTheNextFrame(delegate { m_OnAction.Invoke(); });
        }
        else if (delay <= 0f)
        {
            m_OnAction.Invoke();
        }
        else
        {
            this.InvokeDelayed(delegate { m_OnAction.Invoke(); }, delay);
        }
    }
}
