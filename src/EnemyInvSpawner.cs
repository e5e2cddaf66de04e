/*
 * Shows the enemy picked in the inventory UI as a model under a shared pivot, seen by the camera
 * tagged EnemyCam. SpawnPrefab sorts the database by tag name in descending order and instantiates
 * the entry at the selected index. It hides that model's skinned renderers until a short real-time
 * delay has passed. When the index has not changed, it only reapplies the skin. SetFov and
 * SetLensShift only store targets, which Update eases the camera toward each frame using unscaled
 * time, so the motion continues while time scale is zero. Update depends on the camera found in
 * Start.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TalnoDex.Scripts.NonPlayer;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;

public class EnemyInvSpawner : MonoBehaviour
{
	[SerializeField]
	private EnemyDatabase enemyDatabase;

	[SerializeField]
	private GameObjectVariable pivot;

	[SerializeField]
	private IntVariable selectedUIEnemyIndex;

	/// <summary>
	/// -1 so the first call spawns, unless the selected index is also -1.
	/// </summary>
	private int cachedIndex = -1;

	private NonPlayerController cachedEnemy;

	private Camera cachedEnemyCamera;

	private float CamerFov;

	private Vector2 LensShift;

	private Coroutine delayCoroutine;

	public void Start()
	{
		if (cachedEnemyCamera == null)
		{
			cachedEnemyCamera = GameObject.FindGameObjectWithTag("EnemyCam").GetComponent<Camera>();
		}
	}

	public void SpawnPrefab(NonPlayerController.MovementMode movementModeSkin)
	{
		if (cachedEnemy != null)
		{
			cachedEnemy.OverrideSkin(movementModeSkin);
		}
		// Same selection as last time: the skin was updated above, so no respawn is needed.
		if (cachedIndex == selectedUIEnemyIndex.Value)
		{
			return;
		}
		if (delayCoroutine != null)
		{
			StopCoroutine(delayCoroutine);
			delayCoroutine = null;
		}
		// Children are hidden first so nothing old is drawn, then removed.
		if (pivot.Value.transform.childCount > 0)
		{
			for (int i = 0; i < pivot.Value.transform.childCount; i++)
			{
				pivot.Value.transform.GetChild(i).gameObject.SetActive(false);
			}
			// j--, j++ leaves j at zero, so each pass destroys the current first child;
			// DestroyImmediate lowers childCount at once, ending the loop when the pivot is empty.
			for (int j = 0; j < pivot.Value.transform.childCount; j--, j++)
			{
				Object.DestroyImmediate(pivot.Value.transform.GetChild(j).gameObject);
			}
		}
		// This ordering defines which entry a UI index refers to.
		List<EnemyInfo> list = (from o in enemyDatabase.enemies
			orderby o._DinoTag.ToString() descending
			select o).ToList();
		for (int k = 0; k < list.Count; k++)
		{
			if (k != selectedUIEnemyIndex)
			{
				continue;
			}
			NonPlayerController component = Object.Instantiate(list[k].inventoryPrefab.Value, pivot.Value.transform).GetComponent<NonPlayerController>();
			// Renderers stay off until the delayed callback below, so the model is not drawn in
			// its first frames.
			SkinnedMeshRenderer[] renderes = component.GetComponentsInChildren<SkinnedMeshRenderer>();
			foreach (SkinnedMeshRenderer skinnedMeshRenderer in renderes)
			{
				skinnedMeshRenderer.enabled = false;
			}
			component.transform.position = Vector3.zero;
			component.transform.localPosition = Vector3.zero;
			component.transform.localScale = Vector3.one;
			// Named after the entry's main prefab, not the inventory prefab it was built from.
			component.name = list[k].prefab.Value.name;
			component.SpawnOnIdle();
			SetLensShift(list[k].lensShift);
			SetFov(list[k].cameraFov);
			cachedIndex = selectedUIEnemyIndex.Value;
			cachedEnemy = component;
			cachedEnemy.OverrideSkin(movementModeSkin);
			// Kept so a later spawn or OnDestroy can stop it before it runs.
			delayCoroutine = StartCoroutine(Delay(delegate
			{
				for (int j2 = 0; j2 < renderes.Length; j2++)
				{
					renderes[j2].enabled = true;
				}
			}));
			break;
		}
	}

	public void ChangeMovementMode(NonPlayerController.MovementMode movementModeSkin)
	{
		if (cachedEnemy != null)
		{
			cachedEnemy.OverrideSkin(movementModeSkin);
		}
	}

	public IEnumerator Delay(UnityAction onDelay)
	{
		yield return new WaitForSecondsRealtime(0.01f);
		onDelay?.Invoke();
	}

	private void OnDestroy()
	{
		cachedEnemy = null;
		if (delayCoroutine != null)
		{
			StopCoroutine(delayCoroutine);
			delayCoroutine = null;
		}
		if (!(pivot != null) || !(pivot.Value != null) || pivot.Value.transform.childCount <= 0)
		{
			return;
		}
		for (int i = 0; i < pivot.Value.transform.childCount; i--, i++)
		{
			Object.DestroyImmediate(pivot.Value.transform.GetChild(i).gameObject);
		}
	}

	public void SetFov(float fovValue)
	{
		// The stored target is 1.2 times the entry value, so 30 becomes 36.
		CamerFov = fovValue * 1.2f;
	}

	public void SetLensShift(Vector2 shiftValue)
	{
		LensShift = shiftValue;
	}

	private void Update()
	{
		// Each frame closes a fraction of unscaledDeltaTime times 5 of the gap; at 60 fps that is
		// about 8 percent.
		cachedEnemyCamera.fieldOfView = Mathf.Lerp(cachedEnemyCamera.fieldOfView, CamerFov, Time.unscaledDeltaTime * 5f);
		cachedEnemyCamera.lensShift = new Vector2(Mathf.Lerp(cachedEnemyCamera.lensShift.x, LensShift.x, Time.unscaledDeltaTime * 5f), Mathf.Lerp(cachedEnemyCamera.lensShift.y, LensShift.y, Time.unscaledDeltaTime * 5f));
	}
}
