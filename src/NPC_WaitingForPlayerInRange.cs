/*
 * Idle state that waits until a reachable point on the player's scent trail lies within
 * _WaitingForPlayerInRange, then asks AIStateTransformData for the next state. A
 * TRIGGERED_ATTACK_RANGE notification skips the wait. The scent search runs at most every half
 * second and resumes where the last one stopped. When the controller enables a waiting delay, the
 * switch comes only after a random delay measured from the first time a scent qualified. Entry and
 * exit toggle the controller's waiting flag.
 */
using TalnoDex.Scripts.NonPlayer;
using ScriptableObjectArchitecture;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class NPC_WaitingForPlayerInRange : IState
{
    private NPC_AI parent;
    private GameObject gObject;
    private NonPlayerController _controller;
    private float _nextScentPathCheckTime;
    /// <summary>
    /// Time the first qualifying scent was seen, with -1 meaning not yet. Nothing resets it, so the
    /// delay is measured from the first qualification this instance ever saw.
    /// </summary>
    private float _attackAvailableTime = -1f;
    /// <summary>
    /// Random delay in seconds, drawn once together with _attackAvailableTime.
    /// </summary>
    private float _attackDelay;

    // Mirrors NPC_AttackState.validPos — once a scent is confirmed path-complete,
    // skip the CalculatePath call on repeat passes.
    readonly HashSet<Vector3> validPos = new HashSet<Vector3>();
    private int _nextScentIndex;

    public NPC_WaitingForPlayerInRange(GameObject gObject, NPC_AI parent, bool isInit = false)
    {
        this.gObject = gObject;
        this.parent = parent;
        _controller = gObject.GetComponent<NonPlayerController>();
        // Zero lets the first update search straight away.
        _nextScentPathCheckTime = 0f;
    }

    public virtual void Notify(int ID, object Params)
    {
        if (ID == (int)NPC_AI.StateNotifications.TRIGGERED_ATTACK_RANGE)
            AIStateTransformData.SetNextState(gObject, parent);
    }

    public void OnEnter()
    {
        parent.entity.SetWaitingForPlayerState(true);
    }

    public void OnExit()
    {
        parent.entity.SetWaitingForPlayerState(false);
    }

    public void OnDestroy()
    {
    }

    public void OnUpdate()
    {
        bool canCalcPath;
        Vector3 res = GetScentPlayerPos(out canCalcPath);

        // canCalcPath is false during the half-second throttle as well as when no scent qualifies,
        // so a tick without a search never starts the delay.
        if (canCalcPath && IsAttackPossible(res))
        {
            if (!_controller._HasWaitingForPlayerDelay)
            {
                AIStateTransformData.SetNextState(gObject, parent);
                return;
            }

            // Delay before attack (optional)
            if (_attackAvailableTime < 0)
            {
                _attackAvailableTime = Time.time;
                _attackDelay = Random.Range(_controller._WaitingForPlayerMinDelay, _controller._WaitingForPlayerMaxDelay);
            }

            if (Time.time >= _attackAvailableTime + _attackDelay)
            {
                AIStateTransformData.SetNextState(gObject, parent);
                return;
            }
        }
    }

    public virtual AIState GetState()
    {
        return AIState.WaitingForPlayerInRange;
    }

    protected virtual bool IsAttackPossible(Vector3 pos)
    {
        float distance = Vector3.Distance(pos, gObject.transform.position);

        // Straight-line distance only; reachability comes from the path calculation.
        return distance < _controller._WaitingForPlayerInRange;
    }

    protected virtual Vector3 GetScentPlayerPos(out bool canCalcPath)
    {
        canCalcPath = false;

        ScentCollection collection = parent.entity.playerScents;
        if (collection == null || collection.Count == 0)
        {
            return Vector3.zero;
        }

        NavMeshAgent agent = _controller.NavMeshAgentProperty;
        float now = Time.time;
        // Throttle: at most one search per half second of Time.time.
        if (now < _nextScentPathCheckTime)
        {
            return Vector3.zero;
        }

        _nextScentPathCheckTime = now + .5f;

        NavMeshPath navPath = new NavMeshPath();
        int calculationCount = 0;
        int firstIndex = _nextScentIndex;
        _nextScentIndex = 0;
        // Unlike the attack state, this loop includes the last scent and skips destroyed entries.
        // At most two new paths are calculated per check; the next check goes on from here.
        for (int i = firstIndex; i < collection.Count; i++)
        {
            if (calculationCount >= 2)
            {
                _nextScentIndex = i;
                break;
            }

            ScentObject scent = collection[i];
            if (scent == null) continue;

            Vector3 pos = scent.transform.position;
            if (!IsAttackPossible(pos))
                continue;

            if (validPos.Contains(pos))
            {
                canCalcPath = true;
                return pos;
            }

            calculationCount++;
            if (agent.CalculatePath(pos, navPath) && navPath.status == NavMeshPathStatus.PathComplete)
            {
                // Only complete paths are cached, so points with partial paths are calculated
                // again on later searches.
                validPos.Add(pos);
                canCalcPath = true;
                return pos;
            }
        }

        // Nothing qualified in this window, and canCalcPath keeps the false set at the start.
        return Vector3.zero;
    }
}
