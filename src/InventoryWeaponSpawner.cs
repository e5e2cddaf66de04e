/*
 * Defines a MonoBehaviour whose Start and Update bodies do nothing.
 */
using UnityEngine;

public class InventoryWeaponSpawner : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}
}
