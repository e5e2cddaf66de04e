/*
 * An attack variant that chases a cached target point instead of the live scent trail. A timer
 * runs through phases measured against the controller's _TargetTimeChange. In the first phase the
 * NPC stands still, faces the player and refreshes the target every tick. In the second it keeps
 * heading for the cached point and refreshes it early only once it has arrived there and the
 * player has moved away. After that it refreshes and restarts the timer, and the overridden
 * position hooks feed the cached point into the base attack logic.
 */
using TalnoDex.Scripts.NonPlayer;
using UnityEngine;

public class NPC_AttackLockState : NPC_AttackState
{
    float _currentTargetChangeTime;

    Vector3 cachedPlayerPosition;

    public NPC_AttackLockState(GameObject gObject, NPC_AI parent) : base(gObject, parent)
    {
        _currentTargetChangeTime = 0;
    }

    public override void OnEnter()
    {
        // Part of the cycle counts as already elapsed on entry: e.g. with _TargetTimeChange 9 the
        // timer starts at 9 / 9 × 2 = 2.
        float retargetPerUnit = parent.entity._TargetTimeChange / 9f;
        _currentTargetChangeTime = retargetPerUnit * 2f;

        // Seeds the cache from the live player so the first ticks have a target. This requires
        // playerTarget to hold a value.
        cachedPlayerPosition = parent.entity.playerTarget.Value.transform.position;
        base.OnEnter();
    }

    public override void OnUpdate()
    {
        _currentTargetChangeTime += TimeScaleController.DeltaTime;

        NonPlayerController controller = parent.entity;

        // First phase: hold position and face the player while refreshing the target every tick,
        // skipping the base update. A _TargetTimeChange of zero or less skips both timed phases
        // and lands in the final branch every tick.
        if (_currentTargetChangeTime < controller._TargetTimeChange * controller._TargetTimeFirstPhasePercent
            && controller._TargetTimeChange > 0)
        {
            controller.RotateTowards(controller.playerTarget.Value.transform);
            controller.SetWalkingAnim(false, 0);
            // Setting the destination to the NPC's own position stops the agent in place.
            controller.NavMeshAgentProperty.SetDestination(gObject.transform.position);
            RecalcDest();
            return;
        }
        else if (_currentTargetChangeTime < controller._TargetTimeChange * controller._TargetTimeSecondPhasePercent
                 && controller._TargetTimeChange > 0)
        {
            Vector3 playerPos = new Vector3(controller.playerTarget.Value.transform.position.x,
                                           controller.playerTarget.Value.transform.position.y + 1,
                                           controller.playerTarget.Value.transform.position.z);

            float npcToCachedDist = Vector3.Distance(gObject.transform.position, cachedPlayerPosition);
            float curMoveDist = Vector3.Distance(playerPos, cachedPlayerPosition);

            // The target is refreshed early only when the NPC is within 1 unit of the cached point
            // and the player is more than 0.5 units from it. E.g. arriving while the player stands
            // 3 units off restarts the cycle at 0.
            if (npcToCachedDist < 1f && curMoveDist > 0.5f)
            {
                RecalcDest();
                _currentTargetChangeTime = 0;
            }
        }
        else
        {
            // The cycle is finished: refresh the target and start again from the first phase.
            RecalcDest();
            _currentTargetChangeTime = 0;
        }
        base.OnUpdate();
    }

    /// <summary>
    /// Calls the base scent search directly, because this class's own override only returns the
    /// cache. When no reachable scent is found it falls back to a random navmesh point from
    /// GetDestPoint.
    /// </summary>
    void RecalcDest()
    {
        bool canCalcPath;
        Vector3 scentPos = base.GetScentPlayerPos(out canCalcPath);
        if (canCalcPath)
        {
            cachedPlayerPosition = scentPos;
            return;
        }

        cachedPlayerPosition = GetDestPoint();
    }

    protected override Vector3 GetRawPlayerPos()
    {
        return cachedPlayerPosition;
    }

    /// <summary>
    /// Always reporting success keeps the base update from taking its target-lost branch, so this
    /// state never requests a transition that way.
    /// </summary>
    protected override Vector3 GetScentPlayerPos(out bool canCalcPath)
    {
        canCalcPath = true;
        return cachedPlayerPosition;
    }

    /// <summary>
    /// Returning false stops the base update from turning towards the player while moving.
    /// </summary>
    public override bool HasPlayerFocus()
    {
        return false;
    }

    /// <summary>
    /// A scent point counts only if nothing on _FlyingMask lies within the agent's height above a
    /// spot one unit over the point.
    /// </summary>
    protected override bool IsAttackPossible(Vector3 pos)
    {
        RaycastHit hitInfo;
        return !Physics.Raycast(new Vector3(pos.x, pos.y + 1, pos.z), Vector3.up, out hitInfo,
                                      parent.entity.NavMeshAgentProperty.height,
                                      parent.entity._FlyingMask);
    }

    public override AIState GetState()
    {
        return AIState.AttackLock;
    }
}
