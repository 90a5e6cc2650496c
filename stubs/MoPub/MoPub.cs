// Stand-in for the MoPub ad SDK (ad service, plain stand-in): ads are printed, and every answer comes on a later frame as the native SDK's do.
using System;
using UnityEngine;

public class MoPubBase
{
    public enum LogLevel { Debug, Info, None }
    public enum AdPosition { TopCenter, Centered, BottomCenter }
}

public static class MoPubManager
{
    public static event Action<string> OnSdkInitializedEvent;
    public static event Action<string> OnInterstitialLoadedEvent;
    public static event Action<string> OnInterstitialDismissedEvent;
    public static event Action<string> OnRewardedVideoLoadedEvent;
    public static event Action<string> OnRewardedVideoShownEvent;
    public static event Action<string, string, float> OnRewardedVideoReceivedRewardEvent;
    public static event Action OnConsentDialogLoadedEvent;

    internal static void SdkInitialized(string adUnit) => OnSdkInitializedEvent?.Invoke(adUnit);
    internal static void InterstitialLoaded(string adUnit) => OnInterstitialLoadedEvent?.Invoke(adUnit);
    internal static void InterstitialDismissed(string adUnit) => OnInterstitialDismissedEvent?.Invoke(adUnit);
    internal static void RewardedVideoLoaded(string adUnit) => OnRewardedVideoLoadedEvent?.Invoke(adUnit);
    internal static void RewardedVideoShown(string adUnit) => OnRewardedVideoShownEvent?.Invoke(adUnit);
    /// <summary>
    /// The reward label and amount are fixed at "reward" and 1 here, whereas the real SDK passes
    /// those set up for the ad unit.
    /// </summary>
    internal static void RewardedVideoReward(string adUnit) => OnRewardedVideoReceivedRewardEvent?.Invoke(adUnit, "reward", 1f);
    internal static void ConsentDialogLoaded() => OnConsentDialogLoadedEvent?.Invoke();

    /// <summary>Forgets every subscriber, when the host resets.</summary>
    internal static void Clear()
    {
        OnSdkInitializedEvent = null; OnInterstitialLoadedEvent = null; OnInterstitialDismissedEvent = null;
        OnRewardedVideoLoadedEvent = null; OnRewardedVideoShownEvent = null; OnRewardedVideoReceivedRewardEvent = null;
        OnConsentDialogLoadedEvent = null;
    }
}

public class MoPubAndroid : MoPubBase
{
    private static void Print(string line) => Debug.Log("[MoPub] " + line);

    public static void InitializeSdk(string adUnitId, LogLevel logLevel)
    {
        Print($"InitializeSdk {adUnitId} {logLevel}");
        EngineHost.Later(() => MoPubManager.SdkInitialized(adUnitId));
    }

    public static void LoadConsentDialog() => EngineHost.Later(MoPubManager.ConsentDialogLoaded);
    public static void ShowConsentDialog() => Print("ShowConsentDialog");

    public static void CreateBanner(string adUnitId, AdPosition position) => Print($"CreateBanner {adUnitId} {position}");
    public static void ShowBanner(string adUnitId, bool shouldShow) => Print($"ShowBanner {adUnitId} {shouldShow}");
    public static void DestroyBanner(string adUnitId) => Print($"DestroyBanner {adUnitId}");

    /// <summary>
    /// Every request loads on the next frame and the keywords are ignored. This stub has no failure
    /// event, while MoPub can report a load that failed.
    /// </summary>
    public static void RequestInterstitialAd(string adUnitId, string keywords, string userDataKeywords) =>
        EngineHost.Later(() => MoPubManager.InterstitialLoaded(adUnitId));

    public static void ShowInterstitialAd(string adUnitId)
    {
        Print($"ShowInterstitialAd {adUnitId}");
        EngineHost.Later(() => MoPubManager.InterstitialDismissed(adUnitId));
    }

    public static void RequestRewardedVideo(string adUnitId, object mediationSettings, string keywords, string userDataKeywords,
        double latitude, double longitude, string customerId) =>
        EngineHost.Later(() => MoPubManager.RewardedVideoLoaded(adUnitId));

    /// <summary>Shown, then watched to the end: the reward follows.</summary>
    public static void ShowRewardedVideo(string adUnitId, string customData)
    {
        Print($"ShowRewardedVideo {adUnitId}");
        EngineHost.Later(() =>
        {
            MoPubManager.RewardedVideoShown(adUnitId);
            MoPubManager.RewardedVideoReward(adUnitId);
        });
    }
}
