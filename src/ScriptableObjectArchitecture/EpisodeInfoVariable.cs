namespace ScriptableObjectArchitecture
{
    /// <summary>
    /// Asset holding an EpisodeInfo value, created from the ELVARO/Variables menu.
    /// </summary>
    [UnityEngine.CreateAssetMenu(fileName = "EpisodeInfoVariable.asset", menuName = "ELVARO/Variables/EpisodeInfo", order = 120)]
    public class EpisodeInfoVariable : BaseVariable<EpisodeInfo> { }
}
