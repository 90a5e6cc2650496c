/// <summary>
/// The MoPub part of AdsManager: registers the ad callbacks and starts the SDK.
/// </summary>
public partial class AdsManager
{
    private void InitMoPub()
    {
        MoPubManager.OnSdkInitializedEvent += OnSdkInitialized;
        MoPubManager.OnInterstitialLoadedEvent += OnInterstitialLoaded;
        MoPubManager.OnInterstitialDismissedEvent += OnInterstitialDismissed;
        MoPubManager.OnRewardedVideoLoadedEvent += OnRewardedVideoLoaded;
        MoPubManager.OnRewardedVideoShownEvent += OnRewardedVideoShown;
        MoPubManager.OnRewardedVideoReceivedRewardEvent += OnRewardedVideoReceivedReward;

        MoPubAndroid.InitializeSdk(BannerAdUnit, mopubLogLevel);
    }
}
