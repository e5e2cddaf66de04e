/*
 * Builds the inventory equipment grid: items from the upgrade database are sorted, and each
 * visible item with a positive net amount gets a card from a type-specific prefab. The net amount
 * adds the hub inventory count and the temporary level collection, then subtracts the used
 * collection. Clicking a card fills the detail header, description, icon and amount, and deselects
 * every other cached card. The grid is then padded with empty slots up to 20. Start renders before
 * UpdateGearHUD, which shows the selected boost and armor and marks cached cards equipped, so the
 * cache is filled first.
 */
using Rewired;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using I2.Loc;
using ScriptableObjectArchitecture;
using UnityEngine.Events;

public class InventoryEquipmentPopupSetter : MonoBehaviour
{
    [SerializeField] private HUBDataVariable hubDataVariable;
    [SerializeField] private UpgradeItemDatabase upgradeItemDatabase;
    [SerializeField] private IntCollection _LevelInventoryItemCollection;
    [SerializeField] private IntCollection _levelInventoryItemUsed;
    [SerializeField] private GameObject equipementItemPrefab;
    [SerializeField] private GameObject equipementItemPrefab_boost;
    [SerializeField] private GameObject equipementItemPrefab_armor;
    [SerializeField] private GameObject equipementEmptyItemPrefab;
    [SerializeField] private RectTransform contentRectTransform;

    [SerializeField] private Text itemNameHeader;
    [SerializeField] private TextMeshProUGUI currentDesc;
    [SerializeField] private TextMeshProUGUI youHaveAmount;
    [SerializeField] private Image currentImage;

    [Space]
    [SerializeField] private GameObject gearItem_ArmorPivot;
    [SerializeField] private GameObject gearItem_BoostPivot;
    [SerializeField] private GearItemUI armorGear;
    [SerializeField] private GearItemUI boostGear;

    [SerializeField] private UnityEvent onSet;

    private Coroutine snapCoroutine;

    /// <summary>
    /// Cards built by the latest RenderItems in creation order; Clear empties it, and both the
    /// click callbacks and UpdateGearHUD walk it.
    /// </summary>
    private List<GearItemUI> cachedGearsItems = new List<GearItemUI>();

    private void Start() {
        RenderItems();
        UpdateGearHUD();
    }

    private void RenderItems() {
        // Runs first so a repeated render does not keep cards or cached references from an earlier
        // one.
        Clear();

        // Sorts by item type ascending, then by ItemID descending within each type, which sets the
        // card order in the grid.
        var filteredItems = upgradeItemDatabase.items.OrderBy(z => z._ItemType).ThenByDescending(o => o.ItemID).ToList();

        int itemInventAmount = 0;

        for (int i = 0; i < filteredItems.Count; i++) {
            if (!filteredItems[i].isVisibleInInventory)
                continue;

            int itemAmountInInventory = HUBController.GetItemInInventoryAmount(filteredItems[i].ItemID) + GetAmmountInTemporaryInventory(filteredItems[i].ItemID);
            // Clamped at zero so more used entries than owned ones hide the item instead of going
            // negative; e.g. 2 owned plus 1 temporary minus 4 used gives 0.
            itemAmountInInventory = Mathf.Clamp(itemAmountInInventory - GetUsedItemAmount(filteredItems[i].ItemID), 0, Int32.MaxValue);

            if (itemAmountInInventory > 0) {
                // Copied to a local because the for variable i is shared across iterations, so a
                // closure reading filteredItems[i] would see its final value.
                ItemInfo cachedItem = filteredItems[i];

                GearItemUI gearItem = null;

                switch(cachedItem._ItemType) {
                    case ItemType.Boost:
                        gearItem = Instantiate(equipementItemPrefab_boost, contentRectTransform.gameObject.transform).GetComponent<GearItemUI>();
                        break;

                    case ItemType.Armor:
                        gearItem = Instantiate(equipementItemPrefab_armor, contentRectTransform.gameObject.transform).GetComponent<GearItemUI>();
                        break;

                    default:
                        gearItem = Instantiate(equipementItemPrefab, contentRectTransform.gameObject.transform).GetComponent<GearItemUI>();
                        break;
                }
                

                gearItem.Set(filteredItems[i], itemAmountInInventory, () => {
                    itemNameHeader.text = cachedItem?.GetLocalizedItemName();
                    currentDesc.text = cachedItem?.GetLocalizedItemDesc();
                    currentImage.sprite = cachedItem.ItemIcon;
                    youHaveAmount.text = $"{LocalizationManager.GetTranslation("YOU_HAVE", true, 0, true, false, null, null, true)?.ToUpper()}{itemAmountInInventory}";

                    for (int i = 0; i < cachedGearsItems.Count; i++) {
                        // Compared by reference against the card this callback belongs to, so
                        // every card except the clicked one gets OnDeselect.
                        if(cachedGearsItems[i] != gearItem) { 
                            cachedGearsItems[i].OnDeselect();
                        }
                    }
                });

                cachedGearsItems.Add(gearItem);

                itemInventAmount++;
            }
        }

        // Clicking the first card fills the detail panel right after rendering; with no cards the
        // panel is left untouched.
        if(cachedGearsItems.Count > 0)
            cachedGearsItems[0].Click();

        // Pads the grid to 20 slots: 7 cards add 13 empty ones, and 20 or more cards add none
        // since the loop bound is then zero or negative.
        for (int i = 0; i < 20 - itemInventAmount; i++) {
            Instantiate(equipementEmptyItemPrefab, contentRectTransform.gameObject.transform);
        }

        onSet?.Invoke();
    }

    public int GetAmmountInTemporaryInventory(ItemID itemId) {
        int value = 0;

        // Counts each entry equal to the id after both are cast to int, so duplicates count
        // separately and an empty list gives 0.
        for (int i = 0; i < _LevelInventoryItemCollection.List.Count; i++) {
            if((int)_LevelInventoryItemCollection.List[i] == (int)itemId) {
                value++;
            }
        }

        return value;
    }

    public int GetUsedItemAmount(ItemID itemId) {
        int value = 0;

        for (int i = 0; i < _levelInventoryItemUsed.List.Count; i++) {
            if ((int)_levelInventoryItemUsed.List[i] == (int)itemId) {
                value++;
            }
        }

        return value;
    }

    private void Clear() {
        cachedGearsItems.Clear();

        // A running snap coroutine is stopped and forgotten so it cannot act on cards that are
        // about to be destroyed.
        if (snapCoroutine != null) {
            StopCoroutine(snapCoroutine);
            snapCoroutine = null;
        }
        if (contentRectTransform.transform.childCount > 0) {
            // Unity destroys these objects at the end of the frame, so they are still children
            // while the new cards are instantiated in the same call.
            foreach (Transform child in contentRectTransform.transform) {
                Destroy(child.gameObject);
            }

        }
    }

    /// <summary>
    /// Reads only hub data and the existing cache, so it can be called again after the selection
    /// changes without rebuilding any cards.
    /// </summary>
    public void UpdateGearHUD() {
        if(hubDataVariable.Value != null) {
            ItemInfo boostItemInfo = upgradeItemDatabase.GetItemInfo(hubDataVariable.Value.selectedBoostID);
            boostGear.Set(boostItemInfo, -1, null);

            ItemInfo armorItemInfo = upgradeItemDatabase.GetItemInfo(hubDataVariable.Value.selectedArmorID);
            armorGear.Set(armorItemInfo, -1, null);
        }

        if(cachedGearsItems.Count > 0) {
            for (int i = 0; i < cachedGearsItems.Count; i++) {
                ItemInfo itemInfo = cachedGearsItems[i].GetItemInfo();
                // A card without ItemInfo is always shown as not equipped.
                if (itemInfo != null) {
                    if (HUBController.HasItemActive(itemInfo.ItemID)) {
                        cachedGearsItems[i].SetEuippedStatus(true);
                    } else {
                        cachedGearsItems[i].SetEuippedStatus(false);
                    }
                }
                else {
                    cachedGearsItems[i].SetEuippedStatus(false);
                }
                
            }
        }
    }
}
