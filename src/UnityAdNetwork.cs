/*
 * Adapts Unity Ads to IAdNetwork. LoadAd polls through ThreadedDelegate.ExecuteUpdateLoop until an
 * ad is ready or timeout seconds of real time have passed, then raises OnAdReady or OnAdTimedOut.
 * ShowAd raises OnAdOpened before calling Advertisement.Show, and the show callback raises
 * OnAdClosed with the result. The timeout defaults to 0, so SetTimeout needs to run before LoadAd.
 */
using System;
using System.Security.Policy;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SocialPlatforms.Impl;

public class UnityAdNetwork : IAdNetwork {

    public event Action<IAdNetwork, string> OnAdOpened = delegate {};
    public event Action<IAdNetwork, string> OnAdClosed = delegate {};
    public event Action<IAdNetwork> OnAdReady = delegate {};
    public event Action<IAdNetwork> OnAdTimedOut = delegate {};

    public float timeout { get; set; }

    public bool Initialize(params object[] parms) {

        return true;
    }

    public void SetTimeout(float timeout) {

        this.timeout = timeout;
    }

    public bool IsSupported() {

        return Advertisement.isSupported;
    }

    public bool IsReady(string zone = null) {

        return Advertisement.IsReady(zone);
    }

    public void LoadAd() {

        // realtimeSinceStartup ignores Time.timeScale, so the timeout still runs while the game is
        // paused.
        var startTime = Time.realtimeSinceStartup;

        // The callback returns false once it has raised an event and true to keep checking.
        ThreadedDelegate.ExecuteUpdateLoop(() => {

            // Checks readiness with a null zone, no matter which zone ShowAd later receives.
            if (IsReady()) {
            
                OnAdReady(this);
            
                return false;
            }

            // For example, with a timeout of 5 and no ad ready after 5.1 seconds, this times out;
            // with a timeout of 0, the first check that finds no ad ready times out.
            if (Time.realtimeSinceStartup - startTime > timeout) {

                OnAdTimedOut(this);

                return false;
            }

            return true;
        });

    }

    public void ShowAd(string zone = null) {

        // Raised before the show call, with the requested zone, which may be null.
        OnAdOpened(this, zone);

        Advertisement.Show(zone, new ShowOptions {resultCallback = (result => OnAdClosed(this, result.ToString()))});
    }
}
