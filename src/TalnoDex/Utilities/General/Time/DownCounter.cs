using UnityEngine;

namespace TalnoDex.Utilities.General.Time
{
    /// <summary>
    /// Counts seconds of scaled time down to zero, one step per Update. HasEnded is true only
    /// until the next Update after the count ran out, so it reads like a one-time event;
    /// HasCountDownEnded stays true until the next Start.
    /// </summary>
    public class DownCounter
    {
        private bool isRunning;

        public float CurrentCount { get; private set; }

        public bool HasEnded { get; private set; }

        public bool HasCountDownEnded { get; private set; }

        /// <summary>
        /// Start(0) ends on the next Update.
        /// </summary>
        public void Start(float seconds)
        {
            CurrentCount = Mathf.Max(0f, seconds);
            isRunning = true;
            HasEnded = false;
            HasCountDownEnded = false;
        }

        public void Update()
        {
            HasEnded = false;
            if (!isRunning)
                return;

            CurrentCount -= UnityEngine.Time.deltaTime;
            if (CurrentCount <= 0f)
            {
                CurrentCount = 0f;
                isRunning = false;
                HasEnded = true;
                HasCountDownEnded = true;
            }
        }
    }
}
