/*
 * Fades an AudioSource between two configured volumes depending on where the player is or on a set
 * of flags. Update checks the condition only while no fade is running, then Mute or UnMute starts
 * a SoundOperation coroutine stored in audioCoroutine. The coroutine clears that field when it
 * finishes, which lets Update choose the next fade.
 */
using System.Collections;
using System.Collections.Generic;
using ScriptableObjectArchitecture;
using UnityEngine;

public class LevelObjectAmbient : MonoBehaviour
{
	[SerializeField] private float MuteValue;
	[SerializeField] private float UnMuteValue;
	[SerializeField] private float volumeTime;
	[SerializeField] private AudioSource source;

	[BackgroundColorELVARO(0, 0, 1, 1)]
	[SerializeField] private GameObjectVariable playerTarget;
	[BackgroundColorELVARO]
	[SerializeField] private bool insideBuildingCheck = true;
	[SerializeField] private List<BoolVariable> conditionalVariables;
	[BackgroundColorELVARO(1, 0, 0, 1)]
	[SerializeField] private LayerMask _layer;
	
	private Coroutine audioCoroutine;

	#region LifeCycleMethods

	/// <summary>
	/// Starting silent means the first fade ramps up from zero.
	/// </summary>
	private void Awake()
	{
		source.volume = 0;
	}

	#endregion

	#region ForCheckMethods

	/// <summary>
	/// Returns true when the ambience should be muted.
	/// </summary>
	private bool Check()
	{
		if (insideBuildingCheck)
		{
			if (playerTarget.Value != null)
			{
				Vector3 pos = playerTarget.Value.transform.position;
				// The ray starts one unit above the player and points straight up. A hit on _layer
				// means something is overhead, so the sound is muted.
				return Physics.Raycast(new Vector3(pos.x, pos.y + 1, pos.z), Vector3.up, out RaycastHit hit,
					Mathf.Infinity, _layer);
			}

			return false;
		}
		else
		{
			// Any false flag mutes the sound. An empty list returns false, which leads to UnMute.
			foreach (var i in conditionalVariables)
			{
				if (i.Value == false)
				{
					return true;
				}
			}
			return false;
		}
	}

	#endregion

	#region ForCallMusicMethods
	
	public void Mute()
	{
		audioCoroutine = StartCoroutine(SoundOperation(MuteValue));
	}

	public void UnMute()
	{
		if (audioCoroutine != null)
		{
			StopCoroutine(audioCoroutine);
			audioCoroutine = null;
		}
		
		audioCoroutine = StartCoroutine(SoundOperation(UnMuteValue));
	}
	#endregion
	
	
	/// <summary>
	/// Once a fade finishes, another one toward the current target starts on the next frame. The
	/// condition is therefore polled at most once per fade.
	/// </summary>
	private void Update()
	{
		if (audioCoroutine == null)
		{	
			if (Check())
			{
				Mute();
			}
			else
			{
				UnMute();
			}
		}
	}

	private void OnDestroy()
	{
		if (audioCoroutine != null)
		{
			StopCoroutine(audioCoroutine);
			audioCoroutine = null;
		}
	}

	/// <summary>
	/// For example, with start 0, target 1 and volumeTime 2, one second in gives a volume of 0.5.
	/// Lerp clamps the progress ratio, so the last step lands exactly on the target.
	/// </summary>
	private IEnumerator SoundOperation(float targetVolume)
	{
		float currentTime = 0;
		float start = source.volume;
		while (currentTime < volumeTime)
		{
			currentTime += TimeScaleController.DeltaTime;
			source.volume = Mathf.Lerp(start, targetVolume, currentTime / volumeTime);
			yield return null;
		}

		audioCoroutine = null;
	}
}
