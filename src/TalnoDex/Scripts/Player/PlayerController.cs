using System.Collections.Generic;
using System.Linq;
using ScriptableObjectArchitecture;
using UnityEngine;

namespace TalnoDex.Scripts.Player
{
    /// <summary>
    /// The player. Here: vehicles and snares. A mounted player rides as a child of the vehicle's
    /// mount pivot. Every enemy that snares the player holds it for its duration (or until it lets
    /// go); while any holds, the snared flag is set. It hands its Health and capsule to the shared
    /// variables that hazards and enemies read.
    /// </summary>
    public class PlayerController : MonoBehaviour
    {
        [SerializeField] private BoolVariable _IsSnared;
        [SerializeField] private HealthVariable _HealthVariable;
        [SerializeField] private PlayerDeathVariable _PlayerDeathVariable;
        [SerializeField] private CapsuleColliderVariable _CapsuleColliderVariable;

        // Snarer → seconds of scaled time left.
        private readonly Dictionary<GameObject, float> snarers = new Dictionary<GameObject, float>();
        private Transform parentOnFoot;

        private void Awake()
        {
            _HealthVariable.Value = _PlayerDeathVariable.Value = GetComponent<Health>();
            _CapsuleColliderVariable.Value = GetComponentInChildren<CapsuleCollider>();
        }

        /// <summary>
        /// Seats the player at the pivot; its own character controller is off while it rides, so it
        /// neither walks nor collides with the vehicle.
        /// </summary>
        public void MoutVehicle(Transform mountPivot)
        {
            parentOnFoot = transform.parent;
            SetOnFoot(false);
            transform.SetParent(mountPivot);
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
        }

        public void UnMountVehicle(Transform exitPivot)
        {
            transform.SetParent(parentOnFoot);
            transform.SetPositionAndRotation(exitPivot.position, exitPivot.rotation);
            SetOnFoot(true);
        }

        private void SetOnFoot(bool onFoot)
        {
            var characterController = GetComponent<CharacterController>();
            if (characterController != null)
                characterController.enabled = onFoot;
        }

        /// <summary>
        /// A snarer already holding the player gets the new duration.
        /// </summary>
        public void AddSnarer(GameObject snarer, float duration)
        {
            if (snarer == null || duration <= 0f)
                return;

            snarers[snarer] = duration;
            UpdateSnaredState();
        }

        public void RemoveSnarer(GameObject snarer)
        {
            if (snarer != null && snarers.Remove(snarer))
                UpdateSnaredState();
        }

        private void Update()
        {
            if (snarers.Count == 0)
                return;

            // Destroyed snarers let go as well.
            foreach (GameObject snarer in snarers.Keys.ToList())
            {
                float timeLeft = snarers[snarer] - Time.deltaTime;
                if (snarer == null || timeLeft <= 0f)
                    snarers.Remove(snarer);
                else
                    snarers[snarer] = timeLeft;
            }

            UpdateSnaredState();
        }

        private void UpdateSnaredState()
        {
            bool isSnared = snarers.Count > 0;
            if (_IsSnared != null && _IsSnared.Value != isSnared)
                _IsSnared.Value = isSnared;
        }
    }
}
