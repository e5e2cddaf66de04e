/*
 * Attack variant that adds a vine snare on top of the base chase. After each base update it counts
 * down the controller's _SnareTimer. Once the timer is spent it checks range and line of sight to
 * decide whether to start or stop snaring. Starting grows the vine, registers this NPC as a snarer
 * on the player and runs a coroutine on CoroutineHandler that rolls for a snare after a random
 * delay; stopping retracts the vine, unregisters the NPC and sets the cooldown. The timer lives on
 * the controller, so it carries over when the state is left and entered again.
 */
using TalnoDex.Scripts.NonPlayer;
using TalnoDex.Scripts.Player;
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

public class NPC_AttackVineSnareState : NPC_AttackState
{
    private bool isSnaring;
    private PlayerController cachedPlayerController;
    private VineGrowTowardsPlayer vineGrowTowardsPlayer;
    private Coroutine snareCoroutine;

    public NPC_AttackVineSnareState(GameObject gObject, NPC_AI parent) : base(gObject, parent)
    {
        vineGrowTowardsPlayer = gObject.GetComponent<VineGrowTowardsPlayer>();
    }

    public override void OnEnter()
    {
        base.OnEnter();

        isSnaring = false;
        // Null-conditional, so entry works without an assigned player target; OnUpdate retries the
        // lookup.
        cachedPlayerController = _controller.playerTarget?.Value?.GetComponent<PlayerController>();

        vineGrowTowardsPlayer?.Stop();
        vineGrowTowardsPlayer?.Retract();
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        if (cachedPlayerController == null)
        {
            if (_controller.playerTarget?.Value != null)
            {
                cachedPlayerController = _controller.playerTarget.Value.GetComponent<PlayerController>();
            }
        }

        // While the cooldown runs, no snare decision is made, though the base chase above has
        // still run.
        if (_controller._SnareTimer > 0)
        {
            _controller._SnareTimer -= TimeScaleController.DeltaTime;

            return;
        }

        bool canSnare = CanSnarePlayer();
        bool playerIsSnared = vineGrowTowardsPlayer.IsPlayerSnared();

        // Only changes act: snaring starts when it newly becomes possible and stops when it no
        // longer is. Staying in either condition does nothing.
        if (canSnare && !isSnaring)
        {
            StartSnaring();
        }
        else if (!canSnare && isSnaring)
        {
            StopSnaring();
        }

        HandleVineVisibility(playerIsSnared, canSnare);
    }

    public override void OnExit()
    {
        base.OnExit();

        // StopSnaring also sets the cooldown, so leaving the state always starts a full
        // _SnareCooldown.
        StopSnaring();

        vineGrowTowardsPlayer?.Retract();
        vineGrowTowardsPlayer?.Stop();
    }

    public override void Notify(int ID, object Params)
    {
        base.Notify(ID, Params);

        // On STOP, any snare is broken off as well as the base halt.
        if (ID == (int)NPC_AI.StateNotifications.STOP)
        {
            StopSnaring();
        }
    }

    private void StartSnaring()
    {
        // Guards against starting while the cooldown is still running.
        if (_controller._SnareTimer > 0)
            return;

        isSnaring = true;
        vineGrowTowardsPlayer?.Grow();
        // The player receives this NPC's GameObject with _SnareDuration; RemoveSnarer later uses
        // the same GameObject to unregister it.
        cachedPlayerController?.AddSnarer(gObject, _controller._SnareDuration);

        // Only one delay coroutine runs at a time; the field is cleared when the coroutine is
        // stopped or finishes its loop.
        if (snareCoroutine == null)
        {
            snareCoroutine = CoroutineHandler.Instance.StartCoroutine(SnareWithNaturalDelay());
        }
    }

    private void StopSnaring()
    {
        isSnaring = false;
        vineGrowTowardsPlayer?.Retract();
        // Every stop starts the cooldown, whether or not a snare landed.
        _controller._SnareTimer = _controller._SnareCooldown;

        cachedPlayerController?.RemoveSnarer(gObject);

        if (snareCoroutine != null)
        {
            CoroutineHandler.Instance.StopCoroutine(snareCoroutine);
            snareCoroutine = null;
        }
    }

    private void HandleVineVisibility(bool isPlayerSnared, bool canSnare)
    {
        // The vine is pulled back only when the player is neither snared nor within reach, so a
        // snared player keeps the vine out.
        if (!isPlayerSnared && !canSnare)
        {
            if (isSnaring)
                StopSnaring();

            vineGrowTowardsPlayer?.Retract();
            vineGrowTowardsPlayer?.Stop();
        }
    }

    private bool CanSnarePlayer()
    {
        if (cachedPlayerController == null)
            return false;

        Vector3 npcPosition = gObject.transform.position;
        // Uses the last scent point chosen by the base update, not the player's transform.
        Vector3 playerPosition = cachePlayerPos;

        Vector3 toPlayer = playerPosition - npcPosition;
        float distance = toPlayer.magnitude;

        if (distance > _controller._SnareRadius)
            return false;

        Debug.DrawLine(npcPosition, playerPosition, Color.red);

        // The ray stops at the first collider on _DistanceMask or the ThirdPerson layer. Only a
        // ThirdPerson hit counts as line of sight, so any blocker in between fails the check.
        int combinedLayerMask = _controller._DistanceMask | LayerMask.GetMask("ThirdPerson");

        RaycastHit hit;
        if (Physics.Raycast(npcPosition, toPlayer.normalized, out hit, distance, combinedLayerMask))
        {
            return hit.collider.gameObject.layer == LayerMask.NameToLayer("ThirdPerson");
        }

        return false;
    }


    /// <summary>
    /// Waits a random 0.5 to 1.5 s of scaled time and aborts if snaring ends, line of sight is lost
    /// or the player is already snared. Then it succeeds with 70% odds. Either outcome sets the
    /// cooldown, so OnUpdate returns early until the cooldown runs out.
    /// </summary>
    private IEnumerator SnareWithNaturalDelay()
    {
        while (isSnaring)
        {
            float delay = Random.Range(0.5f, 1.5f);
            float timer = 0f;

            while (timer < delay)
            {
                timer += TimeScaleController.DeltaTime;
                if (!isSnaring || !CanSnarePlayer() || (vineGrowTowardsPlayer != null && vineGrowTowardsPlayer.IsPlayerSnared()))
                {
                    yield break;
                }

                yield return null;
            }

            // E.g. a Random.value of 0.4 succeeds and 0.8 fails. The other conditions are checked
            // again because they may have changed during the wait.
            float successChance = 0.7f;
            if (Random.value <= successChance && isSnaring && CanSnarePlayer() && (vineGrowTowardsPlayer == null || !vineGrowTowardsPlayer.IsPlayerSnared()))
            {
                TriggerVineSnare();
                _controller._SnareTimer = _controller._SnareCooldown;

                // Cleared before leaving, so a later StartSnaring can launch a new coroutine.
                snareCoroutine = null;

                yield break;
            }
            else
            {
                // Don't attempt snare after cooldown because after that we restart the whole thing. Or else we will snare twice in a row.
                _controller._SnareTimer = _controller._SnareCooldown;
            }

            yield return null;
        }

        snareCoroutine = null;
    }

    private void TriggerVineSnare()
    {
        Debug.Log("Vine snare triggered successfully.");
    }

    public override AIState GetState()
    {
        return AIState.AttackVineSnare;
    }
}
