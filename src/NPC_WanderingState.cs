using TalnoDex.Scripts.NonPlayer;
using UnityEngine;
using UnityEngine.AI;
using ScriptableObjectArchitecture;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Popcron;

/// <summary>
/// Defines the behavior when the NPC is wandering.
/// </summary>
public class NPC_WanderingState : IState
{
    // Optimized constants
    private const float DESTINATION_SET_COOLDOWN = 0.25f;
    /// <summary>
    /// Up to this many reachable points are kept; a new sample beyond the limit evicts the oldest.
    /// </summary>
    private const int WANDER_CACHE_SIZE = 10;
    /// <summary>
    /// Seconds between refreshing one cached wander point while in this state.
    /// </summary>
    private const float CACHE_UPDATE_INTERVAL = 3f;

    protected NPC_AI parent;
    protected GameObject gObject;

    protected Vector3 cachedDestination;

    protected NonPlayerController _controller;

    private Vector3 cachedOverridedPosition;

    private bool needRecalculation;

    private float currentCheckPathTime;
    private Vector3 lastPos;
    private float _nextScentPathCheckTime;
    private int _nextScentIndex;

    private Vector3 lastPosition = Vector3.zero;

    private HashSet<Vector3> validPos = new HashSet<Vector3>();

    // Performance optimization fields
    private Vector3 _lastSetDestination = Vector3.positiveInfinity;
    /// <summary>
    /// Time.time before which a destination close to the last one is not resent to the agent,
    /// unless the agent has nearly stopped.
    /// </summary>
    private float _nextDestinationSetTime;
    private readonly List<Vector3> _cachedWanderPoints = new List<Vector3>();
    private float _nextCacheUpdateTime;

    // Optimized movement detection
    private bool lastWalkState;

    public NPC_WanderingState(GameObject gObject, NPC_AI parent, bool isInit = false)
    {
        this.gObject = gObject;
        this.parent = parent;
        this._controller = gObject.GetComponent<NonPlayerController>();
        cachedDestination = Vector3.zero;
        this.lastPos = gObject.transform.position;
        currentCheckPathTime = 0;
        _nextScentPathCheckTime = 0f;
    }

    /// <summary>
    /// Triggers for the assigned notification with the supplied parameters.
    /// </summary>
    /// <param name="ID">Notification ID.</param>
    /// <param name="Params">Notification Parameters.</param>
    public virtual void Notify(int ID, object Params)
    {
        switch ((NPC_AI.StateNotifications)ID)
        {
            case NPC_AI.StateNotifications.SET_DEST:
                cachedDestination = (Vector3)Params;
                cachedOverridedPosition = cachedDestination;
                parent.entity.NavMeshAgentProperty.SetDestination(cachedDestination);
                break;

            case NPC_AI.StateNotifications.RECALCULATE_DEST:
                needRecalculation = true;
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Called when entering state.
    /// </summary>
    public virtual void OnEnter()
    {
        validPos.Clear();
        lastPos = gObject.transform.position;
        lastPosition = gObject.transform.position;
        parent.entity.SetWalkingAnim(false, 0);

        // OPTIMIZED: Cache initial wander points
        CacheInitialWanderPoints();
    }

    private void CacheInitialWanderPoints()
    {
        _cachedWanderPoints.Clear();
        for (int i = 0; i < WANDER_CACHE_SIZE; i++)
        {
            AddRandomWanderPoint();
        }
    }

    private void AddRandomWanderPoint()
    {
        // OPTIMIZED: Early position validation
        Vector3 currentPos = gObject.transform.position;

        // OPTIMIZED: Cached attack range
        float attackRange = _controller._WanderingAttackRange;

        // Points are sampled within the wandering attack range around the NPC, flattened to its
        // own height before snapping to the NavMesh.
        Vector3 randomPoint = currentPos + (UnityEngine.Random.insideUnitSphere * attackRange);
        randomPoint.y = currentPos.y; // OPTIMIZED: preserve Y level

        // The NavMesh is searched up to 3 units from the sample; a miss adds nothing, so the cache
        // can hold fewer than ten points.
        if (NavMesh.SamplePosition(randomPoint, out var hit, 3f, NavMesh.AllAreas))
        {
            _cachedWanderPoints.Add(hit.position);
            // Keeps the list as a rolling window: the eleventh point pushes out the first.
            if (_cachedWanderPoints.Count > WANDER_CACHE_SIZE)
            {
                _cachedWanderPoints.RemoveAt(0);
            }
        }
    }

    /// <summary>
    /// Called when exiting state.
    /// </summary>
    public virtual void OnExit()
    {
        validPos.Clear();
    }

    /// <summary>
    /// Called when the associated object is destroyed.
    /// </summary>
    public void OnDestroy()
    {
    }

    /// <summary>
    /// Called every frame for state agent description.
    /// </summary>
    public virtual void OnUpdate()
    {
        // OPTIMIZED: Cache time value once per frame
        float currentTime = Time.time;

        // OPTIMIZED: More efficient cache update
        if (currentTime >= _nextCacheUpdateTime)
        {
            // One new point every 3 seconds, so the wander targets drift along with the NPC.
            AddRandomWanderPoint();
            _nextCacheUpdateTime = currentTime + CACHE_UPDATE_INTERVAL;
        }

        // OPTIMIZED: Combined position validation and destination logic
        if (!AICalcHelper.CheckPosition(_controller))
        {
            // Zero doubles as "no destination" and forces a new point to be picked below.
            cachedDestination = Vector3.zero;
        }

        // OPTIMIZED: More efficient movement calculation using cached delta time
        float distance = Vector3.Distance(gObject.transform.position, lastPosition);
        // Speed over the last frame, used only to drive the walking animation; a zero delta gives
        // NaN or infinity, which the walk check filters.
        float moveSpeed = distance / TimeScaleController.DeltaTime;

        // OPTIMIZED: Combined destination recalculation logic
        if (parent.entity.NavMeshAgentProperty.remainingDistance < 0.75f ||
            cachedDestination == Vector3.zero ||
            needRecalculation)
        {
            // A new point is picked when the agent is within 0.75 of its target, has no target, or
            // was flagged as stuck or told to recalculate.
            cachedDestination = GetDestPoint();

            // OPTIMIZED: Cached avoidance priority
            if (parent.entity.navMeshAvoidenOvoidancePriority == -1)
            {
                parent.entity.NavMeshAgentProperty.avoidancePriority = NavMeshObstacleAvoidDataHolder.GetWalkingAvoidancePriority();
            }

            needRecalculation = false;
        }

        // OPTIMIZED: Much more aggressive destination setting filter
        TrySetDestination(cachedDestination);

        // OPTIMIZED: Cache scent detection result and reduce calls
        bool isScentChecked = currentTime >= _nextScentPathCheckTime;
        Vector3 scentPlayerPos = GetScentPlayerPos(out bool canCalcPath);

        // OPTIMIZED: Reduced path checking frequency
        if (currentCheckPathTime > 2f)
        {
            // Every 2 seconds the NPC is compared with its position at the previous check; under
            // 0.1 units of movement triggers a new destination.
            float path = Vector3.Distance(gObject.transform.position, lastPos);
            if (path < 0.1f)
            {
                needRecalculation = true;
            }
            lastPos = gObject.transform.position;
            currentCheckPathTime = 0;
        }

        // OPTIMIZED: Use cached delta time
        currentCheckPathTime += TimeScaleController.DeltaTime;

        // OPTIMIZED: Early exit for no scent detection
        if (!canCalcPath)
        {
            // OPTIMIZED: Faster cleanup
            if (cachedOverridedPosition != Vector3.zero && isScentChecked)
            {
                // An externally set destination is dropped once a check finds no reachable scent
                // (a throttled frame checks nothing), so a new wander point is picked next frame.
                cachedOverridedPosition = Vector3.zero;
                cachedDestination = Vector3.zero;
            }
        }
        else if (IsAttackPossible(scentPlayerPos))
        {
            // A reachable scent the subclass accepts hands control to the next state; the rest of
            // this frame's update is skipped.
            AIStateTransformData.SetNextState(gObject, parent);
            return;
        }

        // OPTIMIZED: More efficient walking detection and state management
        bool shouldWalk = moveSpeed > 0.05f && !float.IsNaN(moveSpeed);
        // The animator is only told about changes, not every frame.
        if (shouldWalk != lastWalkState)
        {
            parent.entity.SetWalkingAnim(shouldWalk, 0);
            lastWalkState = shouldWalk;
        }

        lastPosition = gObject.transform.position;
    }

    /// <summary>
    /// Return the state type.
    /// </summary>
    /// <returns>State Type.</returns>
    public virtual AIState GetState()
    {
        return AIState.Wandering;
    }

    /// <summary>
    /// Gets the next destination point.
    /// </summary>
    /// <returns>Destionation point as Vector3.</returns>
    protected virtual Vector3 GetDestPoint()
    {
        // OPTIMIZED: Simple list() operation for speed
        if (_cachedWanderPoints.Count == 0)
        {
            // With no cached points the NPC targets its own position, which counts as arrived and
            // is retried next frame.
            return gObject.transform.position;
        }

        int randomIndex = UnityEngine.Random.Range(0, _cachedWanderPoints.Count);
        return _cachedWanderPoints[randomIndex];
    }

    /// <summary>
    /// Checks if the attack is possible
    /// </summary>
    /// <returns>True if the attack is possible. True by default.</returns>
    protected virtual bool IsAttackPossible(Vector3 pos)
    {
        return true;
    }

    /// <summary>
    /// Returns by <paramref name="canCalcPath"/> if provided position can be reached from current position with NavMesh.
    /// If detected.
    /// </summary>
    /// <param name="canCalcPath">True if possible.</param>
    /// <returns>Player position.</returns>
    protected virtual Vector3 GetScentPlayerPos(out bool canCalcPath)
    {
        canCalcPath = false;

        ScentCollection scentCollection = parent.entity.playerScents;
        if (scentCollection == null || scentCollection.Count == 0)
        {
            return Vector3.zero;
        }

        NavMeshAgent navMeshAgent = _controller.NavMeshAgentProperty;

        // OPTIMIZED: Throttle heavy NavMesh path checking
        float now = Time.time;
        // Path checks run at most every 0.5 seconds; in between, this reports no scent even if one
        // is reachable.
        if (now < _nextScentPathCheckTime)
        {
            return Vector3.zero;
        }

        _nextScentPathCheckTime = now + 0.5f;

        NavMeshPath path = new NavMeshPath();

        // Process scents
        int checkedCount = 0;
        int firstIndex = _nextScentIndex;
        _nextScentIndex = 0;
        for (int i = firstIndex; i < scentCollection.Count; i++)
        {
            // OPTIMIZED: Limit path calculations per check; the next check goes on from here.
            if (checkedCount >= 2)
            {
                _nextScentIndex = i;
                break;
            }

            // Scents are checked in collection order, so earlier entries win when several are
            // reachable.
            ScentObject scentObject = scentCollection[i];
            if (scentObject == null) continue;

            Vector3 scentPos = scentObject.transform.position;
            if (!IsAttackPossible(scentPos)) continue;

            // OPTIMIZED: Check cached valid positions first
            if (validPos.Contains(scentPos))
            {
                canCalcPath = true;
                return scentPos;
            }

            // At most two new paths are calculated per check; cached hits do not count toward the
            // limit.
            checkedCount++;

            // OPTIMIZED: Single path calculation with status check
            if (navMeshAgent.CalculatePath(scentPos, path) && path.status == NavMeshPathStatus.PathComplete)
            {
                validPos.Add(scentPos);
                canCalcPath = true;
                return scentPos;
            }
        }

        return Vector3.zero;
    }

    // OPTIMIZED: New method for aggressive destination setting throttling
    private void TrySetDestination(Vector3 dest)
    {
        // OPTIMIZED: Early exit conditions
        if (dest == Vector3.zero)
        {
            return;
        }

        float currentTime = Time.time;

        // OPTIMIZED: Multiple conditions for setting destination
        bool onCooldown = currentTime < _nextDestinationSetTime;
        bool tooClose = Vector3.SqrMagnitude(dest - _lastSetDestination) < 0.25f; // OPTIMIZED: squared magnitude for speed
        bool agentStuck = _controller.NavMeshAgentProperty.velocity.sqrMagnitude < 0.01f; // OPTIMIZED: if agent is barely moving, allow new destination

        // The destination is resent when the cooldown has passed, it moved at least 0.5 units
        // (squared 0.25), or the agent is barely moving.
        if (onCooldown && tooClose && !agentStuck)
        {
            return; // OPTIMIZED: skip unnecessary updates
        }

        // OPTIMIZED: Only set destination when needed
        _controller.NavMeshAgentProperty.SetDestination(dest);
        _lastSetDestination = dest;
        _nextDestinationSetTime = currentTime + DESTINATION_SET_COOLDOWN;
    }
}
