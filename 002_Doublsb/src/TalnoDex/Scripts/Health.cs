using UnityEngine;
using UnityEngine.Events;

namespace TalnoDex.Scripts
{
    /// <summary>
    /// Hit points of the player or an enemy. It starts full; the owner counts as dead at zero.
    /// </summary>
    public class Health : MonoBehaviour
    {
        [SerializeField] private float _MaximumHealth = 100f;
        [SerializeField] private UnityEvent onDestroyed;

        private bool isDestroyed;

        public float HealthCount { get; private set; }

        public float MaximumHealth
        {
            get { return _MaximumHealth; }
        }

        public bool IsDead
        {
            get { return HealthCount <= 0f; }
        }

        private void Awake()
        {
            HealthCount = GetStartHealth();
        }

        public float GetStartHealth()
        {
            return _MaximumHealth;
        }

        /// <summary>
        /// Sets the count directly (a loaded save), kept between zero and the maximum; no death
        /// reaction runs here, CheckDestroyed does that.
        /// </summary>
        public void SetHealth(float health)
        {
            HealthCount = Mathf.Clamp(health, 0f, _MaximumHealth);
            if (HealthCount > 0f)
                isDestroyed = false;
        }

        /// <summary>
        /// Runs the death reaction once when the count has reached zero.
        /// </summary>
        public void CheckDestroyed()
        {
            if (!IsDead || isDestroyed)
                return;

            isDestroyed = true;
            onDestroyed?.Invoke();
        }
    }
}
