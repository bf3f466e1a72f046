// Stand-in for the AppsFlyer install-tracking SDK: no tracking service is reached; the calls are logged.
using UnityEngine;

public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key)
    {
        Debug.Log("AppsFlyer: key set");
    }

    public static void setAppID(string appId)
    {
        Debug.Log("AppsFlyer: app id " + appId);
    }

    public static void setCollectIMEI(bool collect)
    {
        Debug.Log("AppsFlyer: collect IMEI " + collect);
    }

    public static void setCollectAndroidID(bool collect)
    {
        Debug.Log("AppsFlyer: collect Android id " + collect);
    }

    public static void trackAppLaunch()
    {
        Debug.Log("AppsFlyer: app launch");
    }
}
