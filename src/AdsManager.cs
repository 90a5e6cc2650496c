/*
 * Shows banner, interstitial and rewarded video ads through the Android ad calls, and turns ads
 * off once the no-ads purchase is made or was saved earlier. Awake subscribes to game-over and
 * level-complete notifications and reads the saved flag, Start calls InitMoPub and arms a
 * countdown, and Update lowers that countdown every frame. OnSdkInitialized creates the banner,
 * shrinks the camera viewport above it, and requests one interstitial and one rewarded video.
 * Interstitials show only when the countdown has run out and one is loaded. Each shown ad clears
 * its loaded flag and requests the next one.
 */
using UnityEngine;

/// <summary>
/// Manages all the ad functions, and the No Ads IAP.
/// </summary>
public partial class AdsManager : MonoBehaviour
{
    [SerializeField] private bool testMode;
    [SerializeField] private MoPubBase.LogLevel mopubLogLevel;
    [SerializeField] private string testBannerAdUnit;
    [SerializeField] private string testInterstitialAdUnit;
    [SerializeField] private string testRewardedAdUnit;
    [SerializeField] private string androidBannerAdUnit;
    [SerializeField] private string androidInterstitialAdUnit;
    [SerializeField] private string androidRewardedAdUnit;
    [SerializeField] private string iosBannerAdUnit;
    [SerializeField] private string iosInterstitialAdUnit;
    [SerializeField] private string iosRewardedAdUnit;
    [SerializeField] private float minTimeIntervalBetweenAds;
    [SerializeField] private SkinManager skinManager;
    [SerializeField] private GameObject noAdsButton;

    /// <summary>
    /// Each unit id comes from the test field when testMode is set and from the Android field
    /// otherwise; every ad call below goes through these three properties.
    /// </summary>
    private string BannerAdUnit { get { return testMode ? testBannerAdUnit : androidBannerAdUnit; } }
    private string InterstitialAdUnit { get { return testMode ? testInterstitialAdUnit : androidInterstitialAdUnit; } }
    private string RewardedAdUnit { get { return testMode ? testRewardedAdUnit : androidRewardedAdUnit; } }

    /// <summary>
    /// Skin id from the last ShowRewardedVideoAd call, -1 until then; the reward callback records
    /// this id.
    /// </summary>
    private int currentRewardSkinId = -1;
    private int gameOverCounter;
    private bool noAdsEnabled;
    /// <summary>
    /// Seconds left before an interstitial may show; it keeps falling below zero in Update, so the
    /// checks use &lt;= 0.
    /// </summary>
    private float adTimer;
    
    /// <summary>
    /// Viewport while the banner is up: the bottom 8.8% of the screen is left to the banner and the
    /// camera fills the remaining 91.2%.
    /// </summary>
    private static readonly Rect cameraRectWithBanner = new Rect(0f, 0.088f, 1f, 0.912f);
    private bool isBannerShown; // Whether banner is shown.
    private bool interstitialLoaded; // Whether interstitial is loaded.
    private bool rewardedVideoLoaded; // Whether rewarded video is loaded.

    void Awake()
    {
        NotificationManager.Subscribe(this, "OnGameOver");
        NotificationManager.Subscribe(this, "OnLevelComplete");
        
        // HideAllAds(false) does not write the stored flag again, and its banner step returns at
        // once because no banner exists yet in Awake.
        if (PlayerPrefs.GetInt("NoAdsEnabled", Labels.ZeroInt) > Labels.ZeroInt || noAdsEnabled) {
            noAdsEnabled = true;
            HideAllAds(false);
        }
    }

    // Use this for initialization
    void Start()
    {
        InitMoPub();
        
        ResetTimer();
    }

    // Update is called once per frame
    void Update()
    {
        adTimer -= Time.deltaTime;
    }

    void OnGameOver()
    {
        // Example: with minTimeIntervalBetweenAds of 30, an interstitial can appear only after 30
        // seconds have passed since Start, the last dismissed interstitial or the last shown
        // rewarded video.
        if (adTimer <= 0) {
            ShowInterstitialAd();
        }
    }

    void OnLevelComplete()
    {
        if (adTimer <= 0) {
            ShowInterstitialAd();
        }
    }

    private void OnSdkInitialized(string adUnitId)
    {
        ShowBannerAd();
        
        ReloadInterstitialAd();
        ReloadRewardedVideoAd();
        
        MoPubAndroid.LoadConsentDialog();
        MoPubManager.OnConsentDialogLoadedEvent += OnConsentDialogLoaded;
    }
    
    private void OnConsentDialogLoaded()
    {
        MoPubAndroid.ShowConsentDialog();
    }
    
    //INTERSTITIAL CALLBACKS
    private void OnInterstitialLoaded(string adUnit)
    {
        interstitialLoaded = true;
    }

    private void OnInterstitialDismissed(string adUnit)
    {
        ResetTimer();
    }
    
    //REWARDED VIDEO CALLBACKS
    private void OnRewardedVideoLoaded(string adUnit)
    {
        rewardedVideoLoaded = true;
    }
    
    private void OnRewardedVideoShown(string adUnit)
    {
        ResetTimer();
    }
    
    private void OnRewardedVideoReceivedReward(string adUnit, string rewardType, float amount)
    {
        NotificationManager.FireEvent("OnRewardedVideoWatched", null);
        
        // Records the skin id stored by ShowRewardedVideoAd, so the reward goes to the item that
        // asked for the video.
        skinManager.RecordVideoAdWatched(currentRewardSkinId);
    }
    
    //PRIVATE METHODS
    private void ShowBannerAd()
    {
        if (noAdsEnabled) return;
        
        MoPubAndroid.CreateBanner(BannerAdUnit, MoPubBase.AdPosition.BottomCenter);
        
        isBannerShown = true;
        RearrangeForBannerAd(true);
    }

    private void HideBannerAd(bool destroy = false)
    {
        // Returns when no banner is up, so the camera rect is not reset and no event fires.
        if (!isBannerShown) return;
        RearrangeForBannerAd(false);

        // Without destroy the banner is only hidden and stays created.
        MoPubAndroid.ShowBanner(BannerAdUnit, false);

        if (destroy)
            MoPubAndroid.DestroyBanner(BannerAdUnit);

        isBannerShown = false;
    }

    private void ShowInterstitialAd()
    {
        if (noAdsEnabled) return;
        
        // If nothing is loaded, nothing is shown and the countdown is not reset, so the next game
        // over or level complete tries again.
        if (interstitialLoaded)
        {
            MoPubAndroid.ShowInterstitialAd(InterstitialAdUnit);

            interstitialLoaded = false;
            
            ReloadInterstitialAd();
        }
    }

    private void ReloadInterstitialAd()
    {
        MoPubAndroid.RequestInterstitialAd(InterstitialAdUnit, string.Empty, string.Empty);
    }

    private void ReloadRewardedVideoAd() {
        MoPubAndroid.RequestRewardedVideo(RewardedAdUnit, null, null, null, 99999d, 99999d, null);
    }

    private void RearrangeForBannerAd(bool bannerShown)
    {
        if (bannerShown)
        {
            Camera.main.rect = cameraRectWithBanner;
        }
        else {
            Camera.main.rect = new Rect(0f, 0f, 1f, 1f);
        }

        // Fired after the rect is set, so listeners read the new viewport.
        NotificationManager.FireEvent("OnCameraRectChanged", null);
    }

    /* PUBLIC METHODS */
    /// <summary>
    /// Displays the rewarded ad video if it is ready
    /// </summary>
    public void ShowRewardedVideoAd(int itemId)
    {   
        // Stored even when no video is loaded, and it replaces any earlier id.
        currentRewardSkinId = itemId;
        
        if (rewardedVideoLoaded)
        {
            MoPubAndroid.ShowRewardedVideo(RewardedAdUnit, null);

            // Cleared before requesting a new video, so a second request cannot show the same one.
            // OnRewardedVideoLoaded sets it again.
            rewardedVideoLoaded = false;
            
            ReloadRewardedVideoAd();
        }
    }

    private void ResetTimer()
    {
        adTimer = minTimeIntervalBetweenAds;
    }

    /* PURCHASING CALLBACKS */

    public void OnNoAdsPurchaseCompleted()
    {
        // Both purchase outcomes stop the activity indicator.
        Handheld.StopActivityIndicator();
        noAdsEnabled = true;

        // Passing true writes NoAdsEnabled, so Awake restores the no-ads state on the next launch.
        HideAllAds(true);
    }

    public void OnNoAdsPurchaseFailed()
    {
        Handheld.StopActivityIndicator();
    }

    private void HideAllAds(bool save)
    {
        if (save)
            PlayerPrefs.SetInt("NoAdsEnabled", Labels.OneInt);

        // The banner is hidden but not destroyed.
        HideBannerAd(false);

        noAdsButton.SetActive(false);
    }
}
