/*
 * Drives a resupply station's indicator from the player's ammo. Each frame it looks for the weapon
 * whose ammo asset name contains "Small Bullets" and compares that weapon's current ammo with a
 * minimum. If the weapon has less, it turns the green light on and tells the linked Collectable to
 * grant the shortfall. Otherwise it turns the light off. SetLockState forces the off state, and
 * Init clears the lock.
 */
using UnityEngine;
using UnityEngine.Events;
using TalnoDex.Scripts;
using TalnoDex.Scripts.Player;
using ScriptableObjectArchitecture;
using Lean.Pool;
using DG.Tweening;

public class LevelObjectShootingResupply : MonoBehaviour {
    [SerializeField]
    int minimumAmmo = 40;

    [SerializeField]
    GameObject greenLight;

    [SerializeField] Collectable collectable;

    [SerializeField]
    WeaponSpaceManagerVariable _weaponSpaceManagerVariable;

    [SerializeField]
    UnityEvent onWeaponAvailable;
    [SerializeField]
    UnityEvent onWeaponDisable;
    [SerializeField]
    UnityEvent onSwipeSoundPlay;

    Weapon cacheWeapon;
    bool isLocked = false;


    public void Init()
    {
        isLocked = false;
    }

    // Update is called once per frame
    void Update()
    {
        // The search repeats every frame until a weapon is found, and the result is then kept. The
        // loop has no break, so the last matching weapon in the list wins.
        if (cacheWeapon == null && _weaponSpaceManagerVariable.Value != null) {
            for (int i = 0; i < _weaponSpaceManagerVariable.Value.Weapons.Count; i++) {
                if (_weaponSpaceManagerVariable.Value.Weapons[i].AmmoProperty.name.Contains("Small Bullets")) {
                    cacheWeapon = _weaponSpaceManagerVariable.Value.Weapons[i];
                }
            }
        }

        if (!isLocked) {
            if (cacheWeapon != null) {
                int currentWeaponAmmo = WeaponSystems.GetWeaponAmmo(_weaponSpaceManagerVariable, 1);
                // This is the shortfall below the minimum and is never negative. With a minimum of
                // 40 and 25 rounds held it is 15. With 50 held it is -10, clamped to 0, which
                // takes the disable branch.
                int amount = Mathf.Clamp(minimumAmmo - currentWeaponAmmo, 0, int.MaxValue);
                if (amount > 0) {
                    // This event is raised every frame while a shortfall exists. The sound event
                    // fires only when the light actually changes state.
                    onWeaponAvailable?.Invoke();
                    if (!greenLight.activeSelf) {
                        greenLight.SetActive(true);
                        onSwipeSoundPlay?.Invoke();
                    }
                    // The Collectable is updated each frame, so it grants just enough to reach the
                    // minimum.
                    collectable._AddToAmmoTotal = amount;
                }
                else {
                    onWeaponDisable?.Invoke();
                    if (greenLight.activeSelf) {
                        greenLight.SetActive(false);
                        onSwipeSoundPlay?.Invoke();
                    }
                }
            }
            else {
                onWeaponDisable?.Invoke();
                if (greenLight.activeSelf) {
                    greenLight.SetActive(false);
                    onSwipeSoundPlay?.Invoke();
                }
            }
        }
        else {
            // A lock forces the off state whatever the ammo count.
            onWeaponDisable?.Invoke();

            if (greenLight.activeSelf) {
                greenLight.SetActive(false);
                onSwipeSoundPlay?.Invoke();
            }
        }

    }


    public void SetLockState(bool state)
    {
        isLocked = state;
    }
}
