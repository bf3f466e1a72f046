/*
 * Shows a gold pack row with the gold amount, the price after a dollar sign and the bonus percent.
 * On click it opens the gold popup and renders the same data into the popup's own ListItemGold,
 * which the purchase later reads its sku from.
 */
using LitJson;
using UnityEngine.UI;
using UnityEngine;
using Rooster;

public class ListItemGold : ListItem
{
	public Text txtGold;
	public Text txtCurrency;
	public Text txtBonus;
	public Text txtBonusLabel;

	public override void RenderItem (JsonData _itemData)
	{
		base.RenderItem (_itemData);
		if (txtGold != null)
			txtGold.text = this.itemData == null ? string.Empty : this.itemData ["gold"].ToString ();

		if (txtCurrency != null)
			txtCurrency.text = this.itemData == null ? string.Empty : ("$" + this.itemData ["currency"].ToString ());

		if (txtBonus != null)
			txtBonus.text = this.itemData == null ? string.Empty : this.itemData ["bonus"].ToString () + "%";
	}

	public void OnClick ()
	{
		GUIManager.instance.popUpGold.Open ();
		GUIManager.instance.popUpGold.item.RenderItem (this.itemData);
	}
}
