namespace ScriptableObjectArchitecture
{
    /// <summary>
    /// Asset holding a WeaponSpaceManager value, created from the ELVARO/Variables menu.
    /// </summary>
    [UnityEngine.CreateAssetMenu(fileName = "WeaponSpaceManagerVariable.asset", menuName = "ELVARO/Variables/WeaponSpaceManager", order = 120)]
    public class WeaponSpaceManagerVariable : BaseVariable<WeaponSpaceManager> { }
}
