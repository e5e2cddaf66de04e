namespace ScriptableObjectArchitecture
{
    /// <summary>
    /// Elements are typed by the ISaveLoadObject interface rather than a concrete class.
    /// </summary>
    [UnityEngine.CreateAssetMenu(fileName = "SaveLoadObjectCollection.asset", menuName = "ELVARO/Collections/SaveLoadObject", order = 120)]
    public class SaveLoadObjectCollection : Collection<ISaveLoadObject> { }
}
