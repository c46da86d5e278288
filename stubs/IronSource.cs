// Stands in for the ironSource ads SDK (global namespace): there is never an ad, an interstitial or an offerwall to show.
using System;
using System.Collections.Generic;

public class IronSourceError
{
    private readonly string description;

    public IronSourceError(string description) { this.description = description; }

    public override string ToString() => description;
}

public class IronSourcePlacement
{
}

public static class IronSourceEvents
{
    public static event Action<IronSourcePlacement> onRewardedVideoAdRewardedEvent;
    public static event Action<IronSourceError> onRewardedVideoAdShowFailedEvent;
    public static event Action onInterstitialAdClosedEvent;
    public static event Action<IronSourceError> onInterstitialAdShowFailedEvent;
    public static event Action onOfferwallClosedEvent;
    public static event Action<IronSourceError> onOfferwallShowFailedEvent;
    public static event Action<Dictionary<string, object>> onOfferwallAdCreditedEvent;

    internal static void RewardedVideoShowFailed(IronSourceError e) => onRewardedVideoAdShowFailedEvent?.Invoke(e);
    internal static void InterstitialShowFailed(IronSourceError e) => onInterstitialAdShowFailedEvent?.Invoke(e);
    internal static void OfferwallShowFailed(IronSourceError e) => onOfferwallShowFailedEvent?.Invoke(e);
}

public class IronSourceConfig
{
    public static IronSourceConfig Instance { get; } = new IronSourceConfig();

    public void setClientSideCallbacks(bool status) { }
}

public class IronSource
{
    public static IronSource Agent { get; } = new IronSource();

    private static IronSourceError NoAd(string kind) => new IronSourceError("No " + kind + " to show");

    /// <summary>
    /// Only logs here; the SDK starts up with the app key.
    /// </summary>
    public void init(string appKey) => UnityEngine.Debug.Log("Ads: init");
    public void onApplicationPause(bool isPaused) { }
    /// <summary>
    /// Never true in this stub, so no ad is available, and each show method below raises its failed
    /// event at once instead of showing one.
    /// </summary>
    public bool isRewardedVideoAvailable() => false;
    public void showRewardedVideo() => IronSourceEvents.RewardedVideoShowFailed(NoAd("rewarded video"));
    public bool isInterstitialReady() => false;
    public void loadInterstitial() { }
    public void showInterstitial() => IronSourceEvents.InterstitialShowFailed(NoAd("interstitial"));
    public bool isOfferwallAvailable() => false;
    public void showOfferwall() => IronSourceEvents.OfferwallShowFailed(NoAd("offerwall"));
    public void getOfferwallCredits() { }
}
