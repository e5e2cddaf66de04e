using System.Collections.Generic;
using TalnoDex.Utilities.WeaponSystems;
using UnityEngine;

/// <summary>
/// The player's weapon slots: the weapons in slot order, one runtime handler per weapon at the same
/// index, and the reserve ammo.
/// </summary>
public class WeaponSpaceManager : MonoBehaviour
{
    public List<Weapon> Weapons = new List<Weapon>();
    public List<WeaponRuntimeHandler> WeaponRuntimeHandlers = new List<WeaponRuntimeHandler>();
    public AmmoManager AmmoManager = new AmmoManager();

    /// <summary>
    /// The weapon's slot index, or -1 when the player does not carry it.
    /// </summary>
    public int GetIndex(Weapon weapon)
    {
        return Weapons.IndexOf(weapon);
    }
}
