using System.Collections.Generic;
using TalnoDex.Utilities.WeaponSystems;

/// <summary>
/// The player's weapon slots: the weapon in each slot and, at the same index, its runtime state.
/// Slot numbers count from 1.
/// </summary>
public class WeaponSpaceManager
{
    public List<Weapon> Weapons = new List<Weapon>();
    public List<WeaponRuntimeHandler> WeaponRuntimeHandlers = new List<WeaponRuntimeHandler>();
}
