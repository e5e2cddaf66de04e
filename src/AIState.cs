/*
 * Lists the states an AI can be placed in; None comes first, so it is the value 0 that an unset
 * field holds.
 */
using System;

/// <summary>
/// Available AI States
/// </summary>
[Serializable]
public enum AIState
{
    None,
    Waiting,
    Wandering,
    WanderingFly,
    Attack,
    AttackFly,
    AttackLock,
    WanderingAttackRange,
    WaitingForTrigger,
    WanderingFlyAttackRange,
    AttackVineSnare,
    WanderingUndergroundState,
    AttackUnderground,
    WanderingUndergroundRangeAttackState,
    WaitingForPlayerInRange,
}
