/*
 * Base chase-and-attack state for an NPC driven by NPC_AI. Each tick it first handles a pending
 * stun, then picks a target from the player's scent trail through GetScentPlayerPos. With no
 * reachable scent it asks AIStateTransformData for the next state and reports the last known
 * position. Otherwise it either stops to shoot from range or walks the nav agent toward the scent
 * point. A run multiplier that ramps up with agent speed feeds the walking animation, and
 * subclasses change behaviour through the virtual position, reachability and focus hooks.
 */
using TalnoDex.Scripts.NonPlayer;
using ScriptableObjectArchitecture;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class NPC_AttackState : IState
{
    protected NPC_AI parent;
    protected GameObject gObject;
    Material mat;
    protected NonPlayerController _controller;

    /// <summary>
    /// Seconds of stun left. A STUN notification sets it, and it is counted down while the NPC is
    /// stunned.
    /// </summary>
    protected float stunTime;
    /// <summary>
    /// Run blend from 0 to 1 passed to SetWalkingAnim; it is reset to 0 whenever the NPC stops, is
    /// bitten or enters the state.
    /// </summary>
    protected float runMultiplier;
    /// <summary>
    /// Last scent point targeted. It stays Vector3.zero until a target has been found, and while it
    /// is zero no TARGET_LOST is sent.
    /// </summary>
    protected Vector3 cachePlayerPos;

    // Scent positions already confirmed reachable, so their paths are not recalculated.
    readonly HashSet<Vector3> validPos = new HashSet<Vector3>();
    /// <summary>
    /// Scent index where the next search resumes after hitting its calculation cap; 0 means start
    /// from the beginning.
    /// </summary>
    int nextScentIndex;

    // Position at the previous tick, used to estimate movement speed.
    Vector3 lastPosition = Vector3.zero;

    public NPC_AttackState(GameObject gObject, NPC_AI parent)
    {
        this.gObject = gObject;
        this.parent = parent;
        _controller = gObject.GetComponent<NonPlayerController>();
    }

    /// <summary>
    /// STUN starts a half-second stun, BITE drops the run blend and STOP halts the agent where it
    /// stands. Any other ID is ignored.
    /// </summary>
    public virtual void Notify(int ID, object Params)
    {
        switch ((NPC_AI.StateNotifications)ID)
        {
            case NPC_AI.StateNotifications.STUN:
                stunTime = .5f;
                break;
            case NPC_AI.StateNotifications.BITE:
                runMultiplier = 0;
                break;
            case NPC_AI.StateNotifications.STOP:
                NonPlayerController controller = parent.entity;
                controller.SetWalkingAnim(false, 0);
                controller.NavMeshAgentProperty.SetDestination(gObject.transform.position);
                break;
            default: break;
        }
    }

    public virtual void OnEnter()
    {
        // The reachability cache is emptied on entry and exit, so points found in an earlier
        // attack are checked again.
        validPos.Clear();
        runMultiplier = 0;
        parent.entity.SetWalkingAnim(false, 0);
        // Seeding lastPosition here keeps the first tick's speed reading from spanning a stale
        // position.
        lastPosition = gObject.transform.position;
    }

    public virtual void OnExit()
    {
        validPos.Clear();
    }

    public void OnDestroy()
    {
    }

    public virtual void OnUpdate()
    {
        // Units moved since the previous tick, per second. When DeltaTime is zero and the NPC has
        // not moved, this gives NaN, which the checks below treat as standing still.
        float posDistPerSec = Vector3.Distance(gObject.transform.position, lastPosition) / TimeScaleController.DeltaTime;

        // A stun overrides everything else this tick. The early return also skips the animation
        // update and lastPosition, so the next speed reading spans the whole stun.
        if (stunTime > 0 && IsStunPossible())
        {
            _controller.SetStun();
            _controller.NavMeshAgentProperty.SetDestination(gObject.transform.position);
            runMultiplier = 0;
            stunTime -= TimeScaleController.DeltaTime;
            return;
        }

        bool canCalcPath;
        Vector3 playerPos = GetScentPlayerPos(out canCalcPath);

        // No reachable scent: stop, hand control to the next state and pass on the cached
        // position.
        if (!canCalcPath)
        {
            _controller.NavMeshAgentProperty.SetDestination(gObject.transform.position);
            runMultiplier = 0;

            AIStateTransformData.SetNextState(gObject, parent);

            // Pass on the last known player position.
            if (cachePlayerPos != Vector3.zero)
                parent.Notify((int)NPC_AI.StateNotifications.TARGET_LOST, cachePlayerPos);
        }
        else
        {
            cachePlayerPos = playerPos;

            float distance;
            // DistanceAttack is true only for NPCs with a ranged attack, and only when the target
            // is strictly between _MinPlayerAttack and _MaxPlayerAttack.
            if (DistanceAttack(playerPos, out distance))
            {
                RaycastHit hit;
                // A forward ray from one unit up on _DistanceMask. Only a hit on layer 9 leads to
                // shooting; any other hit keeps the NPC moving toward the target.
                if (Physics.Raycast(GetEnemyPos(), gObject.transform.TransformDirection(Vector3.forward), out hit, Mathf.Infinity, _controller._DistanceMask))
                {
                    Debug.DrawRay(GetEnemyPos(), gObject.transform.TransformDirection(Vector3.forward) * distance, Color.green);
                    if (hit.collider != null && hit.collider.gameObject.layer == 9)
                    {
                        _controller.SetRangeAttack();
                        _controller.NavMeshAgentProperty.SetDestination(gObject.transform.position);
                        _controller.RotateTowards(_controller.playerTarget.Value.transform);
                        _controller.ShootIfPossible();
                        runMultiplier = 0;
                    }
                    else
                    {
                        // The ramp grows by DeltaTime × _RunTimeChange × agent speed, clamped to
                        // 0..1. E.g. 0.02 s × 2 × 5 adds 0.2 per tick.
                        runMultiplier = Mathf.Clamp(runMultiplier + (TimeScaleController.DeltaTime) * _controller._RunTimeChange * _controller.NavMeshAgentProperty.velocity.magnitude, 0f, 1f);
                        _controller.NavMeshAgentProperty.SetDestination(playerPos);
                    }
                }
                else
                {
                    // With nothing hit on _DistanceMask, the NPC stops and faces the player in
                    // range-attack pose but does not call ShootIfPossible.
                    _controller.SetRangeAttack();
                    _controller.NavMeshAgentProperty.SetDestination(gObject.transform.position);
                    _controller.RotateTowards(_controller.playerTarget.Value.transform);
                    runMultiplier = 0;
                }

                _controller.TriggerIdleEvent();
            }
            else
            {
                // The run blend builds only while the NPC actually moved since the last tick.
                // Standing still or a NaN reading resets it.
                if (posDistPerSec != 0 && !float.IsNaN(posDistPerSec))
                    runMultiplier = Mathf.Clamp(runMultiplier + TimeScaleController.DeltaTime * _controller._RunTimeChange * _controller.NavMeshAgentProperty.velocity.magnitude, 0f, 1f);
                else
                    runMultiplier = 0;

                _controller.NavMeshAgentProperty.SetDestination(playerPos);

                // Turns towards the player only when HasPlayerFocus agrees, which subclasses may
                // redefine.
                if (HasPlayerFocus())
                    _controller.RotateTowards(_controller.playerTarget.Value.transform);

                // Stores the live player position on the controller, not the scent target.
                _controller.CachedPlayerPosition = _controller.playerTarget.Value.transform.position;

                _controller.TriggerIdleEvent();

                Popcron.Gizmos.Line(gObject.transform.position, playerPos, Color.green, false);
                Debug.DrawLine(gObject.transform.position, playerPos, Color.green);
            }
            _controller.UpdateArrowHint();
        }
        // The walking flag uses the same moved-this-tick test as the run ramp.
        _controller.SetWalkingAnim(posDistPerSec != 0 && !float.IsNaN(posDistPerSec), runMultiplier);

        // End-of-tick: record position for next frame's distance reading.
        lastPosition = gObject.transform.position;
    }

    protected bool DistanceAttack(Vector3 position, out float distance)
    {
        NonPlayerController enemy = parent.entity;
        if (enemy._HasDistanceAttack)
        {
            // Measured from GetEnemyPos, one unit above the NPC's pivot.
            float dist = Vector3.Distance(position, GetEnemyPos());
            distance = dist;
            return dist > enemy._MinPlayerAttack && dist < enemy._MaxPlayerAttack;
        }
        distance = 0;
        return false;
    }

    protected virtual bool IsAttackPossible(Vector3 pos)
    {
        return true;
    }

    protected virtual bool IsStunPossible()
    {
        return true;
    }

    public virtual AIState GetState()
    {
        return AIState.Attack;
    }

    public virtual bool HasPlayerFocus()
    {
        // The player is in focus within three times the contact detection radius; e.g. a radius of
        // 1.5 gives 4.5 units.
        return Vector3.Distance(parent.entity.playerTarget.Value.transform.position, gObject.transform.position) <= _controller._CharacterPlayerContactDetection.GetRadius() * 3;
    }

    protected virtual Vector3 GetEnemyPos()
    {
        return new Vector3(gObject.transform.position.x,
                                                  gObject.transform.position.y + 1,
                                                  gObject.transform.position.z);
    }

    protected virtual Vector3 GetRawPlayerPos()
    {
        return new Vector3(parent.entity.playerTarget.Value.transform.position.x,
                                                  parent.entity.playerTarget.Value.transform.position.y + 1,
                                                  parent.entity.playerTarget.Value.transform.position.z);
    }

    /// <summary>
    /// Walks the scent trail from nextScentIndex and returns the first point that passes
    /// IsAttackPossible and is either already in validPos or has a complete nav path, which is then
    /// cached. It returns Vector3.zero with canCalcPath false when no point in this call's window
    /// qualifies.
    /// </summary>
    protected virtual Vector3 GetScentPlayerPos(out bool canCalcPath)
    {
        NavMeshAgent agent = _controller.NavMeshAgentProperty;
        NavMeshPath navPath = new NavMeshPath();

        ScentCollection collection = parent.entity.playerScents;

        int calculationCount = 0;
        int firstIndex = nextScentIndex;
        // Reset before the loop, so a search that runs to the end without hitting the cap starts
        // from the first scent next time.
        nextScentIndex = 0;
        // E.g. with 5 scents, only indices 0 to 3 are checked.
        for (int i = firstIndex; i < collection.Count - 1; i++) // Skip last element
        {
            // At most two new path calculations per call keep the per-frame cost bounded; cached
            // reachable points do not count. The next call goes on from where this one stopped.
            if (calculationCount >= 2)
            {
                nextScentIndex = i;
                break;
            }

            Transform scent = collection[i].transform;
            Vector3 pos = scent.transform.position;

            if (!IsAttackPossible(pos))
                continue;

            if (validPos.Contains(pos))
            {
                canCalcPath = true;
                return pos;
            }

            calculationCount++;
            // Only a PathComplete result counts. Partial paths are neither accepted nor cached, so
            // they are calculated again later.
            if (agent.CalculatePath(pos, navPath) && navPath.status == NavMeshPathStatus.PathComplete)
            {
                validPos.Add(pos);
                canCalcPath = true;
                return pos;
            }
        }

        canCalcPath = false;
        return Vector3.zero;
    }

    protected virtual Vector3 GetDestPoint()
    {
        // Random navmesh point within _WanderingAttackRange, used as a fallback target.
        return parent.entity.RandomNavmeshLocation(_controller._WanderingAttackRange, 5);
    }
}
