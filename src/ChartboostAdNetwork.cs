/*
 * Adapts the Chartboost interstitial SDK to the IAdNetwork interface. Initialize turns on
 * auto-caching, caches the default location and forwards the SDK's load-failure, close and display
 * callbacks as this class's events. Before showing, the SDK asks ShouldPlayAd whether it may
 * display the ad. LoadAd and IsReady report readiness at once without checking the cache, so
 * callers can move straight on to ShowAd.
 */
using System;
using ChartboostSDK;
using UnityEngine;

public class ChartboostAdNetwork : IAdNetwork {
    
    public event Action<IAdNetwork, string> OnAdOpened = delegate {};
    public event Action<IAdNetwork, string> OnAdClosed = delegate {};
    public event Action<IAdNetwork> OnAdReady = delegate {};
    public event Action<IAdNetwork> OnAdTimedOut = delegate {};

    public float timeout { get; set; }

    public bool Initialize(params object[] parms) {

        try {

            Chartboost.setAutoCacheAds(true);
            Chartboost.setShouldPrefetchVideoContent(true);
            Chartboost.cacheInterstitial(CBLocation.Default);
                        
            // The SDK calls this before displaying; a false result keeps the interstitial from
            // showing.
            Chartboost.shouldDisplayInterstitial += ShouldPlayAd;

            // A load failure is reported through OnAdTimedOut, the only failure event the
            // interface offers.
            Chartboost.didFailToLoadInterstitial += (location, error) => {

                OnAdTimedOut(this);
            };

            Chartboost.didCloseInterstitial += location => {

                OnAdClosed(this, location.ToString());
            };

            Chartboost.didDisplayInterstitial += location => {

                OnAdOpened(this, location.ToString());
            };

            return true;
        }
        catch (Exception ex) {
            Logger.LogError(ex.ToString());

            return false;
        }
    }

    public void SetTimeout(float timeout) {

        this.timeout = timeout;
    }

    public bool IsSupported() {

        return true;
    }

    public bool IsReady(string zone = null) {

        return true;
    }

    public void LoadAd() {
        
        // Fires synchronously with no cache check.
        OnAdReady(this);
    }

    public void ShowAd(string zone = null) {

        Chartboost.showInterstitial(CBLocation.Default);
    }

    bool ShouldPlayAd(CBLocation location) {

		// Allowed only during GameOver with a menu other than the HUD; for example, GameOver while
		// the HUD is still current is refused and logged.
		var ret = Game.State == Game.GameState.GameOver && !(MenuManager.Instance.CurrentMenu == MenuManager.Menus.HUD);
        
        if (!ret) {
            
            UniversalAnalytics.LogEvent("Monetization", "Ads", String.Format("Ad Failed {0} = {1}, {2}", GetType(), Game.State, MenuManager.Instance.CurrentMenu));
        
            // A refused display sets gamesSinceAd to gamesBetweenAds.
            Game.gamesSinceAd = Game.Instance.gamesBetweenAds;
        }

        return ret;
    }
}
