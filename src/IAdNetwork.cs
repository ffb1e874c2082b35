/*
 * Contract for an ad provider: initialize, load and show ads per optional zone, and raise events
 * on readiness, timeout, open and close.
 */
using System;

public interface IAdNetwork
{
    event Action<IAdNetwork> OnAdReady;
    event Action<IAdNetwork> OnAdTimedOut;
    event Action<IAdNetwork, string> OnAdOpened;
    event Action<IAdNetwork, string> OnAdClosed;

    float timeout { get; set; }

    bool Initialize(params object[] parms);

    void SetTimeout(float timeout);

    bool IsSupported();

    bool IsReady(string zone = null);

    void LoadAd();

    void ShowAd(string zone = null);
}
