namespace ScriptableObjectArchitecture
{
    /// <summary>
    /// Elements are ExpeditionChallengeInfoHolder; menu order 120 keeps it with ELVARO collections.
    /// </summary>
    [UnityEngine.CreateAssetMenu(fileName = "ExpeditionChallengeCollection.asset", menuName = "ELVARO/Collections/ExpeditionChallenge", order = 120)]
    public class ExpeditionChallengeCollection : Collection<ExpeditionChallengeInfoHolder> { }
}
