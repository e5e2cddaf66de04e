namespace ScriptableObjectArchitecture
{
    /// <summary>
    /// Elements are WeaponSaveData; menu order 120 keeps it with ELVARO collections.
    /// </summary>
    [UnityEngine.CreateAssetMenu(fileName = "WeaponSaveDataCollection.asset", menuName = "ELVARO/Collections/WeaponSaveData", order = 120)]
    public class WeaponSaveDataCollection : Collection<WeaponSaveData> { }
}
