/*
 * Handles a water trigger volume. When a collider whose parent is tagged Player enters, that
 * parent's Rigidbody gets high drag, no gravity and a slow sinking velocity; on exit, drag 1 and
 * gravity come back. Colliders tagged EyeLevel separately fire the UI-enabled and UI-disabled
 * events. InflictDamageToTarget deals damage only once the shared air value has run out, so
 * whoever calls it decides how often damage ticks.
 */
using TalnoDex.Scripts;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;

public class LevelObjectWater : MonoBehaviour
{
    [SerializeField] private UnityEvent OnWaterEnabled;
    [SerializeField] private UnityEvent OnWaterUIEnabled;
    [SerializeField] private UnityEvent OnWaterUIDisabled;
    [SerializeField] private UnityEvent OnWaterStay;
    [SerializeField] private UnityEvent OnWaterDisabled;
    [SerializeField] private FloatVariable _Air;
    [SerializeField] private HealthVariable _TargetPlayerHealth;
    [SerializeField] private float _DamageHealthLoss = 10f;
    
    void OnTriggerEnter(Collider Other)
    {
        GameObject colliderGameObject = Other.gameObject;
        // The player check looks at the collider's parent, so a collider with no parent never gets
        // the water physics, even if it is tagged Player itself.
        if (colliderGameObject.transform.parent != null) {
            var playerEntity = colliderGameObject.transform.parent;
            if (colliderGameObject.transform.parent.CompareTag("Player"))
            {
                playerEntity.GetComponent<Rigidbody>().drag = 5;
                playerEntity.GetComponent<Rigidbody>().useGravity = false;
                // Setting velocity outright cancels any fall speed the player carried in, leaving
                // a steady drift of -0.5 downward that drag 5 damps further.
                playerEntity.GetComponent<Rigidbody>().velocity = new Vector3(0, -0.5f, 0);
                OnWaterEnabled?.Invoke();
            }
        }
        
        if (colliderGameObject.CompareTag("EyeLevel"))
        {
            // Searches upward from the eye-level collider, so it may reach the same player
            // Rigidbody already changed above; this path also zeroes angular velocity.
            Rigidbody playerEyelLevel = colliderGameObject.GetComponentInParent<Rigidbody>();
            if (playerEyelLevel != null)
            {
                playerEyelLevel.useGravity = false;
                playerEyelLevel.velocity = Vector3.zero;
                playerEyelLevel.angularVelocity = Vector3.zero;
            }
            
            OnWaterUIEnabled?.Invoke();
        }
    }

    private void OnTriggerStay(Collider Other)
    {
        GameObject colliderGameObject = Other.gameObject;
        if (colliderGameObject.transform.parent != null && colliderGameObject.transform.parent.CompareTag("Player"))
        {
            OnWaterStay?.Invoke();
            // OnWaterEnabled fires on every physics step while the player stays inside, not only
            // on entry.
            OnWaterEnabled?.Invoke();
        }
    }

    private void OnTriggerExit(Collider Other)
    {
        GameObject colliderGameObject = Other.gameObject;
        if (colliderGameObject.transform.parent != null && colliderGameObject.transform.parent.CompareTag("Player")) 
        {
            var playerEntity = colliderGameObject.transform.parent;
            playerEntity.GetComponent<Rigidbody>().drag = 1;
            playerEntity.GetComponent<Rigidbody>().useGravity = true;
            // Exit zeroes velocity, so any upward speed the player had when leaving the water is
            // lost.
            playerEntity.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 0);
            OnWaterDisabled?.Invoke();
        }

        if (colliderGameObject.CompareTag("EyeLevel"))
        {
            OnWaterUIDisabled?.Invoke();
        }
    }

    public void InflictDamageToTarget() {
        // With air above zero the call does nothing; damage applies only at zero or below.
        if (_Air.Value <= 0)
        {
            _TargetPlayerHealth.Value.InflictDamage(_DamageHealthLoss, null, Vector3.zero, gameObject.name, false, false, false, false, true, EnemyInfo.DinoTag.None);
        }
    }
}
