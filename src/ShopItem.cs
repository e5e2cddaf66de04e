/*
 * Shop entry that displays a name, sprite and cost, and switches between an affordable and an
 * unaffordable cost display. Set fills the fields and stores the cost. UpdateCost later rechecks
 * affordability against a points total using that stored cost, so it depends on Set having run
 * first. A cost of zero or less hides both displays and raises onCostZero. Selection toggles
 * CheckMouseOver the same way SelectItem does.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ShopItem : MonoBehaviour
{
	[SerializeField] private TextMeshProUGUI itemName;
	[SerializeField] private Text            costAvailableText;
	[SerializeField] private Text            costUnavailableText;
	[SerializeField] private Image           image;

	[SerializeField] private GameObject costAvailableParent;
	[SerializeField] private GameObject costUnavailableParent;

	[SerializeField] private UnityEvent onCostZero;
	[SerializeField] private UnityEvent onSelect;
	[SerializeField] private UnityEvent onDeselect;

	private Action onClick;

	private int cachedCost;

	public void Set(string itemName, int cost, bool canBuy, ItemType itemType, Action onClick, Sprite sprite, bool isRawCost)
	{
		this.itemName.text = itemName;
		this.image.sprite  = sprite;

		// Costs under 1000 are zero-padded to four digits unless isRawCost is set, e.g. 45 becomes
		// "0045". Larger or raw costs print as they are, e.g. 1200 stays "1200".
		if (cost < 1000 && isRawCost == false)
		{
			this.costAvailableText.text   = cost.ToString("0000");
			this.costUnavailableText.text = cost.ToString("0000");
		}
		else
		{
			this.costAvailableText.text   = cost.ToString();
			this.costUnavailableText.text = cost.ToString();
		}


		if (canBuy)
		{
			costAvailableParent.SetActive(true);
			costUnavailableParent.SetActive(false);
		}
		else
		{
			costAvailableParent.SetActive(false);
			costUnavailableParent.SetActive(true);
		}

		// Runs after the affordability branch so it overrides it and leaves neither display
		// active.
		if (cost <= 0)
		{
			onCostZero?.Invoke();
			costAvailableParent.SetActive(false);
			costUnavailableParent.SetActive(false);
		}

		cachedCost = cost;
		this.onClick = onClick;
	}

	public void UpdateCost(int availablePoints)
	{
		// The comparison is strict, so points equal to the cost show the unavailable display, e.g.
		// 50 points against a cost of 50.
		if (availablePoints > cachedCost)
		{
			costAvailableParent.SetActive(true);
			costUnavailableParent.SetActive(false);
		}
		else
		{
			costAvailableParent.SetActive(false);
			costUnavailableParent.SetActive(true);
		}

		// Applied last, as in Set, so a zero or negative cost hides both displays whatever the
		// points.
		if (cachedCost <= 0)
		{
			onCostZero?.Invoke();
			costAvailableParent.SetActive(false);
			costUnavailableParent.SetActive(false);
		}
	}

	public void Click() { onClick?.Invoke(); }

	public void OnSelect()
	{
		var check = GetComponent<CheckMouseOver>();
		if (check != null)
		{
			check.enabled = false;
		}

		onSelect?.Invoke();
	}

	public void OnDeselect()
	{
		var check = GetComponent<CheckMouseOver>();
		if (check != null)
		{
			check.enabled = true;
		}

		onDeselect?.Invoke();
	}
}
