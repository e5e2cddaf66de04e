namespace ScriptableObjectArchitecture
{
    /// <summary>
    /// StartLevelEndCutscene reads its value for the end cutscene prefab and fog.
    /// </summary>
    [UnityEngine.CreateAssetMenu(fileName = "LevelInfoVariable.asset", menuName = "ELVARO/Variables/LevelInfo", order = 120)]
    public class LevelInfoVariable : BaseVariable<LevelInfo> { }
}
