using System.Collections.Generic;
using System.Linq;
using ScriptableObjectArchitecture;
using UnityEngine;

namespace TalnoDex.Scripts.Player
{
    /// <summary>
    /// The player. Here: snares. Every enemy that snares the player holds it for its duration (or
    /// until it lets go); while any holds, the snared flag is set.
    /// </summary>
    public class PlayerController : MonoBehaviour
    {
        [SerializeField] private BoolVariable _IsSnared;

        // Snarer → seconds of scaled time left.
        private readonly Dictionary<GameObject, float> snarers = new Dictionary<GameObject, float>();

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
