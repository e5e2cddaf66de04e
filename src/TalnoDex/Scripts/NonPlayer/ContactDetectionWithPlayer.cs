using ScriptableObjectArchitecture;
using UnityEngine;

namespace TalnoDex.Scripts.NonPlayer
{
    /// <summary>
    /// Sphere trigger around an enemy that tells whether the living player's capsule is inside it.
    /// The enemy hands over the player's collider and death state in its Awake.
    /// </summary>
    public class ContactDetectionWithPlayer : MonoBehaviour
    {
        private CapsuleCollider targetPlayerCollider;
        private PlayerDeathVariable targetPlayerDeath;
        private SphereCollider trigger;
        private bool isPlayerInside;

        /// <summary>
        /// A dead player no longer counts as touching.
        /// </summary>
        public bool IsPlayerInTrigger
        {
            get
            {
                return isPlayerInside && (targetPlayerDeath == null || targetPlayerDeath.Value == null ||
                                          !targetPlayerDeath.Value.IsDead);
            }
        }

        public void ApplyTargetPlayerDataOnAwake(CapsuleCollider playerCollider, PlayerDeathVariable playerDeath)
        {
            targetPlayerCollider = playerCollider;
            targetPlayerDeath = playerDeath;
        }

        /// <summary>
        /// World radius of the trigger: its radius times the largest axis of the object's scale.
        /// </summary>
        public float GetRadius()
        {
            if (trigger == null)
                trigger = GetComponent<SphereCollider>();
            if (trigger == null)
                return 0f;

            Vector3 scale = transform.lossyScale;
            return trigger.radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Max(Mathf.Abs(scale.y), Mathf.Abs(scale.z)));
        }

        private void OnDisable()
        {
            isPlayerInside = false;
        }

        private void OnTriggerEnter(Collider collider)
        {
            if (targetPlayerCollider != null && collider == targetPlayerCollider)
                isPlayerInside = true;
        }

        private void OnTriggerExit(Collider collider)
        {
            if (targetPlayerCollider != null && collider == targetPlayerCollider)
                isPlayerInside = false;
        }
    }
}
