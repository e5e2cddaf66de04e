namespace ScriptableObjectArchitecture
{
    /// <summary>
    /// Menu order 120 places it with the other ELVARO collection and variable entries.
    /// </summary>
    [UnityEngine.CreateAssetMenu(fileName = "CollectableCollection.asset", menuName = "ELVARO/Collections/Collectable", order = 120)]
    public class CollectableCollection : Collection<TalnoDex.Scripts.Collectable> { }
}
