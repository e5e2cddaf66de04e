using ScriptableObjectArchitecture;
using UnityEngine;

/// <summary>
/// Reads the player's weapons by slot (1 to 6) for level objects and screens.
/// </summary>
public class WeaponSystems : MonoBehaviour
{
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
}
