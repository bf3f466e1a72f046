/*
 * Popup for buying another copy of an emblem. RenderItem stores the emblem id and price for
 * OnClickYes, shows yes/no only while the owned quantity is below ConfigManager.maxEmblemQuantity,
 * and builds the stat list. OnClickYes spends the price only if saved gold covers it, then adds
 * the emblem, saves and refreshes the equip form; otherwise it flashes the gold text. Closing
 * zooms back to the equip form.
 */
using LitJson;
using Rooster;
using Rooster.UI;
using UnityEngine;
using UnityEngine.UI;

public class PopUpEquip : PopUpBase
{
	public TweenColor twnColor_gold;
	public Image imgEmblem;
	public ListBase listStats;
	public Text txtGold;
	public GameObject singleButtonObj;

	string eId;
	int cost;

	public override void Close ()
	{
		base.Close ();
		GUIManager.instance.ZoomTo (GUIManager.instance.formEquip.zoomRect);
	}

	public override void Open ()
	{
		base.Open ();
	}

	public void RenderItem (string emblemId)
	{
		eId = emblemId;
		int level = ConfigManager.DATA_GAMESAVE ["equipped"] ["emblems"] [emblemId].ToInt ();
		if (level < ConfigManager.maxEmblemQuantity) {
			singleButtonObj.SetActive (false);
			btnNo.gameObject.SetActive (true);
			btnYes.gameObject.SetActive (true);
		} else {
			singleButtonObj.SetActive (true);
			btnNo.gameObject.SetActive (false);
			btnYes.gameObject.SetActive (false);
		}

		imgEmblem.sprite = Resources.Load<Sprite> ("Prefabs/GUI/Equip/Emblem/" + emblemId);
		RenderListStats (emblemId);			

		cost = ConfigManager.CONFIG_Equips ["emblem"] [emblemId] ["price"].ToInt ();
		txtGold.text = cost.ToString ();
	}

	public void RenderListStats (string id)
	{


		if (string.IsNullOrEmpty (id))
			listStats.gameObject.SetActive (false);
		else {
			listStats.gameObject.SetActive (true);
			JsonData cfgItem = ConfigManager.CONFIG_Equips ["emblem"] [id];
			float quantity = ConfigManager.DATA_GAMESAVE ["equipped"] ["emblems"] [id].ToFloat ();
			JsonData list = new JsonData ();
			for (int i = 0; i < cfgItem ["stats"].Count; i++) {
				// Only stats with a positive base value are listed.
				if (cfgItem ["stats"] [i].ToFloat () > 0) {
					JsonData data = new JsonData ();
					data ["label"] = cfgItem ["stats"].GetKeyByIndex (i).ToUpper ();
					// The bonus grows with the owned quantity, capped one below the max, and the
					// first stat gets double. Example: quantity 3, max 5 and a step of 2 give 3 *
					// 2 * 2 = 12 for stat 0 and 6 for the others.
					float quantityAdd = Mathf.Clamp (quantity, 0, ConfigManager.maxEmblemQuantity - 1) * ConfigManager.emblemQuantityAddPercent * (i == 0 ? 2 : 1);
					float stat = cfgItem ["stats"] [i].ToFloat ();


					data ["value"] = ("<color=#50BBD7>" + Mathf.CeilToInt (stat) + "%</color>" + (quantityAdd > 0 ? "<color=#14FF8A>  +  " + quantityAdd + "%</color>" : string.Empty));
					// Rows are highlighted once more than one copy is owned.
					if (quantity > 1)
						data ["highlight"] = true;
					list.Add (data);
				}
			}

			listStats.RenderList (list);
		}
	}


	public override void OnClickYes ()
	{
		if (ConfigManager.DATA_GAMESAVE ["gold"].ToFloat () >= cost) {
			ConfigManager.AddEmblem (eId);
			ConfigManager.AddGold (-cost, false);
			ConfigManager.SaveGame ();
			// base.OnClickYes raises onAnswer and closes, which also zooms back; it runs only
			// after the purchase is saved.
			base.OnClickYes ();
			GUIManager.instance.formEquip.OnItemClicked (eId, null);
			GUIManager.instance.formEquip.Refresh ();
			AudioManager.instance.OnUpgrade ();
			Singleton<GoogleAnalyticManager>.Instance.ReportEvent (EventCategory.BuyEmblem, "emblem: " + eId + "; level: " + ConfigManager.DATA_GAMESAVE ["equipped"] ["emblems"] [eId].ToInt ());
		} else {
			AudioManager.instance.OnError ();
			twnColor_gold.PlayFromStart ();
		}
	}
}
