using System;
using UnityEngine;

/// <summary>
/// One "from → to" entry of an enemy's state table, and the hand-over between states.
/// </summary>
[Serializable]
public class AIStateTransformData
{
    public AIState from;
    public AIState to;

    /// <summary>
    /// Moves the AI on to the state its controller's table maps the current state to; without an
    /// entry the AI stays where it is.
    /// </summary>
    public static void SetNextState(GameObject gObject, NPC_AI parent)
    {
        SetNextState(gObject, parent, parent.entity.GetTransformState());
    }

    /// <summary>
    /// Switches the AI to the given state. None, or the state it is already in, changes nothing.
    /// </summary>
    public static void SetNextState(GameObject gObject, NPC_AI parent, AIState state)
    {
        IState current = parent.stateManager.State;
        if (state == AIState.None || (current != null && current.GetState() == state))
            return;

        IState next = parent.GetOrCreateState(gObject, state, false);
        if (next != null)
            parent.stateManager.ChangeState(next);
    }
}
