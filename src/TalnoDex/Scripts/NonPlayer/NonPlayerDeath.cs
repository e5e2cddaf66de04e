using UnityEngine;
using UnityEngine.Events;

namespace TalnoDex.Scripts.NonPlayer
{
    /// <summary>
    /// The enemy's death: from the frame its Health reaches zero it counts as dead. If it was seen
    /// alive, its AI is told, its agent stops (which halts the AI) and the death event runs
    /// (animation, kill record); an enemy restored dead from a save was already laid down by the load.
    /// </summary>
    public class NonPlayerDeath : MonoBehaviour
    {
        [SerializeField] private UnityEvent onDeath;

        public bool IsDead { get; private set; }

        private bool wasAlive;

        private void Update()
        {
            Health health = GetComponent<Health>();
            if (IsDead || health == null)
                return;
            if (!health.IsDead)
            {
                wasAlive = true;
                return;
            }

            IsDead = true;
            if (!wasAlive)
                return;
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
