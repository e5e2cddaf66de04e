/*
 * Declares a ScriptableObject game event asset carrying a CollectionType value, created from the
 * Game Events asset menu.
 */
using static TalnoDex.Scripts.Collectable;
using ScriptableObjectArchitecture;
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(fileName = "GameDataEvent.asset", menuName = "Game Events/CollectionType Event", order = 121)]
public class CollectionTypeEvent : GameEventBase<CollectionType>
{
}
