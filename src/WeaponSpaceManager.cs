using System.Collections.Generic;
using ScriptableObjectArchitecture;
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
    [SerializeField] private WeaponSpaceManagerVariable _WeaponSpaceManagerVariable;

    /// <summary>
    /// Registers this instance in the shared variable, as LevelAmmoController does, so the level's
    /// objects reach the player's weapons without a scene reference.
    /// </summary>
    private void Awake()
    {
        _WeaponSpaceManagerVariable.Value = this;
    }

    /// <summary>
    /// The weapon's slot index, or -1 when the player does not carry it.
    /// </summary>
    public int GetIndex(Weapon weapon)
    {
        return Weapons.IndexOf(weapon);
    }

    public List<Weapon> GetAllWeapons()
    {
        return Weapons;
    }
}
