// Stand-ins for the ad and analytics plug-ins, services that are not rebuilt: Chartboost
// (ChartboostSDK) shows an interstitial when shouldDisplayInterstitial allows it, raising
// didDisplayInterstitial then didCloseInterstitial; UniversalAnalytics writes one Debug.Log line an event.
using System;
using UnityEngine;

namespace ChartboostSDK
{
    public sealed class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation("Default");

        readonly string name;

        CBLocation(string name) { this.name = name; }

        public override string ToString() { return name; }
    }

    public enum CBImpressionError
    {
        Internal,
    }

    public class Chartboost
    {
        public static event Func<CBLocation, bool> shouldDisplayInterstitial;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;
        public static event Action<CBLocation> didCloseInterstitial;
        public static event Action<CBLocation> didDisplayInterstitial;

        public static void setAutoCacheAds(bool autoCacheAds) { }
        public static void setShouldPrefetchVideoContent(bool shouldPrefetch) { }
        public static void cacheInterstitial(CBLocation location) { }

        public static void showInterstitial(CBLocation location)
        {
            if (shouldDisplayInterstitial != null && !shouldDisplayInterstitial(location))
                return;
            // Here the ad is shown and closed at once, and a load never fails; Chartboost raises
            // didCloseInterstitial only when the player dismisses the ad.
            Debug.Log("Chartboost: interstitial at " + location);
            if (didDisplayInterstitial != null)
                didDisplayInterstitial(location);
            if (didCloseInterstitial != null)
                didCloseInterstitial(location);
        }
    }
}

public static class UniversalAnalytics
{
    public static void LogEvent(string category, string action, string label, int value = 0)
    {
        Debug.Log(string.Format("Analytics: {0} / {1} / {2} / {3}", category, action, label, value));
    }
}
