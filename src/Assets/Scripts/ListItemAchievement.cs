/*
 * Renders one achievement row from JSON and lets the player claim its reward once. RenderItem
 * reads the revealed and unlocked flags from the row data, but reads the claimed flag from
 * ConfigManager.AchievementClaims by id. OnClickClaim writes to that same table and saves it, so
 * the saved claim table decides whether the button is live. The reward shown and granted is
 * rewardAmount times rewardRate.
 */
using LitJson;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ListItemAchievement : ListItem
{
	/// <summary>
	/// Multiplier shared by every row; a rewardAmount of 3 shows and grants 3 * 200 = 600.
	/// </summary>
	public static int rewardRate = 200;
	public CanvasGroup cg_btnClaim;
	public GameObject glow;
	public Image imgIcon;
	public Button btnClaim;
	public Text txtReward;
	public Image imgReward;
	public Text txtClaim;
	public bool isUnlocked;
	public bool isRevealed;
	public bool isClaimed;

	public override void RenderItem (JsonData _itemData)
	{
		base.RenderItem (_itemData);
		isRevealed = _itemData ["isRevealed"].ToBool ();
		isUnlocked = _itemData ["isUnlocked"].ToBool ();
		isClaimed = ConfigManager.AchievementClaims [_itemData ["id"].ToString ()].ToBool ();

		glow.SetActive (isRevealed && isUnlocked);

		// Hidden achievements overwrite the label and value texts that the base render just set.
		if (!isRevealed) {
			txtLabel.text = "SECRET";
			txtValue.text = "Keep playing to learn more.";
		}

		// The button is live only when the row is revealed, unlocked and not yet claimed; in every
		// other case it is drawn at 30% opacity.
		btnClaim.interactable = isRevealed && isUnlocked && !isClaimed;
		cg_btnClaim.alpha = btnClaim.interactable ? 1 : 0.3f;
		RefreshTextClaim ();
		txtReward.text = (_itemData ["rewardAmount"].ToInt () * rewardRate).ToString ();
	}

	public void RefreshTextClaim ()
	{
		if (isRevealed && isUnlocked)
			txtClaim.text = isClaimed ? "CLAIMED" : "CLAIM";
		else
			txtClaim.text = "LOCKED";

		txtClaim.color = isClaimed ? GUIManager.instance.colorEquipped : Color.white;
	}

	public void OnClickClaim ()
	{
		Debug.Log ("CLICKED CLAIM");
		// The flag is set and saved before the reward is granted, so repeated clicks grant nothing
		// more.
		if (!isClaimed) {
			btnClaim.interactable = false;
			cg_btnClaim.alpha = btnClaim.interactable ? 1 : 0.3f;

			isClaimed = true;
			RefreshTextClaim ();
			itemData ["isClaimed"] = isClaimed;
			ConfigManager.AchievementClaims [itemData ["id"].ToString ()] = true;
			ConfigManager.SaveAchievementClaims ();

			int rew = itemData ["rewardAmount"].ToInt () * rewardRate;
			Debug.Log ("CLAIM " + itemData ["label"] + " reward " + rew);
			// A rewardType other than gold or rep is still marked claimed and saved, but it grants
			// nothing and shows no popup.
			switch (itemData ["rewardType"].ToString ()) {
			case "gold":
				ConfigManager.AddGold (rew);
				GUIManager.instance.popUpMisc.ShowPopUp ("GOLD RECEIVED", "You have successfully claimed \n<color=yellow><size=90>" + rew + "</size> GOLD</color>", null, true);
				break;
			case "rep":
				ConfigManager.AddRep (rew);
				GUIManager.instance.popUpMisc.ShowPopUp ("REPUTATION POINT RECEIVED", "You have successfully claimed \n<color=yellow><size=90>" + rew + "</size> RP</color>", null, true);
				break;
			}
		}
	}
}
