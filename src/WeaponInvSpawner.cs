/*
 * Shows the weapon picked in the inventory UI. It clears the shared pivot and instantiates the
 * selected entry's inventory prefab under it. OnDestroy clears the pivot again, skipping when the
 * variable or its object is missing.
 */
using TalnoDex.Scripts;
using ScriptableObjectArchitecture;
using UnityEngine;

public class WeaponInvSpawner : MonoBehaviour
{
	[SerializeField]
	private WeaponCollection weaponCollection;

	[SerializeField]
	private GameObjectVariable pivot;

	[SerializeField]
	private IntVariable selectedUIWeaponIndex;

	private Camera cachedWeaponCamera;

	public void Start()
	{
		if (cachedWeaponCamera == null)
		{
			cachedWeaponCamera = GameObject.FindGameObjectWithTag("WeaponCam").GetComponent<Camera>();
		}
	}

	public void SpawnPrefab()
	{
		if (pivot.Value.transform.childCount > 0)
		{
			// i--, i++ keeps i at zero, so each pass destroys the first remaining child until the
			// pivot is empty.
			for (int i = 0; i < pivot.Value.transform.childCount; i--, i++)
			{
				Object.DestroyImmediate(pivot.Value.transform.GetChild(i).gameObject);
			}
		}
		for (int j = 0; j < weaponCollection.WeaponDetailsList.Count; j++)
		{
			if (j == selectedUIWeaponIndex)
			{
				GameObject weaponModel = Object.Instantiate(weaponCollection.WeaponDetailsList[j].WeaponScriptableObject.InventoryWeaponPrefab, pivot.Value.transform);
				// The local position set next puts the model at the pivot origin; naming it after
				// the prefab drops the suffix Instantiate adds.
				weaponModel.transform.position = Vector3.zero;
				weaponModel.transform.localPosition = Vector3.zero;
				weaponModel.transform.localScale = Vector3.one;
				weaponModel.name = weaponCollection.WeaponDetailsList[j].WeaponScriptableObject.InventoryWeaponPrefab.name;
			}
		}
	}

	private void OnDestroy()
	{
		if (!(pivot != null) || !(pivot.Value != null) || pivot.Value.transform.childCount <= 0)
		{
			return;
		}
		for (int i = 0; i < pivot.Value.transform.childCount; i--, i++)
		{
			Object.DestroyImmediate(pivot.Value.transform.GetChild(i).gameObject);
		}
	}
}
