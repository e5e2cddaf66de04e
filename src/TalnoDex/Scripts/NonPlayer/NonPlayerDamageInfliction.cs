using ScriptableObjectArchitecture;
using UnityEngine;

namespace TalnoDex.Scripts.NonPlayer
{
    /// <summary>
    /// Bite trigger of an enemy: IsDamaging holds while the player's capsule is inside it.
    /// </summary>
    public class NonPlayerDamageInfliction : MonoBehaviour
    {
        [SerializeField] private CapsuleColliderVariable _TargetPlayerCollider;

        public bool IsDamaging { get; private set; }

        private void OnDisable()
        {
            // OnTriggerExit is not sent while disabled, so the contact is dropped here.
            IsDamaging = false;
        }

        private void OnTriggerEnter(Collider collider)
        {
            if (_TargetPlayerCollider != null && _TargetPlayerCollider.Value == collider)
                IsDamaging = true;
        }

        private void OnTriggerExit(Collider collider)
        {
            if (_TargetPlayerCollider != null && _TargetPlayerCollider.Value == collider)
                IsDamaging = false;
        }
    }
}
