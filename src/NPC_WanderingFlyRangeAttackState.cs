/*
 * Flying wander state whose attack check passes for any position once a TRIGGERED_ATTACK_RANGE
 * notification has arrived, and before that only inside _WanderingAttackRange. The flag stays set
 * for the life of the instance. It replaces the parent's clear-above check entirely, so a passing
 * check here does not re-enable the nav agent.
 */
using TalnoDex.Scripts.NonPlayer;
using UnityEngine;

public class NPC_WanderingFlyRangeAttackState : NPC_WanderingFlyState
{
    bool isAttackTriggered;

    public NPC_WanderingFlyRangeAttackState(GameObject gObject, NPC_AI parent, bool isInit = false) : base(gObject, parent, isInit)
    {
    }

    public override void Notify(int ID, object Params)
    {
        base.Notify(ID, Params);

        if (ID == (int)NPC_AI.StateNotifications.TRIGGERED_ATTACK_RANGE)
            isAttackTriggered = true;
    }

    public override AIState GetState()
    {
        return AIState.WanderingFlyAttackRange;
    }

    protected override bool IsAttackPossible(Vector3 pos)
    {
        if (isAttackTriggered)
            return true;

        float distance = Vector3.Distance(pos, gObject.transform.position);

        return distance < _controller._WanderingAttackRange;
    }
}
