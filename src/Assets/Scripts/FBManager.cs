/*
 * Starts third-party services on launch and routes social actions. Start, guarded by per-service
 * flags, initializes the RenbeDor SDK. It also configures AppsFlyer and reports the app launch.
 * InviteFriend and PostFeed forward straight to the RenbeDor Facebook wrapper. HandleNotification
 * logs the incoming message and its data, grants a configured gold reward, shows a popup, reports
 * an analytics event and unlocks an achievement.
 */
using UnityEngine;
using System.Collections.Generic;
using RenbeDor;

public class FBManager : SingletonGame<FBManager> 
{
	public bool InitFacebook, InitGCM, InitAdFlyer;

	public string googleProject;


	public string oneSignalId;
	
	[Header("AppsFlyer Settings")]
	public string adFlyerKey;
	
	// Use this for initialization
	void Start () 
	{
		if(InitFacebook)
		{
			RenbeDorMain.Instance.Init();
		}
		
		
		
		if(InitGCM)
		{
		}
		
		if(InitAdFlyer)
		{
			// The key, app id and IMEI/Android ID settings are all applied before trackAppLaunch
			// sends the launch event.
			AppsFlyer.setAppsFlyerKey(adFlyerKey);
			AppsFlyer.setAppID("YOUR_APPSFLYER_APP_ID");
			AppsFlyer.setCollectIMEI(false);
			AppsFlyer.setCollectAndroidID(false);
			AppsFlyer.trackAppLaunch();
		}
	}
	
	public void InviteFriend()
	{
		RenbeDorFB.Instance.InviteFB();
	}
	
	public void PostFeed(string message, string name, string description, string link, string picture)
	{
		RenbeDorFB.Instance.PostFeed(message, name, description, link, picture);
	}
	

	
	static void HandleNotification(string message, Dictionary<string, object> additionalData, bool isActive)
	{
		Debug.Log ("FBManager HandleNotification() message: " + message);
		foreach(var d in additionalData)
		{
			Debug.Log ("additionalData: " + d.Key + " :: " + d.Value);
		}
		
		// The reward amount is read from the game config's "facebookGold" entry and parsed as an
		// int.
		int goldBonus = ConfigManager.CONFIG_Game["facebookGold"].ToInt();
		ConfigManager.AddGold(goldBonus);
		GUIManager.instance.popUpMisc.ShowPopUp("INVITATION SENT", "Congratulations! You have been rewarded <color=yellow>" + goldBonus + " gold</color>.", null);
		
		Singleton<GoogleAnalyticManager>.Instance.ReportEvent(EventCategory.FBInviteSuccess, string.Empty);
		SingletonGame<GPSManager>.Instance.UnLockAchievement(Achievement.achievementManOfThePeople);
	}
}
