/*
 * A gear slot that shows an item's icon and an optional amount, and marks whether the item is
 * equipped. On click, it runs its own click action before raising its selection event. It keeps
 * the item it was set with so callers can read it back through GetItemInfo.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class GearItemUI : MonoBehaviour
{
    [SerializeField] private Image icon;
    [SerializeField] private Text amountText;
    [SerializeField] private GameObject eqquppedPivot;
    [SerializeField] private UnityEvent onSelect;
    [SerializeField] private UnityEvent onDeselect;
    private Action onClick;
    private ItemInfo _cachedItemInfo = null;
    /// <summary>
    /// An amount of -1, the default, leaves the amount text empty. A null item, or an item without
    /// an icon, hides the icon object.
    /// </summary>
    public void Set(ItemInfo itemInfo, int amount = -1, Action onClick = null)
    {
        _cachedItemInfo = itemInfo;
        var icon = itemInfo != null ? itemInfo.ItemIcon : null;
        this.icon.sprite = icon;
        this.icon.gameObject.SetActive(icon != null);
        if (amount == -1)
        {
            amountText.text = string.Empty;
        }
        else
        {
            amountText.text = amount.ToString();
        }
        this.onClick = onClick;
    }
    public void SetEuippedStatus(bool status)
    {
        // Skips SetActive when the equipped marker already matches the requested state.
        if (eqquppedPivot.activeSelf != status)
        {
            eqquppedPivot.SetActive(status);
        }
    }
    public void Click()
    {
        onClick?.Invoke();
        OnSelect();
    }
    public void OnSelect()
    {
        onSelect?.Invoke();
    }
    public void OnDeselect()
    {
        onDeselect?.Invoke();
    }
    public ItemInfo GetItemInfo()
    {
        return _cachedItemInfo;
    }
}
