/*
 * Renders a stat upgrade row, and also the copy of that item inside the upgrade popup. The row's
 * parent decides whether it shows the increment or a MAX/UPGRADE label. Level pips are alpha
 * tweens: the first level pips play forward, the rest are disabled, and Bling makes one pip pulse.
 * OnClick opens the popup and renders this data into the popup's item. It shows yes/no while the
 * saved level is below the increment count, or the single button once the stat is maxed.
 */
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

public class ListItemUpgrade : ListItem
{
	public Text txtTotal;
	public GameObject goldObj;
	public Image icon;
	public Text txtDesc;
	public Text txtPlus;
	public Text txtGold;

	public TweenAlpha[] twnAlpha_levels;

	public float minAlpha = 0.2f;
	int blingIndex = -1;


	public override void RenderItem (JsonData _itemData)
	{
		base.RenderItem (_itemData);

		if (txtDesc != null)
			txtDesc.text = this.itemData ["desc"].ToString ();

		if (txtTotal != null)
			txtTotal.text = this.itemData ["total"].ToString ();

		if (txtPlus != null) {
			if (transform.parent == GUIManager.instance.popUpUpgrade.transform)
				txtPlus.text = this.itemData ["incr"].ToString ();
			else {
				// A gold cost of 0 marks the stat as maxed.
				bool isEmpty = this.itemData ["gold"].ToFloat () == 0;
				txtPlus.text = isEmpty ? "MAX" : "UPGRADE";
				txtPlus.color = isEmpty ? Color.yellow : Color.white;
			}
		}
		if (txtGold != null)
			txtGold.text = this.itemData ["gold"].ToString ();

		if (twnAlpha_levels != null)
			PlayAnimLevels (itemData ["level"].ToInt ());

		if (icon != null)
			icon.sprite = Resources.Load<Sprite> ("Prefabs/GUI/Stats/" + itemData ["id"]);
	}

	public void PlayAnimLevels (int level)
	{
		if (twnAlpha_levels != null) {
			// Stops the pulse left by an earlier Bling before redrawing, so only the latest Bling
			// index ping-pongs.
			if (blingIndex >= 0) {
				twnAlpha_levels [blingIndex].style = UITweener.Style.Once;
				blingIndex = -1;
			}

			for (int i = 0; i < twnAlpha_levels.Length; i++) {				
				twnAlpha_levels [i].ResetToBeginning ();
				Color _color = twnAlpha_levels [i].GetComponent<Image> ().color;
				// Every pip starts dim at 0.2 alpha. For example, level 3 with five pips plays
				// pips 0 to 2 forward and disables pips 3 and 4.
				_color.a = 0.2f;
				twnAlpha_levels [i].GetComponent<Image> ().color = _color;
				if (i < level) {
					twnAlpha_levels [i].PlayForward ();
				} else {
					twnAlpha_levels [i].enabled = false;
				}
			}
		}
	}

	public void OnClick ()
	{
		GUIManager.instance.popUpUpgrade.Open ();
		GUIManager.instance.popUpUpgrade.item.RenderItem (itemData);
		string statId = itemData ["id"].ToString ();
		int currentLevel = ConfigManager.DATA_GAMESAVE ["upgrades"] [statId].ToInt ();

		// currentLevel equals the increment count when the stat is maxed. Below that, Bling marks
		// pip currentLevel, the next level to buy.
		if (currentLevel < ConfigManager.CONFIG_Upgrades [statId] ["incr"].Count) {
			GUIManager.instance.popUpUpgrade.item.Bling (currentLevel);
			GUIManager.instance.popUpUpgrade.singleButtonObj.SetActive (false);
			GUIManager.instance.popUpUpgrade.btnNo.gameObject.SetActive (true);
			GUIManager.instance.popUpUpgrade.btnYes.gameObject.SetActive (true);
		} else {
			GUIManager.instance.popUpUpgrade.singleButtonObj.SetActive (true);
			GUIManager.instance.popUpUpgrade.btnNo.gameObject.SetActive (false);
			GUIManager.instance.popUpUpgrade.btnYes.gameObject.SetActive (false);
		}
	}

	public void Bling (int index)
	{
		blingIndex = index;
		// index must be below twnAlpha_levels.Length.
		twnAlpha_levels [index].style = UITweener.Style.PingPong;
		twnAlpha_levels [index].PlayForward ();
	}
}
