namespace TalnoDex.Utilities.WeaponSystems
{
    /// <summary>
    /// A carried weapon's state during play: whether it can be used and the rounds loaded in it.
    /// </summary>
    public class WeaponRuntimeHandler
    {
        public bool IsWeaponEnabled;
        public int WeaponAmmoCount;
    }
}
