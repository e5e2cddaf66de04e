/*
 * Removes pickups the player no longer needs from a level, based on saved weapon data, and keeps a
 * per-item amount table for the shop. Awake publishes this instance through a shared variable and
 * empties the table. Set works on whatever the collectable collection holds when it is called. For
 * each enabled saved weapon it destroys ammo pickups of that weapon's ammo type until the saved
 * ammo is covered, then lowers the ammo in the matching weapon pickup. Last, it removes a
 * configured list of consumable items from the hub.
 */
using System.Collections.Generic;
using TalnoDex.Scripts;
using ScriptableObjectArchitecture;
using UnityEngine;

public class LevelAmmoController : MonoBehaviour
{
    [BackgroundColorELVARO(0f, 0f, 1f, 1f)]
    [SerializeField] private LevelAmmoControlerVariable levelAmmoControlerVariable;
    [SerializeField] private CollectableCollection collectableCollection;
    [SerializeField] private BoolVariable _intruderMode;
    [SerializeField] private LevelInfoVariable _currentLevelInfo;
    [SerializeField] private HUBDataVariable _hubDataVariable;
    [SerializeField] private WeaponCollection _weaponCollection;
    [BackgroundColorELVARO(1f, 0f, 0f, 1f)]
    [SerializeField] private List<ItemID> _consumableItemsToRemove;

    [BackgroundColorELVARO]
    private Dictionary<ItemID, int> _shopItemAmountDict = new Dictionary<ItemID, int>();
    
    public void Awake()
    {
        // Published so code that holds the shared variable can reach this instance.
        levelAmmoControlerVariable.Value = this;
        _shopItemAmountDict.Clear();
    }

    public void Set()
    {
        if (_intruderMode.Value == false && _currentLevelInfo.Value.forceNoWeapons == false)
        {
            if (_hubDataVariable.Value != null && _hubDataVariable.Value.collectedWeapons != null &&
                _hubDataVariable.Value.collectedWeapons.Count > 0)
            {
                // Maps saved weapons onto the weapon collection by position. It advances only for
                // enabled entries, because the skip below continues before the increment.
                int weaponIndex = 0;
                foreach (var weaponSaveData in _hubDataVariable.Value.collectedWeapons)
                {
                    if (weaponSaveData.IsEnabled == false) continue;

                    int totalAmmoCount = 0;
                    // The ammo the player already has, reserve plus loaded.
                    int startTotalAmmo = weaponSaveData.TotalAmmount + weaponSaveData.WeaponAmmoCount;
                    int ammoTracker = startTotalAmmo;

                    var ammo = GetAmmoForWeaponIndex(weaponIndex);
                    // Destroys matching ammo pickups one by one until their amounts cover the
                    // saved total. For example, with a start of 25 and pickups of 10 each, the
                    // tracker goes 25, 15, 5, -5, so three pickups are destroyed. The loop stops
                    // early when the weapon has no ammo type or no pickup of that type is left.
                    while (ammoTracker > 0)
                    {
                        if (ammo != null)
                        {
                            var ammoCollectable = GetCollectableForAmmoType(ammo);
                            if (ammoCollectable != null)
                            {
                                var ammoCount = ammoCollectable._AddToAmmoTotal;
                                totalAmmoCount += ammoCount;

                                // Taken out of the list before it is destroyed, so the next lookup
                                // finds a different pickup instead of this one again.
                                collectableCollection.List.Remove(ammoCollectable);
                                ammoCollectable.OnHardDestroy();

                                ammoTracker -= ammoCount;
                            }
                            else
                                ammoTracker = 0;
                        }
                        else
                            ammoTracker = 0;
                    }

                    var weaponCollectableToWork = ammo != null ? GetCollectableForWeapon(ammo) : null;
                    if (weaponCollectableToWork != null)
                    {
                        int diff = startTotalAmmo - weaponCollectableToWork._AmmoInWeapon;
                        // Half the pickup's ammo, truncated: 30 gives 15 and 31 gives 15.
                        int minValue = (int)(weaponCollectableToWork._AmmoInWeapon / 2f);

                        // The player already holds at least a full pickup's worth, so the pickup
                        // keeps only half.
                        if (diff >= 0)
                        {
                            weaponCollectableToWork.OverrideAmmoInWeapon(minValue);
                        }
                        else if(diff < weaponCollectableToWork._AmmoInWeapon)//Enough to fill some ammo
                        {
                            // Otherwise the pickup keeps what the player lacks, bounded between
                            // half and its full amount. With a pickup of 30, a saved 10 leaves 20,
                            // and a saved 25 gives 5, which is raised to 15.
                            int newAmmoCount =
                                Mathf.Clamp(weaponCollectableToWork._AmmoInWeapon - startTotalAmmo, minValue,
                                    weaponCollectableToWork._AmmoInWeapon);
                            
                            weaponCollectableToWork.OverrideAmmoInWeapon(newAmmoCount);
                        }
                    }

                    weaponIndex++;
                }
            }
        }
        
        // Runs in every mode, including intruder mode and levels that force no weapons.
        if (_consumableItemsToRemove != null && _consumableItemsToRemove.Count > 0)
        {
            for (int i = 0; i < _consumableItemsToRemove.Count; i++)
            {
                HUBController.RemoveItem(_consumableItemsToRemove[i]);
            }
        }
    }

    /// <summary>
    /// Returns the ammo type of the weapon at that position in the collection, or null when the
    /// index is past the end.
    /// </summary>
    private Ammo GetAmmoForWeaponIndex(int index)
    {
        for (int i = 0; i < _weaponCollection.WeaponDetailsList.Count; i++)
        {
            if (i == index)
            {
                return _weaponCollection.WeaponDetailsList[i].WeaponScriptableObject.AmmoProperty;
            }
        }

        return null;
    }

    /// <summary>
    /// Matches by asset name, not by reference, and returns the first ammo pickup found.
    /// </summary>
    public Collectable GetCollectableForAmmoType(Ammo ammo)
    {
        for (int i = 0; i < collectableCollection.List.Count; i++)
        {
            if (collectableCollection[i]._CollectionType == Collectable.CollectionType.Ammo &&
                string.Equals(collectableCollection[i]._Ammo.name, ammo.name))
            {
                return collectableCollection[i];
            }
        }

        return null;
    }
    
    /// <summary>
    /// Returns the first weapon pickup whose weapon uses the given ammo type, compared by name.
    /// Weapon pickups without a weapon are skipped.
    /// </summary>
    public Collectable GetCollectableForWeapon(Ammo ammo)
    {
        for (int i = 0; i < collectableCollection.List.Count; i++)
        {
            if (collectableCollection[i]._CollectionType == Collectable.CollectionType.Weapon &&
                collectableCollection[i]._Weapon != null &&
                string.Equals(collectableCollection[i]._Weapon.AmmoProperty.name, ammo.name))
            {
                return collectableCollection[i];
            }
        }

        return null;
    }

    public bool HasItemAmount(ItemID itemID)
    {
        return _shopItemAmountDict.ContainsKey(itemID);
    }

    public int GetItemAmount(ItemID itemID)
    {
        // Returns 0 for items that were never added.
        if (HasItemAmount(itemID))
        {
            return _shopItemAmountDict[itemID];
        }

        return 0;
    }

    public void AddItemAmount(ItemID itemID, int amount)
    {
        // Only the first amount for an item is kept. Later calls for the same item are ignored
        // rather than added or overwritten.
        if (HasItemAmount(itemID) == false)
        {
            _shopItemAmountDict.Add(itemID, amount);
        }
    }
}
