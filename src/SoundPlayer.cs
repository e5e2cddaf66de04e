/*
 * Invokes the inspector-assigned onPlaySound event only while the shared soundEnabled flag is
 * true.
 */
using UnityEngine;
using UnityEngine.Events;
using ScriptableObjectArchitecture;

public class SoundPlayer : MonoBehaviour
{
	[SerializeField]
	private BoolVariable soundEnabled;

	[SerializeField]
	private UnityEvent onPlaySound;

	public void PlaySound()
	{
		if (!soundEnabled.Value)
		{
			return;
		}
		if (onPlaySound != null)
		{
			onPlaySound.Invoke();
		}
	}
}
