/*
 * Drives one purchasable item card: Set fills name, short and long description, icon and cost, and
 * picks which of two cost displays is active from canBuy. UpdateCost later recomputes that choice
 * from the player's points against the cost cached by Set. A cost of zero or less hides both
 * displays and fires onCostZero. Click runs the action given to Set, and select or deselect toggle
 * an attached CheckMouseOver component before firing their events.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class InventoryItem : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI itemName;
    [SerializeField] private TextMeshProUGUI itemDesc;
    [SerializeField] private TextMeshProUGUI itemDescLong;
    [SerializeField] Text costAvailableText;
    [SerializeField] Text costUnavailableText;
    [SerializeField] Image image;
    [SerializeField] private GameObject costAvailableParent;
    [SerializeField] private GameObject costUnavailableParent;

    [SerializeField] private UnityEvent onCostZero;
    [SerializeField] private UnityEvent onSelect;
    [SerializeField] private UnityEvent onDeselect;

    private Action onClick;
    private int cachedCost = 0;

    public void Set(string itemName, string itemText, int cost, bool canBuy, Action onClick, Sprite sprite) {
        this.itemName.text = itemName;
        itemDesc.text = itemText;
        itemDescLong.text = itemText;
        image.sprite = sprite;

        // Costs under 1000 are zero-padded to four digits, so 75 shows as 0075.
        if (cost < 1000) {
            costAvailableText.text = cost.ToString("0000");
            costUnavailableText.text = cost.ToString("0000");
        }
        else {
            costAvailableText.text = cost.ToString();
            costUnavailableText.text = cost.ToString();
        }

        if (canBuy) {
            costAvailableParent.SetActive(true);
            costUnavailableParent.SetActive(false);
        } else {
            costAvailableParent.SetActive(false);
            costUnavailableParent.SetActive(true);
        }

        // Checked after the canBuy branch so a free item always ends with both cost displays
        // hidden, whatever canBuy was.
        if (cost <= 0) {
            onCostZero?.Invoke();
            costAvailableParent.SetActive(false);
            costUnavailableParent.SetActive(false);
        }

        // Kept for UpdateCost, which compares later point totals against it without needing the
        // cost again.
        cachedCost = cost;

        this.onClick = onClick;
    }

    /// <summary>
    /// Relies on cachedCost from Set; before any Set call it is 0, so the zero-cost branch below
    /// fires.
    /// </summary>
    public void UpdateCost(int availablePoints) {
        // Points equal to the cost are enough, so 500 points against a cost of 500 shows the
        // card as available.
        if (availablePoints >= cachedCost) {
            costAvailableParent.SetActive(true);
            costUnavailableParent.SetActive(false);
        }
        else {
            costAvailableParent.SetActive(false);
            costUnavailableParent.SetActive(true);
        }

        if (cachedCost <= 0) {
            onCostZero?.Invoke();
            costAvailableParent.SetActive(false);
            costUnavailableParent.SetActive(false);
        }
    }

    public void Click() {
        onClick?.Invoke();
    }

    public void OnSelect() {
        CheckMouseOver checkMouseOver = GetComponent<CheckMouseOver>();
        // GetComponent gives null when no CheckMouseOver is attached, so the card still works
        // without one.
        if (checkMouseOver != null)
            checkMouseOver.enabled = false;

        onSelect?.Invoke();
    }

    public void OnDeselect() {
        CheckMouseOver checkMouseOver = GetComponent<CheckMouseOver>();
        if (checkMouseOver != null)
            checkMouseOver.enabled = true;

        onDeselect?.Invoke();
    }
}
