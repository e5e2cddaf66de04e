/*
 * Applies a fixed amount of health loss to the player and to one nearby non-player character when
 * InflictDamageToTarget is called. The physics trigger callbacks only record who is in contact:
 * IsDamaging tracks the player's environment collider, and cachedNonPlayer holds the last NPC seen
 * while EnemyCheck is on. The UnityEvents report contact changes, so a scene can hook
 * InflictDamageToTarget to them or to other calls. IsDamaging is cleared on exit, on disable and
 * once the player is dead, so a stale flag cannot keep hurting the player.
 */
using UnityEngine;
using TalnoDex.Scripts.NonPlayer;
using UnityEngine.Events;
using ScriptableObjectArchitecture;

/// <summary>
/// Contact with the player is recognised by reference equality with the collider stored in the
/// shared variable, not by tag or layer.
/// </summary>
public class LevelDamageObject : MonoBehaviour
{
    [SerializeField] private float _DamageHealthLoss = 10.0f;
    [Space]
    [SerializeField] CapsuleColliderVariable _TargetPlayerEnvironmentCollider;
    [SerializeField] HealthVariable _TargetPlayerHealth;
    [Space]
    [SerializeField] private bool _IsPoison;
    [SerializeField] private bool _isBlackout;

    [SerializeField]
    GameObject _BloodSplatter;
    [SerializeField] UnityEvent onCollisionEnter;
    [SerializeField] UnityEvent onCollisionExit;
    [SerializeField] UnityEvent onCollisionStay;
    [SerializeField] UnityEvent onAnyCollisionEnter;

    /// <summary>
    /// When false, every NPC branch below is skipped, so the object only ever hurts the player.
    /// </summary>
    public bool EnemyCheck;

    /// <summary>
    /// Holds at most one NPC. A later contact overwrites an earlier one, so only the latest NPC is
    /// damaged per call.
    /// </summary>
    private NonPlayerController cachedNonPlayer;

    public float BloodSplatterLifeTime { get; set; } = 1.0f;

    AudioSource AudioSourceProperty { get; set; }

    public bool IsDamaging { get; private set; }

    private void OnDisable()
    {
        IsDamaging = false;
    }

    private void Update()
    {
        // The null guard lets the object run before the player's health has been assigned.
        if (_TargetPlayerHealth.Value != null)
        {
            if(_TargetPlayerHealth.Value.IsDead)
            {
                IsDamaging = false;
            }
        }
    }

    private void OnTriggerEnter(Collider collider)
    {        
        if (_TargetPlayerEnvironmentCollider.Value == collider)
        {            
            IsDamaging = true;
            onCollisionEnter?.Invoke();
        }
        else if (EnemyCheck)
        {
            if (collider.GetComponent<NonPlayerController>() != null)
            {
                cachedNonPlayer = collider.GetComponent<NonPlayerController>();
                onCollisionEnter?.Invoke();
            }            
        }
        // Raised for every collider that enters, whether or not it is the player or an NPC.
        onAnyCollisionEnter?.Invoke();
    }
    private void OnTriggerExit(Collider collider)
    {
        if (_TargetPlayerEnvironmentCollider.Value == collider)
        {
            IsDamaging = false;
            onCollisionExit?.Invoke();
            // Returning here keeps a player exit from also being treated as an NPC exit.
            return;
        }    
        if(EnemyCheck)
        {
            if (collider.GetComponent<NonPlayerController>() != null)
            {
                cachedNonPlayer = null;
                onCollisionExit?.Invoke();
            }
        }
    }
    private void OnTriggerStay(Collider collider)
    {        
        if (_TargetPlayerEnvironmentCollider.Value == collider)
        {            
            onCollisionStay?.Invoke();
            return;
        }
        if (EnemyCheck)
        {
            // Unlike enter and exit, the stay path also requires layer 11 before looking for an
            // NPC. Because it re-caches on every physics step, an NPC that stays inside is picked
            // up again after InflictDamageToTarget clears the cache.
            if (collider.gameObject.layer == 11)
            {
                NonPlayerController npc = collider.GetComponent<NonPlayerController>();
                if (npc != null)
                {
                    cachedNonPlayer = npc;
                    onCollisionStay?.Invoke();
                }            
            }
        }
    }
    private void OnCollisionEnter(Collision collision)
    {
        if (_TargetPlayerEnvironmentCollider.Value == collision?.collider)
        {
            onAnyCollisionEnter?.Invoke();
            return;
        }
        if (EnemyCheck)
        {
            if (collision.gameObject.GetComponent<NonPlayerController>() != null)
            {
                cachedNonPlayer = collision.gameObject.GetComponent<NonPlayerController>();
                onAnyCollisionEnter?.Invoke();
            }
        }
    }
    /// <summary>
    /// Each call hits the player once if IsDamaging is set, and the cached NPC once. Calling it
    /// repeatedly, for example from onCollisionStay, is what turns contact into damage over time.
    /// </summary>
    public void InflictDamageToTarget()
    {
        if (IsDamaging)
        {
            _TargetPlayerHealth.Value.InflictDamage(_DamageHealthLoss, null, Vector3.zero, gameObject.name, _IsPoison, _isBlackout, false, false, false, EnemyInfo.DinoTag.None);
            if (_BloodSplatter != null)
            {
                Instantiate(_BloodSplatter, transform.position, transform.rotation);
            }
        }

        if(cachedNonPlayer != null)
        {
            TalnoDex.Scripts.Health npcHealthComp = cachedNonPlayer.GetComponent<TalnoDex.Scripts.Health>();
            if (npcHealthComp != null)
            {
                // The NPC call passes false where the player call passes _isBlackout, so only the
                // player can get that effect.
                npcHealthComp.InflictDamage(_DamageHealthLoss, null, Vector3.zero, gameObject.name, _IsPoison, false, false, false, false, EnemyInfo.DinoTag.None);
            }
            // Clearing the cache means an NPC is hurt once per caching; it must be seen again by a
            // trigger callback before it can be hurt again.
            cachedNonPlayer = null;
        }
    }
}
