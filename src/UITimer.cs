/*
 * Counts elapsed whole seconds in a coroutine that runs every frame, starting from an optional
 * stored value. Each count goes to a listener event and, when a text field is assigned, to that
 * text as minutes. Enabling, resetting, or starting while idle all restart the same single
 * coroutine.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using ScriptableObjectArchitecture;
using System;
using System.Collections;
using System.Text;


	public class UITimer : MonoBehaviour 
	{
        [SerializeField] private IntVariable startTimeVal;
		[SerializeField] private TextMeshProUGUI textUI;
		[SerializeField] private UnityEvent onTimerReset;
		[SerializeField] private IntUnityEvent onTimerCounterSet;

		private Coroutine m_TimerCoroutine;
		private bool m_TimerRunning;
		private StringBuilder stringBuilder = new StringBuilder();
		private int lastTime = -1;

		private static readonly DateTime m_BeginningOfTime = new DateTime(1970, 1, 1);

		public static int CurrentTime
		{
			// Whole seconds since 1970-01-01 UTC; the cast drops the fraction, so the value steps
			// once a second.
			get { return (int) DateTime.UtcNow.Subtract(m_BeginningOfTime).TotalSeconds; }
		}

		void OnEnable()
		{
            RestartTimerCoroutine();
		}

		public void StartTimerIfNotRunning()
		{
			if (!m_TimerRunning)
			{
                RestartTimerCoroutine();
            }
        }

        private void RestartTimerCoroutine()
        {
            // Unity's equality override makes this true for a destroyed component, which cannot
            // start coroutines.
            if (this == null)
            {
                return;
            }

            if (m_TimerCoroutine != null)
            {
                StopCoroutine(m_TimerCoroutine);
            }

            m_TimerCoroutine = StartCoroutine(TimerCoroutine());
        }

		void OnDisable()
		{
			if (m_TimerCoroutine != null) StopCoroutine(m_TimerCoroutine);
		}

		void OnDestroy()
		{
			if (m_TimerCoroutine != null) StopCoroutine(m_TimerCoroutine);
		}

		public void ResetTimer()
		{
            RestartTimerCoroutine();
			onTimerReset.Invoke();
		}

		public void StopTimer()
		{
			if (m_TimerCoroutine != null) StopCoroutine(m_TimerCoroutine);
			m_TimerRunning = false;
		}

		IEnumerator TimerCoroutine()
		{
			m_TimerRunning = true;
			var startTime = CurrentTime;
			if (startTimeVal != null)
			{
				// Moving the start back makes counting begin at the stored value: value 30 at time
				// 1000 gives startTime 970, so five seconds later the count is 35.
				startTime -= startTimeVal.Value;
			}

			while (true)
			{
				if (textUI != null)
				{
					stringBuilder.Clear();
					var newTime = CurrentTime - startTime;

					// The text and event only change when the second ticks over, and lastTime is
					// not cleared by a restart.
					if (lastTime != newTime)
					{
						onTimerCounterSet?.Invoke(newTime);
						Timer.AppendFormattedTimeToStringBuilderMinutes(newTime, stringBuilder);
						textUI.text = stringBuilder.ToString();
						lastTime = newTime;
					}
				}
				else
				{
					var newTime = CurrentTime - startTime;
					onTimerCounterSet?.Invoke(newTime);
				}

				yield return null;
			}
		}
	}
