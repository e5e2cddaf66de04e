using System;

namespace TalnoDex.Utilities.WeaponSystems
{
    /// <summary>
    /// The state of one carried weapon: whether the player has it, the rounds loaded in it and its fire mode.
    /// </summary>
    [Serializable]
    public class WeaponRuntimeHandler
    {
        public bool IsWeaponEnabled;
        public int WeaponAmmoCount;
        public int WeaponFireMode;
    }
}
