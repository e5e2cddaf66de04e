using UnityEngine;

/// <summary>
/// An ammo kind; weapons and pickups that share the asset name share the ammo.
/// </summary>
[CreateAssetMenu(fileName = "Ammo", menuName = "ELVARO/Ammo")]
public class Ammo : ScriptableObject
{
}
