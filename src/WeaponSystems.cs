using System.Collections.Generic;
using ScriptableObjectArchitecture;
using UnityEngine;

/// <summary>
/// Reads the player's weapons by slot (1 to 6) for level objects and screens, and hands the carried
/// weapons over to the next level.
/// </summary>
public class WeaponSystems : MonoBehaviour
{
    [SerializeField] private WeaponSpaceManagerVariable _WeaponSpaceManagerVariable;
    [SerializeField] private WeaponSaveDataCollection _WeaponSaveDataCollection;

    /// <summary>
    /// Rounds loaded in the weapon in that slot; 0 for an empty slot or no weapons.
    /// </summary>
    public static int GetWeaponAmmo(WeaponSpaceManagerVariable weapons, int slot)
    {
        var handlers = weapons?.Value?.WeaponRuntimeHandlers;
        if (handlers == null || slot < 1 || slot > handlers.Count || handlers[slot - 1] == null)
            return 0;
        return handlers[slot - 1].WeaponAmmoCount;
    }

    /// <summary>
    /// The fire mode of the weapon in that slot; 0 for an empty slot or no weapons.
    /// </summary>
    public static int GetWeaponMode(WeaponSpaceManagerVariable weapons, int slot)
    {
        var handlers = weapons?.Value?.WeaponRuntimeHandlers;
        if (handlers == null || slot < 1 || slot > handlers.Count || handlers[slot - 1] == null)
            return 0;
        return handlers[slot - 1].WeaponFireMode;
    }

    /// <summary>
    /// Writes every carried weapon's state, with the reserve of its ammo, into the weapon save data
    /// that the next level's loader restores.
    /// </summary>
    public void CacheTransfromWeaponData()
    {
        var manager = _WeaponSpaceManagerVariable.Value;
        if (manager == null)
            return;
        _WeaponSaveDataCollection.Clear();
        for (int i = 0; i < manager.WeaponRuntimeHandlers.Count; i++)
        {
            var handler = manager.WeaponRuntimeHandlers[i];
            var ammo = i < manager.Weapons.Count ? manager.Weapons[i].AmmoProperty : null;
            manager.AmmoManager.TotalAmmoCounts.TryGetValue(ammo != null ? ammo.name : string.Empty, out int total);
            _WeaponSaveDataCollection.Add(new WeaponSaveData
            {
                WeaponAmmoCount = handler.WeaponAmmoCount, TotalAmmount = total,
                WeaponFireMode = handler.WeaponFireMode, IsEnabled = handler.IsWeaponEnabled
            }, true);
        }
    }
}
