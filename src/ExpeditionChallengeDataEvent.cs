/*
 * Declares a ScriptableObject event asset that broadcasts an ExpeditionChallengeData instance to
 * its listeners, created from the Game Events menu.
 */
using static TalnoDex.Scripts.Collectable;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "ExpeditionChallengeDataEvent.asset", menuName = "Game Events/ExpeditionChallengeDataEvent", order = 121)]
public class ExpeditionChallengeDataEvent : GameEventBase<ExpeditionChallengeData>
{
}
