/*
 * Holds the NPC until a TRIGGERED notification arrives, then asks AIStateTransformData for the
 * next state. Meanwhile it only keeps the walking animation in step with any remaining nav agent
 * movement.
 */
using UnityEngine;

public class NPC_WaitingForTrigger : IState
{
    NPC_AI parent;
    GameObject gObject;

    public NPC_WaitingForTrigger(GameObject gObject, NPC_AI parent, bool isInit = false)
    {
        this.gObject = gObject;
        this.parent = parent;
    }

    public void Notify(int ID, object Params)
    {
        if (ID == (int)NPC_AI.StateNotifications.TRIGGERED)
            AIStateTransformData.SetNextState(gObject, parent);
    }

    public void OnEnter()
    {
        parent.entity.SetWalkingAnim(false, 0);

        // The priority is taken from NavMeshObstacleAvoidDataHolder only when the entity's value
        // is -1.
        if (parent.entity.navMeshAvoidenOvoidancePriority == -1)
        {
            parent.entity.NavMeshAgentProperty.avoidancePriority = NavMeshObstacleAvoidDataHolder.GetWaitingAvoidancePriority();
        }
    }

    public void OnExit()
    {

    }

    public void OnDestroy()
    {
    }

    public void OnUpdate()
    {
        // E.g. with a stopping distance of 1, a remaining 1.03 counts as arrived and 1.06 as still
        // walking.
        if (parent.entity.NavMeshAgentProperty.remainingDistance > parent.entity.NavMeshAgentProperty.stoppingDistance + 0.05f)
        {
            parent.entity.SetWalkingAnim(true, 0);
            return;
        }

        parent.entity.SetWalkingAnim(false, 0);
    }

    public AIState GetState()
    {
        return AIState.WaitingForTrigger;
    }
}
