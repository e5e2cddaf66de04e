using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Every item the player can own or upgrade, looked up by id.
/// </summary>
[CreateAssetMenu(fileName = "UpgradeItemDatabase", menuName = "ELVARO/UpgradeItemDatabase")]
public class UpgradeItemDatabase : ScriptableObject
{
    public List<ItemInfo> items = new List<ItemInfo>();

    /// <summary>
    /// The first entry with that id, or null when the database has none.
    /// </summary>
    public ItemInfo GetItemInfo(ItemID id)
    {
        return items.Find(item => item != null && item.ItemID == id);
    }
}
