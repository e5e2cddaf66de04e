using UnityEngine;
using UnityEngine.Events;

namespace TalnoDex.Scripts.NonPlayer
{
    /// <summary>
    /// The enemy's death: from the frame its Health reaches zero it counts as dead, its AI is told,
    /// its agent stops (which halts the AI) and the death event runs (animation, kill record).
    /// </summary>
    public class NonPlayerDeath : MonoBehaviour
    {
        [SerializeField] private UnityEvent onDeath;

        public bool IsDead { get; private set; }

        private void Update()
        {
            Health health = GetComponent<Health>();
            if (IsDead || health == null || !health.IsDead)
                return;

            IsDead = true;
            NonPlayerController controller = GetComponent<NonPlayerController>();
            if (controller != null)
            {
                controller.NotifyEnemyDeath();
                if (controller.NavMeshAgentProperty != null)
                    controller.NavMeshAgentProperty.enabled = false;
            }
            onDeath?.Invoke();
        }
    }
}
