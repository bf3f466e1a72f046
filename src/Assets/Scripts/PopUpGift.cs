/*
 * Grants a fixed gift pack when shown and records the claim when closed. Show reports the pack id
 * and hides every reward image. Pack ids 0 to 4 each turn one image on, append a coloured reward
 * line, and grant gold, reputation or a random emblem. Any other id grants nothing and leaves an
 * empty coloured line. Close stores today's date in PlayerPrefs, closes the gift form and resets
 * the gift button.
 */
using LitJson;
using Rooster;
using UnityEngine;
using UnityEngine.UI;

public class PopUpGift : PopUpBase
{
	public Text txtTitle;
	public Text txtDesc;
	public Image imgGold;
	public Image imgRep;
	public Image imgEmblem;
	public Image imgEmblemGlow;

	public int packId = -1;

	public void Show (int pId)
	{
		Singleton<GoogleAnalyticManager>.Instance.ReportEvent (EventCategory.GiftReceived, "packId: " + pId.ToString ());
		packId = pId;
		imgGold.gameObject.SetActive (false);
		imgRep.gameObject.SetActive (false);
		imgEmblem.gameObject.SetActive (false);
		// The colour tag is opened here and closed after the switch; each case fills in the colour
		// and the text.
		txtDesc.text = "<color=";
		switch (pId) {
		case 0:
			imgGold.gameObject.SetActive (true);
			txtDesc.text += "yellow" + ">" + 500 + " GOLD";
			ConfigManager.AddGold (500);
			break;
		case 1:
			imgRep.gameObject.SetActive (true);
			txtDesc.text += "#00ccff" + ">" + 50 + " RP";
			ConfigManager.AddRep (50);
			break;
		case 2:
			imgGold.gameObject.SetActive (true);
			txtDesc.text += "yellow" + ">" + 1500 + " GOLD";
			ConfigManager.AddGold (1500);
			break;
		case 3:
			imgGold.gameObject.SetActive (true);
			txtDesc.text += "yellow" + ">" + 5000 + " GOLD";
			ConfigManager.AddGold (5000);
			break;
		case 4:
			imgEmblem.gameObject.SetActive (true);
			txtDesc.text += "#00ccff" + ">EMBLEM";
			// Drop weights are read in config order, so the rolled index maps back to the matching
			// emblem key.
			float[] dropChance = new float[ConfigManager.CONFIG_Equips ["emblem"].Count];
			for (int i = 0; i < ConfigManager.CONFIG_Equips ["emblem"].Count; i++)
				dropChance [i] = ConfigManager.CONFIG_Equips ["emblem"] [i] ["dropChance"].ToFloat ();

			string emblemId = ConfigManager.CONFIG_Equips ["emblem"].GetKeyByIndex (Utils.RollChance (dropChance));
			imgEmblem.sprite = Resources.Load<Sprite> ("Prefabs/GUI/Equip/Emblem/Ingame/" + emblemId);        
			imgEmblemGlow.sprite = imgEmblem.sprite;
			ConfigManager.AddEmblem (emblemId);
			// Only the emblem case calls SaveGame here.
			ConfigManager.SaveGame ();
			break;
		}
		txtDesc.text += "</color>";
		Open ();
	}

	public override void Close ()
	{
		PlayerPrefs.SetString ("GiftClaimed", System.DateTime.Today.ToString ());
		PlayerPrefs.Save ();
		base.Close ();
		GUIManager.instance.formGift.Close ();
		GUIManager.instance.btnGift.MakeReady (false);
	}
}
