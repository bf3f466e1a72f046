/*
 * Confirms buying the next level of the stat shown in its item. The cost is parsed back from the
 * item's gold text. The purchase goes ahead only when saved gold covers the cost and the next
 * level does not exceed the increment count. It then stores the level, updates the power rating
 * and achievements, deducts gold, saves, closes and refreshes the stats list row.
 */
using LitJson;
using Rooster;
using UnityEngine.UI;
using UnityEngine;

public class PopUpUpgrade : PopUpBase
{
	public ListItemUpgrade item;
	public TweenColor twnColor_gold;
	public GameObject singleButtonObj;

	public override void Close ()
	{
		base.Close ();
		GUIManager.instance.ZoomTo (GUIManager.instance.formStats.zoomRect);
	}

	public override void Open ()
	{
		base.Open ();
	}

	public override void OnClickYes ()
	{
		float cost = float.Parse (item.txtGold.text);
		if (ConfigManager.DATA_GAMESAVE ["gold"].ToFloat () >= cost) {

			string key = item.itemData ["id"].ToString ();
			// Example: saved level 2 with 5 increments gives 3. At saved level 5, the next level 6
			// exceeds the count and the click returns without spending.
			int level = ConfigManager.DATA_GAMESAVE ["upgrades"] [key].ToInt () + 1;
			if (level <= ConfigManager.CONFIG_Upgrades [key] ["incr"].Count) {
				ConfigManager.DATA_GAMESAVE ["upgrades"] [key] = level;

				GUIManager.instance.UpdatePowerRating ();
				SingletonGame<GPSManager>.Instance.PutPowerRating ();
				if (level == ConfigManager.CONFIG_Upgrades [key] ["incr"].Count) {
					SingletonGame<GPSManager>.Instance.UnLockAchievement (Achievement.achievementMaxedOut, null);
					bool isMax = true;
					// Scans every saved upgrade against its config; one stat below its increment
					// count means not everything is maxed.
					for (int i = 0; i < ConfigManager.DATA_GAMESAVE ["upgrades"].Count; i++) {
						if (ConfigManager.DATA_GAMESAVE ["upgrades"] [i].ToInt () < ConfigManager.CONFIG_Upgrades [ConfigManager.DATA_GAMESAVE ["upgrades"].GetKeyByIndex (i)] ["incr"].Count) {
							isMax = false;
							break;
						}
					}

					if (isMax)
						SingletonGame<GPSManager>.Instance.UnLockAchievement (Achievement.achievementArmedToTheTeeth, null);
				}
			} else
				return;
			
			ConfigManager.AddGold (-cost, false);
			ConfigManager.SaveGame ();

			base.OnClickYes ();

			// The list row is located by the stat's position in CONFIG_Upgrades.
			int index = ConfigManager.CONFIG_Upgrades.GetIndexByKey (key);
			GUIManager.instance.formStats.list.UpdateItemAt (index, GUIManager.instance.formStats.GetItemDataAt (index));
			AudioManager.instance.OnUpgrade ();
			Singleton<GoogleAnalyticManager>.Instance.ReportEvent (EventCategory.UpgradeStat, "stat: " + key + "; level: " + level);

			SingletonGame<GPSManager>.Instance.UnLockAchievement (Achievement.achievementUpgraded, null);
		} else {
			AudioManager.instance.OnError ();
			twnColor_gold.PlayFromStart ();
		}
	}
}
