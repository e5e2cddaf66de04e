/*
 * Serializable per-weapon save record holding ammo, clip and total counts, a fire mode integer and
 * an enabled flag.
 */
using System;
using UnityEngine;

[Serializable]
public class WeaponSaveData
{
	[SerializeField]
	public int WeaponAmmoCount;

	[SerializeField]
	public int WeaponClipCount;

	[SerializeField]
	public int TotalAmmount;

	[SerializeField]
	public int WeaponFireMode;

	[SerializeField]
	public bool IsEnabled;
}
