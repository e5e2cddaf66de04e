using I2.Loc;
using UnityEngine;

/// <summary>
/// An item the player can own: its id, kind, icon and localization key. The description key is
/// the name key followed by "_DESC".
/// </summary>
[CreateAssetMenu(fileName = "ItemInfo", menuName = "ELVARO/ItemInfo")]
public class ItemInfo : ScriptableObject
{
    public ItemID ItemID;
    public ItemType _ItemType;
    public string ItemNameKey;
    public bool isVisibleInInventory = true;
    public Sprite ItemIcon;

    public string GetLocalizedItemName()
    {
        return LocalizationManager.GetTranslation(ItemNameKey);
    }

    public string GetLocalizedItemDesc()
    {
        return LocalizationManager.GetTranslation(ItemNameKey + "_DESC");
    }
}
