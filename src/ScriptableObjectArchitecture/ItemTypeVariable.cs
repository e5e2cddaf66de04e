namespace ScriptableObjectArchitecture
{
    /// <summary>
    /// Asset holding an ItemType value, created from the ELVARO/Variables menu.
    /// </summary>
    [UnityEngine.CreateAssetMenu(fileName = "ItemTypeVariable.asset", menuName = "ELVARO/Variables/ItemType", order = 120)]
    public class ItemTypeVariable : BaseVariable<ItemType> { }
}
