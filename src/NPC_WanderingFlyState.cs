/*
 * Wandering state for flying NPCs, built on NPC_WanderingState. At start-up it switches the nav
 * agent and its avoidance off. IsAttackPossible turns them back on only when a scent point has
 * open space above it, or when the first collider above carries a FlyingZoneCollider. That answer
 * is cached per collider instance ID while the state is active, and wander targets come from the
 * flying-specific random location helper.
 */
using TalnoDex.Scripts.NonPlayer;
using System.Collections.Generic;
using UnityEngine;

public class NPC_WanderingFlyState : NPC_WanderingState
{
    bool navMeshAgentIsNotSet;
    // Collider instance ID → whether it carries a FlyingZoneCollider
    readonly Dictionary<int, bool> _cachedColliders = new Dictionary<int, bool>();

    public NPC_WanderingFlyState(GameObject gObject, NPC_AI parent, bool isInit = false) : base(gObject, parent, isInit)
    {
        if (parent.entity.NavMeshAgentProperty == null)
        {
            navMeshAgentIsNotSet = true;
        }

        // Only a construction with isInit set switches the agent off; other constructions leave it
        // as it is.
        if (isInit && !navMeshAgentIsNotSet)
        {
            parent.entity.NavMeshAgentProperty.obstacleAvoidanceType = UnityEngine.AI.ObstacleAvoidanceType.NoObstacleAvoidance;
            parent.entity.NavMeshAgentProperty.avoidancePriority = 0;
            parent.entity.NavMeshAgentProperty.enabled = false;
        }
    }

    public override void OnEnter()
    {
        // The cache is emptied on entry and exit, so colliders are looked up again on each visit.
        _cachedColliders.Clear();
        base.OnEnter();
    }

    public override void OnExit()
    {
        _cachedColliders.Clear();
        base.OnExit();
    }

    public override AIState GetState()
    {
        return AIState.WanderingFly;
    }

    protected override Vector3 GetDestPoint()
    {
        return parent.entity.RandomNavmeshLocationForFlyingEnemy(10, 5);
    }

    protected override bool IsAttackPossible(Vector3 pos)
    {
        // Without a nav agent, no position is ever attackable.
        if (navMeshAgentIsNotSet)
            return false;

        // The ray starts one unit above the point and reaches up the agent's height, testing only
        // _FlyingMask layers.
        bool isClearAbove = !Physics.Raycast(new Vector3(pos.x, pos.y + 1, pos.z),
                                     Vector3.up, out RaycastHit hit, parent.entity.NavMeshAgentProperty.height,
                                     parent.entity._FlyingMask);

        // First time seeing this collider — cache whether it carries a FlyingZoneCollider
        if (!isClearAbove && hit.collider != null)
        {
            // A collider above counts as clear only if it carries a FlyingZoneCollider; the answer
            // is cached per collider.
            if (_cachedColliders.ContainsKey(hit.colliderInstanceID))
            {
                isClearAbove = _cachedColliders[hit.colliderInstanceID];
            }
            else if (hit.collider.gameObject.GetComponent<FlyingZoneCollider>() != null)
            {
                _cachedColliders.Add(hit.colliderInstanceID, true);
                isClearAbove = true;
            }
            else
            {
                _cachedColliders.Add(hit.colliderInstanceID, false);
            }
        }

        // A clear result switches the agent on with low-quality avoidance and priority 20, undoing
        // the start-up settings. A blocked result leaves the agent unchanged.
        if (isClearAbove)
        {
            parent.entity.NavMeshAgentProperty.obstacleAvoidanceType = UnityEngine.AI.ObstacleAvoidanceType.LowQualityObstacleAvoidance;
            parent.entity.NavMeshAgentProperty.avoidancePriority = 20;
            parent.entity.NavMeshAgentProperty.enabled = true;
        }

        return isClearAbove;
    }
}
