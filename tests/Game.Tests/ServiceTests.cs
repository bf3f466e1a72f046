/*
 * Exercises the game's platform service wrappers (in-app purchases, AdMob banners and
 * interstitials, Play Games sign-in, leaderboards and achievements, and Facebook start-up). Each
 * test builds a manager inactive with Wiring, sets its fields, activates it and steps the Host one
 * frame. Each test calls Clean first, so the Host, PlayerPrefs and Social.Active carry nothing
 * over from an earlier test. Most checks read standard output captured by Wiring.Log, because
 * these services report by logging. The purchase and achievement checks read their callback
 * results instead.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using GooglePlayGames;
using OnePF;
using Rooster;
using UnityEngine;
using Xunit;

public class ServiceTests
{
    /// <summary>
    /// Resets the shared state that every test here depends on: the Host's objects, the saved prefs
    /// and the active social platform, which the Play Games test expects Boot to set again.
    /// </summary>
    static void Clean()
    {
        Host.Reset();
        PlayerPrefs.DeleteAll();
        Social.Active = null;
    }

    [Fact]
    public void UnpaidPurchaseFailsAndPaidOneSucceedsAndIsConsumed()
    {
        Clean();
        var shop = Wiring.Make<InAppManager>();
        shop.skuListAndroid = new List<string> { "gold_pack_1" };
        shop.gameObject.SetActive(true);
        // One frame after activation lets the shop start up, as in a loaded scene, before the
        // first purchase is made.
        Host.Step();
        PurchaseCallBack result = null;

        shop.PurchaseProduct("gold_pack_1", r => result = r);
        // With PayPurchases off the store does not pay. The callback is read straight after the
        // call, so it must run synchronously; a null result here means no callback came.
        Assert.False(result.success);

        result = null;
        OpenIAB.PayPurchases = true;
        string log;
        // The finally puts PayPurchases back, so a failing purchase cannot leave later tests with
        // purchases paid.
        try
        {
            log = Wiring.Log(() => shop.PurchaseProduct("gold_pack_1", r => result = r));
        }
        finally
        {
            OpenIAB.PayPurchases = false;
        }
        Assert.True(result.success);
        // A paid product is expected to be consumed as well, and the log shows this by the consume
        // event for its SKU.
        Assert.Contains("consumePurchaseSucceededEvent: SKU:gold_pack_1", log);
    }

    [Fact]
    public void AdsShowOnlyWhatTheConfigAllows()
    {
        Clean();
        var ads = Wiring.Make<AdmobManager>();
        ads.admobConfig = new AdmobConfig { bannerShow = true, interShow = false, showType = 0 };
        ads.BANNER_ID = "banner-unit";
        ads.adSizeType = AdBannerSize.MediumRectangle;
        ads.admobPosition = GoogleMobileAds.Api.AdPosition.Top;
        ads.hideBannerLoaded = true;
        ads.gameObject.SetActive(true);
        // The first frame loads the banner exactly once, logs MediumRectangle as 300x250 at Top,
        // and then hides it because hideBannerLoaded is set.
        string log = Wiring.Log(() => Host.Step());
        Assert.Single(Regex.Matches(log, "BannerView loaded"));
        Assert.Contains("BannerView loaded a blank ad for banner-unit (300x250, Top), shown", log);
        Assert.EndsWith("BannerView hidden", log.Trim());
        // ShowBanner on the loaded, hidden banner only shows it and does not load it again.
        Assert.Equal("BannerView shown", Wiring.Log(ads.ShowBanner).Trim());

        log = Wiring.Log(() =>
        {
            // With interShow false the request still succeeds, but showing does nothing, so no
            // open event is logged.
            ads.RequestInterstitial();
            ads.ShowInterstitial();
        });
        Assert.Contains("ANALYTICS EVENT AdmobInterRequestSuccess", log);
        Assert.DoesNotContain("AdmobInterOpen", log);

        ads.admobConfig.interShow = true;
        log = Wiring.Log(ads.ShowInterstitial);
        Assert.Contains("ANALYTICS EVENT AdmobInterOpen", log);
        Assert.Contains("ANALYTICS EVENT AdmobInterClosed", log);

        // The previous show used up the interstitial and no new one was requested, so a second
        // show reports that it is not ready.
        log = Wiring.Log(ads.ShowInterstitial);
        Assert.Contains("Interstitial is not ready yet.", log);

        // A fresh manager with bannerShow false: neither the start-up frame nor an explicit
        // ShowBanner may touch a BannerView.
        Clean();
        ads = Wiring.Make<AdmobManager>();
        ads.admobConfig = new AdmobConfig { bannerShow = false };
        ads.gameObject.SetActive(true);
        log = Wiring.Log(() =>
        {
            Host.Step();
            ads.ShowBanner();
        });
        Assert.DoesNotContain("BannerView", log);
    }

    [Fact]
    public void PlayGamesSignsInReportsAndSyncsAchievements()
    {
        Clean();
        // Boot brings up the GPSManager singleton already signed in, which the two asserts below
        // check through Social.
        Wiring.Boot();
        GPSManager gps = GPSManager.Instance;
        gps.LeaderBoards = new List<string> { "service.story", "service.power", "service.worth" }; // boards of its own: bests last between tests
        Assert.IsType<PlayGamesPlatform>(Social.Active);
        Assert.True(Social.localUser.authenticated);

        gps.SetProgressAchievement(Achievement.achievementGamer, 50);
        gps.UnLockAchievement(Achievement.achievementWoooShiny);
        // Slot 2 of the story scores is set to 75, so the story board's best is 75. The worth
        // board then shows the 40 gold added.
        ConfigManager.DATA_GAMESAVE["story"]["score"][2] = 75;
        gps.PutStoryScore();
        gps.PutPowerRating();
        ConfigManager.AddGold(40);
        string log = Wiring.Log(() =>
        {
            foreach (string board in gps.LeaderBoards)
            {
                gps.ShowLeaderBoard(board);
            }
        });
        Assert.Contains("service.story (best 75)", log);
        Assert.Contains("service.power (best 100)", log);
        Assert.Contains("service.worth (best 40)", log);

        bool? synced = null;
        // BuildAchievements reads the platform's achievements back into CONFIG_ACHIEVEMENTS. The
        // one unlocked is marked, while Gamer, at 50 percent progress, stays locked.
        ConfigManager.instance.BuildAchievements(ok => synced = ok);
        Assert.True(synced);
        Assert.True(ConfigManager.CONFIG_ACHIEVEMENTS["achievementWoooShiny"]["isUnlocked"].ToBool());
        Assert.False(ConfigManager.CONFIG_ACHIEVEMENTS["achievementGamer"]["isUnlocked"].ToBool());
        Assert.False(ConfigManager.CONFIG_ACHIEVEMENTS["achievementCollector"]["isUnlocked"].ToBool());
    }

    [Fact]
    public void FacebookStartsWhatItsFlagsSayAndInvitesReachTheWrapper()
    {
        Clean();
        var fb = Wiring.Make<FBManager>();
        // Facebook is on and AppsFlyer is off, so start-up should log the wrapper's Init and
        // nothing from AppsFlyer.
        fb.InitFacebook = true;
        fb.InitAdFlyer = false;
        fb.gameObject.SetActive(true);
        string log = Wiring.Log(() =>
        {
            Host.Step();
            fb.InviteFriend();
            // The GUI's invite button is a second route to the same wrapper call, which is why two
            // InviteFB lines are expected.
            Wiring.Make<GUIManager>().OnClickInviteFB();
        });

        Assert.Contains("RenbeDor: Init", log);
        Assert.DoesNotContain("AppsFlyer", log);
        Assert.Equal(2, Regex.Matches(log, "RenbeDor: InviteFB").Count);
    }
}
