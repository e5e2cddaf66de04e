using UnityEngine;

/// <summary>
/// A weapon definition: the ammo it fires and the model shown in the inventory.
/// </summary>
[CreateAssetMenu(fileName = "Weapon", menuName = "ELVARO/Weapon")]
public class Weapon : ScriptableObject
{
    public Ammo AmmoProperty;
    public GameObject InventoryWeaponPrefab;
}
