namespace ScriptableObjectArchitecture
{
    /// <summary>
    /// The value type is GameData.HubSaveData; the menu entry is ELVARO/Variables/HUBData.
    /// </summary>
    [UnityEngine.CreateAssetMenu(fileName = "HUBDataVariable.asset", menuName = "ELVARO/Variables/HUBData", order = 120)]
    public class HUBDataVariable : BaseVariable<GameData.HubSaveData> { }
}
