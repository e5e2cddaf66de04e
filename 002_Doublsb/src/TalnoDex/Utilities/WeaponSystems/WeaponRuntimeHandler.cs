using System;

namespace TalnoDex.Utilities.WeaponSystems
{
    /// <summary>
    /// The state of one carried weapon: whether the player has it, and the rounds loaded in it.
    /// </summary>
    [Serializable]
    public class WeaponRuntimeHandler
    {
        public bool IsWeaponEnabled;
        public int WeaponAmmoCount;
    }
}
