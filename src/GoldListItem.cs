/*
 * Shop row showing a description and a price; a buy press is forwarded to the gold shop singleton
 * with this row as the argument.
 */
using UnityEngine;

public class GoldListItem : SelectableListItem
{
	[SerializeField] private UILabel m_DetailsLabel;
	[SerializeField] private UILabel m_CostLabel;

	public void Init(string lDetails, string lCost, object lData)
	{
		m_DetailsLabel.text = lDetails;
		m_Data = lData;
		SetCostString(lCost);
	}

	public void SetCostString(string lCostString)
	{
		m_CostLabel.text = lCostString;
	}

	public void BuyPressed()
	{
		GoldShop.Instance.ItemPurchase(this);
	}
}
