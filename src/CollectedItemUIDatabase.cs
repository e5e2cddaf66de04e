using System.Collections.Generic;
using UnityEngine;
using static TalnoDex.Scripts.Collectable;

/// <summary>
/// The badge shown for each kind of collected item.
/// </summary>
[CreateAssetMenu(fileName = "CollectedItemUIDatabase", menuName = "ELVARO/CollectedItemUIDatabase")]
public class CollectedItemUIDatabase : ScriptableObject
{
    public List<CollectedItemUI> items;

    public CollectedItemUI GetItem(CollectionType collectionType) => items.Find(i => i.collectionType == collectionType);
}
