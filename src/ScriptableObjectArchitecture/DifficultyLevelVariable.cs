namespace ScriptableObjectArchitecture
{
    /// <summary>
    /// Shares order 120 with the ELVARO entries, unlike the Game Variables ones.
    /// </summary>
    [UnityEngine.CreateAssetMenu(fileName = "DifficultyLevelVariable.asset", menuName = "ELVARO/Variables/DifficultyLevel", order = 120)]
    public class DifficultyLevelVariable : BaseVariable<DifficultyLevel> { }
}
