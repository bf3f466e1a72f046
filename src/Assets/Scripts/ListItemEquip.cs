/*
 * Renders an emblem row. The icon is loaded from Resources at path plus the item id, and an
 * optional quantity badge shows M at or above ConfigManager.maxEmblemQuantity. The owned count is
 * kept in _quantity so that MarkEquipped can pick a colour when the row is not equipped. Clicks
 * are forwarded to the equip form along with this row.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListItemEquip : ListItem
{
	public GameObject numberObj;
	public Text txtNumber;
	public Image imgIcon;
	public Image imgBG;
	public int _quantity = 0;
	public string path = "GUI/Equip/Emblem/";

	public override void RenderItem (LitJson.JsonData _itemData)
	{
		base.RenderItem (_itemData);
		if (imgIcon != null)
			imgIcon.sprite = Resources.Load<Sprite> (itemData == null ? string.Empty : path + this.itemData ["id"].ToString ());

		if (numberObj != null) {
			if (itemData.ContainsKey ("quantity")) {
				numberObj.SetActive (true);
				int quantity = this.itemData ["quantity"].ToInt ();
				_quantity = quantity;

				// If the max were 5, a quantity of 5 or more shows a yellow M and a quantity of 3
				// shows a white 3.
				txtNumber.text = quantity >= ConfigManager.maxEmblemQuantity ? "M" : quantity.ToString ();
				txtNumber.color = quantity >= ConfigManager.maxEmblemQuantity ? Color.yellow : Color.white;

				if (imgIcon != null)
					imgIcon.color = quantity > 0 ? Color.white : Color.grey;
			} else
				numberObj.SetActive (false);
		}
	}

	public void OnClicked ()
	{
		GUIManager.instance.formEquip.OnItemClicked (itemData ["id"].ToString (), this);
	}

	public void MarkEquipped (bool isEquipped)
	{
		// Uses _quantity from the last RenderItem. A row whose data had no quantity key keeps 0
		// and gets the unavailable colour when it is not equipped.
		imgIcon.color = isEquipped ? Utils.TintColor (imgIcon.color, GUIManager.instance.colorEquipped) : Utils.TintColor (imgIcon.color, _quantity > 0 ? Color.white : GUIManager.instance.colorEquipUnavailable);
	}

	public void MarkSelected (bool isSelected)
	{
		imgBG.color = isSelected ? Utils.TintColor (imgBG.color, GUIManager.instance.colorEquipped) : Utils.TintColor (imgBG.color, Color.white);
	}
}
