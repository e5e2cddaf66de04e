/// <summary>
/// Fire modes of a weapon, stored in saves as the int WeaponSaveData.WeaponFireMode.
/// </summary>
public enum WeaponFireMode
{
    single = 0
}
