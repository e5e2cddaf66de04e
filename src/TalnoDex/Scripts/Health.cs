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
        /// Takes damage from a weapon, hazard or enemy and runs the death reaction at zero. The
        /// source and the kind flags (poison, blackout, ...) do not change the amount taken.
        /// </summary>
        public void InflictDamage(float damage, Object source, Vector3 point, string sourceName, bool poison = false,
            bool blackout = false, bool b3 = false, bool b4 = false, bool b5 = false, EnemyInfo.DinoTag dinoTag = EnemyInfo.DinoTag.None)
        {
            if (IsDead)
                return;

            HealthCount = Mathf.Clamp(HealthCount - damage, 0f, _MaximumHealth);
            CheckDestroyed();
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
