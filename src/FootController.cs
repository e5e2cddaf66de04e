/*
 * Reads the kick button each frame, charges a stamina cost set by the hub's endurance level, fires
 * the foot animation trigger and raises onAttack. Stamina otherwise refills at 100 per second, up
 * to the kick cost itself. So a kick needs a full bar: with a cost of 50, an empty bar refills in
 * 0.5 s. Hit, a public method, casts the short ray that lands the blow. lockHit is cleared on each
 * new kick and set after damaging a Health, so one kick damages at most once.
 */
using System;
using TalnoDex.Scripts;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;

public class FootController : MonoBehaviour
{
    [SerializeField] GameObject _CameraRaySpawn;
    [SerializeField] PlayerInputActionsVariable _PlayerInputActionsVariable;
    [SerializeField] HUBDataVariable _hubDataVariable;
    [SerializeField] FloatVariable footKickStamina;
    [SerializeField] float kickHitDistance = 2.5f;
    [SerializeField] float kickDamage = 10f;
    [SerializeField] Animator footAnimator;
    [SerializeField] LayerMask RaycastIgnorableLayers;
    [SerializeField] GameObject[] BloodSplatterImpact;

    [SerializeField] BoolVariable _IsHUDDisabledOnLevel;

    [SerializeField] public UnityEvent onHit;
    [SerializeField] public UnityEvent onAttack;

    private bool lockHit;

    void Update()
    {
        // No input is read while paused, after the game ends, when the level turns the HUD off, or
        // before Rewired and the input actions are ready.
        if (TimeScaleController.IsGamePaused ||
            TalnoDex.Scripts.UI.EndGameMenu.HasGameEnded || _IsHUDDisabledOnLevel.Value ||
            Rewired.ReInput.isReady == false || _PlayerInputActionsVariable.Value == null)
        {
            return;
        }

        int kickStaminaVal = AlgorithmsHolder.GetPlayerVitalityValue(_hubDataVariable.Value.enduranceLevel);

        if (_PlayerInputActionsVariable.Value.GetButtonDown((int)InputHelper.ActionID.KICK) &&
            footKickStamina.Value >= kickStaminaVal)
        {
            lockHit = false;

            footAnimator.SetTrigger(FootHit);
            // The upper bound here is only int.MaxValue. The tighter cap comes from the refill
            // branch below.
            footKickStamina.Value = Mathf.Clamp(footKickStamina.Value - kickStaminaVal, 0, int.MaxValue);
            onAttack?.Invoke();
        }
        else
        {
            // Refill also runs on frames where the button was pressed but stamina was short. It
            // uses Time.deltaTime, not the controller's scaled delta.
            footKickStamina.Value = Mathf.Clamp(footKickStamina.Value + Time.deltaTime * 100f, 0, kickStaminaVal);
        }
    }

    public void Hit()
    {
        // The mask is inverted, so the listed layers are skipped and every other layer can be hit.
        if (Physics.Raycast(_CameraRaySpawn.transform.position,
                _CameraRaySpawn.transform.forward,
                out RaycastHit hit,
                kickHitDistance, ~RaycastIgnorableLayers))
        {
            if (lockHit == false && hit.collider.gameObject != null)
            {
                var hitHealth = GetHealth(hit.collider.gameObject);
                if (hitHealth != null)
                {
                    hitHealth.InflictDamage(kickDamage, null, hit.point, String.Empty);
                    if (hit.collider != null)
                    {
                        SpawnParticles(hit);
                    }

                    onHit?.Invoke();
                    lockHit = true;
                    return;
                }

                // Destroyable objects are reached only when no Health is found up the hierarchy.
                // This branch does not set lockHit.
                var de = hit.collider.gameObject.GetComponent<DestroyableObject>();

                if (de != null && de.GetEnableState())
                {
                    de.TriggerChallengeEvent();
                    de.Instant();
                    onHit?.Invoke();
                }
            }
        }
    }

    private static readonly int FootHit = Animator.StringToHash("FootHit");
    private static readonly int FootHit2 = Animator.StringToHash("FootHit2");

    bool AnimatorIsPlaying(string stateName)
    {
        if (AnimatorIsPlaying())
        {
            return footAnimator.GetCurrentAnimatorStateInfo(0).IsName(stateName);
        }

        return false;
    }

    /// <summary>
    /// True while the layer 0 state's length is greater than its normalizedTime.
    /// </summary>
    bool AnimatorIsPlaying()
    {
        return footAnimator.GetCurrentAnimatorStateInfo(0).length >
               footAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime;
    }

    /// <summary>
    /// Walks from the hit object up through its parents and returns the first Health found, or null
    /// at the root.
    /// </summary>
    TalnoDex.Scripts.Health GetHealth(GameObject obj)
    {
        if (obj != null)
        {
            var healithObj = obj.transform.GetComponent<TalnoDex.Scripts.Health>();
            if (healithObj != null)
            {
                return healithObj;
            }

            if (obj.transform.parent != null)
            {
                return GetHealth(obj.transform.parent.gameObject);
            }
        }

        return null;
    }

    private void SpawnParticles(RaycastHit hit)
    {
        if (BloodSplatterImpact != null && BloodSplatterImpact.Length > 0)
        {
            var random = new System.Random();
            var bloodIndex = random.Next(0, BloodSplatterImpact.Length);
            // Faces the effect along the surface normal, scales it to 1.5 times the prefab size,
            // and destroys it after 10 seconds.
            var blood = Instantiate(BloodSplatterImpact[bloodIndex], hit.point, Quaternion.LookRotation(hit.normal));
            blood.transform.localScale = blood.transform.localScale * 1.5f;
            Destroy(blood, 10f);
        }
    }
}
