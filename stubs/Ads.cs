/*
 * Stand-ins for the third-party ad SDKs the scripts call: Heyzap (HeyzapAds, HZInterstitialAd),
 * Chartboost (ChartboostSDK.Chartboost) and AdMob's AdsPlugin. No ad network is reached and no ad
 * is drawn; each call is logged. Chartboost keeps which locations hold a cached interstitial and
 * raises didCacheInterstitial and didCloseInterstitial as the SDK does.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class HeyzapAds
{
    public const int FLAG_NO_OPTIONS = 0;
    public static void start(string publisherId, int options) { Debug.Log("Heyzap: start"); }
}

public static class HZInterstitialAd
{
    public static void fetch(string tag) { Debug.Log("Heyzap: fetch " + tag); }
    public static void show(string tag) { Debug.Log("Heyzap: show " + tag); }
}

public class AdsPlugin
{
    public static readonly AdsPlugin Instance = new AdsPlugin();
    public void Initialize(bool banner, bool interstitial) { Debug.Log("AdMob: initialize banner " + banner + " interstitial " + interstitial); }
    /// <summary>No interstitial is ever loaded here, so none is shown.</summary>
    public bool ShowInterstitial() { Debug.Log("AdMob: no interstitial loaded"); return false; }
}

namespace ChartboostSDK
{
    public enum CBLocation { Default }

    public static class Chartboost
    {
        public static event Action<CBLocation> didCacheInterstitial;
        public static event Action<CBLocation> didCloseInterstitial;
        static readonly HashSet<CBLocation> s_cached = new HashSet<CBLocation>();

        public static void cacheInterstitial(CBLocation location)
        {
            s_cached.Add(location);
            if (didCacheInterstitial != null) didCacheInterstitial(location);
        }

        public static bool hasInterstitial(CBLocation location) { return s_cached.Contains(location); }

        public static void showInterstitial(CBLocation location)
        {
            Debug.Log("Chartboost: interstitial shown at " + location);
            s_cached.Remove(location);
            if (didCloseInterstitial != null) didCloseInterstitial(location);
        }
    }
}
