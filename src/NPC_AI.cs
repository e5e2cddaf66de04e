using System.Collections.Generic;
using TalnoDex.Scripts.NonPlayer;
using UnityEngine;

/// <summary>
/// State machine of one enemy. Each AIState gets one state object, made the first time the enemy
/// enters that state and kept for the enemy's life; the states reset their per-visit data in
/// OnEnter, while values rolled in a constructor stay fixed.
/// </summary>
public class NPC_AI : IBaseAI
{
    /// <summary>
    /// Sent as int through Notify. STUN carries an int; HIT, SET_DEST and TARGET_LOST carry a
    /// boxed Vector3.
    /// </summary>
    public enum StateNotifications
    {
        TRIGGERED,
        TRIGGERED_ATTACK_RANGE,
        ATTACK,
        BITE,
        STOP,
        STUN,
        HIT,
        DEATH,
        TARGET_LOST,
        SET_DEST,
        RECALCULATE_DEST,
    }

    /// <summary>
    /// Holds the current state and switches it: OnExit on the old one, then OnEnter on the new one.
    /// </summary>
    public class StateManager
    {
        public IState State { get; private set; }

        public void ChangeState(IState next)
        {
            State?.OnExit();
            State = next;
            State?.OnEnter();
        }
    }

    public NonPlayerController entity;

    public StateManager stateManager = new StateManager();

    readonly Dictionary<AIState, IState> states = new Dictionary<AIState, IState>();

    /// <summary>
    /// Enters the starting state, built with isInit set. AIState.None leaves the AI without a state.
    /// </summary>
    public void Init(GameObject gObject, NonPlayerController entity, AIState state)
    {
        this.entity = entity;
        states.Clear();
        stateManager.ChangeState(GetOrCreateState(gObject, state, true));
    }

    public void Update()
    {
        stateManager.State?.OnUpdate();
    }

    public void Notify(int ID, object Params)
    {
        stateManager.State?.Notify(ID, Params);
    }

    public void Destroy()
    {
        foreach (IState state in states.Values)
            state.OnDestroy();
    }

    public IState GetState()
    {
        return stateManager.State;
    }

    /// <summary>
    /// Returns this enemy's object for the given state, creating it on first use.
    /// </summary>
    internal IState GetOrCreateState(GameObject gObject, AIState state, bool isInit)
    {
        IState result;
        if (states.TryGetValue(state, out result))
            return result;

        result = CreateState(gObject, state, isInit);
        if (result != null)
            states.Add(state, result);
        return result;
    }

    IState CreateState(GameObject gObject, AIState state, bool isInit)
    {
        switch (state)
        {
            case AIState.Waiting: return new NPC_WaitingState(gObject, this, isInit);
            case AIState.Wandering: return new NPC_WanderingState(gObject, this, isInit);
            case AIState.WanderingFly: return new NPC_WanderingFlyState(gObject, this, isInit);
            case AIState.Attack: return new NPC_AttackState(gObject, this);
            case AIState.AttackFly: return new NPC_AttackFlyState(gObject, this);
            case AIState.AttackLock: return new NPC_AttackLockState(gObject, this);
            case AIState.WanderingAttackRange: return new NPC_WanderingRangeAttackState(gObject, this, isInit);
            case AIState.WaitingForTrigger: return new NPC_WaitingForTrigger(gObject, this, isInit);
            case AIState.WanderingFlyAttackRange: return new NPC_WanderingFlyRangeAttackState(gObject, this, isInit);
            case AIState.AttackVineSnare: return new NPC_AttackVineSnareState(gObject, this);
            case AIState.WanderingUndergroundState: return new NPC_WanderingUndergroundState(gObject, this, isInit);
            case AIState.AttackUnderground: return new NPC_AttackUndergroundState(gObject, this);
            case AIState.WanderingUndergroundRangeAttackState: return new NPC_WanderingUndergroundRangeAttackState(gObject, this, isInit);
            case AIState.WaitingForPlayerInRange: return new NPC_WaitingForPlayerInRange(gObject, this, isInit);
            default: return null;
        }
    }
}
