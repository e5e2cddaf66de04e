/*
 * Holds the NPC until a complete nav path to the player exists, then asks AIStateTransformData for
 * the next state. Every tick it matches the walking animation to the agent's remaining distance
 * and speed. Every half second it tries a path to a point one unit above the player. An NPC that
 * has no nav agent when the state is built does nothing at all here.
 */
using TalnoDex.Scripts.NonPlayer;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.AI;

public class NPC_WaitingState : IState
{
    NPC_AI parent;
    GameObject gObject;
    private NonPlayerController _controller;
    bool navMeshAgentIsNotSet;
    private float _nextPathCheckTime;

    public NPC_WaitingState(GameObject gObject, NPC_AI parent, bool isInit = false)
    {
        this.gObject = gObject;
        this.parent = parent;
        _controller = gObject.GetComponent<NonPlayerController>();
        _nextPathCheckTime = 0f;
        if (parent.entity.NavMeshAgentProperty == null)
        {
            // Checked only once here, so an agent added later is not noticed by this state.
            navMeshAgentIsNotSet = true;
        }
    }

    public void Notify(int ID, object Params)
    {
    }

    public void OnEnter()
    {
        parent.entity.SetWalkingAnim(false, 0);

        if (!navMeshAgentIsNotSet && parent.entity.navMeshAvoidenOvoidancePriority == -1)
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
        if (navMeshAgentIsNotSet)
            return;

        Vector3 playerPosition = parent.entity.playerTarget.Value.transform.position + Vector3.up;
        NavMeshAgent agent = parent.entity.NavMeshAgentProperty;
        // Counts as moving if more than 0.05 units past the stopping distance remain or the speed
        // exceeds 0.1.
        if (agent.remainingDistance > agent.stoppingDistance + 0.05f || agent.velocity.magnitude > 0.1f)
        {
            parent.entity.SetWalkingAnim(true, 0);
        }
        else
        {
            parent.entity.SetWalkingAnim(false, 0);
        }

        float now = Time.time;
        // The path test runs at most every half second, while the animation above updates every
        // tick.
        if (now < _nextPathCheckTime)
        {
            return;
        }

        _nextPathCheckTime = now + .5f;
        NavMeshPath navPath = new NavMeshPath();
        // Only PathComplete triggers the switch, so a partial path to the player keeps the NPC
        // waiting.
        if (agent.CalculatePath(playerPosition, navPath) && navPath.status == NavMeshPathStatus.PathComplete)
        {
            AIStateTransformData.SetNextState(gObject, parent);
        }
    }

    protected virtual Vector3 GetDestPoint()
    {
        return parent.entity.RandomNavmeshLocation(_controller._WanderingAttackRange, 5);
    }

    public AIState GetState()
    {
        return AIState.Waiting;
    }
}
