// Stand-in for the ConsoliAds ad mediation SDK (global ConsoliAds): ads and analytics calls are logged; settings are fields.
using UnityEngine;

public class ConsoliAds
{
    static ConsoliAds instance;

    public static ConsoliAds Instance
    {
        get
        {
            if (instance == null)
                instance = new ConsoliAds();
            return instance;
        }
    }

    // Drops the singleton so the next Instance starts fresh (hosts and tests).
    public static void Reset()
    {
        instance = null;
    }

    // Settings the host sets. While hideAds is true no banner or interstitial is shown.
    public bool hideAds;
    public string supportEmail;
    public string productName;
    public string bundleVersion;
    public string platform;
    public string moreFunURL;
    public string rateUsURL;

    // What has been shown, for hosts and tests.
    public bool bannerShown { get; private set; }
    public int interstitialsShown { get; private set; }
    public int lastInterstitial { get; private set; } = -1;

    public string MoreFunURL()
    {
        return moreFunURL;
    }

    public string RateUsURL()
    {
        return rateUsURL;
    }

    public void ShowBanner(int index)
    {
        if (hideAds)
        {
            Debug.Log("[ads] ShowBanner " + index + " skipped: ads hidden");
            return;
        }
        bannerShown = true;
        Debug.Log("[ads] ShowBanner " + index);
    }

    public void HideBanner()
    {
        bannerShown = false;
        Debug.Log("[ads] HideBanner");
    }

    public void ShowInterstitial(int index)
    {
        if (hideAds)
        {
            Debug.Log("[ads] ShowInterstitial " + index + " skipped: ads hidden");
            return;
        }
        interstitialsShown++;
        lastInterstitial = index;
        Debug.Log("[ads] ShowInterstitial " + index);
    }

    public void HideNativeAd()
    {
        Debug.Log("[ads] HideNativeAd");
    }

    public void LogScreen(string screen)
    {
        Debug.Log("[ads] LogScreen " + screen);
    }

    public void LogEvent(string category, string action, string label, long value)
    {
        Debug.Log("[ads] LogEvent " + category + " " + action + " " + label + " " + value);
    }
}
