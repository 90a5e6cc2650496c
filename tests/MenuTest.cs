/*
 * Drives the menu through player-style commands and through direct calls to the scene's UI, Ads
 * and PopUps objects, then checks panels, saved PlayerPrefs, printed platform calls and object
 * placement. MenuGameTest adds name lookup and raw frame stepping. Four test classes build on it:
 * skins and play statistics, menu buttons and popups, screen-size layout, and the notification and
 * input helpers. Tests that need stored values usually set PlayerPrefs and then Relaunch, so the
 * game reads those values while it starts. Waits advance game time before the checks that follow
 * them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Finds scene objects by name (inactive ones too) and runs frames even after the game asked to quit.</summary>
public abstract class MenuGameTest : GameTest
{
    /// <summary>
    /// Searches the given object's subtree, or else every root's subtree, inactive children
    /// included. It takes the first Transform with exactly that name; First throws when none
    /// matches, and among duplicate names the first one found wins.
    /// </summary>
    protected static GameObject Find(string name, GameObject under = null) =>
        (under != null ? new[] { under } : UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.transform.parent == null))
        .SelectMany(g => g.GetComponentsInChildren<Transform>(true)).First(t => t.name == name).gameObject;

    /// <summary>
    /// Runs 60 frames per second asked, calling EngineHost.Frame itself rather than a wait command:
    /// Frames(1) runs 60 frames and Frames(0.5) runs 30.
    /// </summary>
    protected static void Frames(float seconds)
    {
        for (int i = 0; i < seconds * 60; i++) EngineHost.Frame();
    }

    protected SkinData Skin(int id) => Scene.Skins.skins[id];
}

public class MenuSkinTest : MenuGameTest
{
    /// <summary>
    /// Ten plays, with skin 2 open and marked new. The locked skin 1 shows half its face: its
    /// challenge needs 20 plays, and 10/20 is 0.5, as the popup later confirms.
    /// </summary>
    [Fact]
    public void SkinsPanel_ShowsCellsAppliesOpenSkinAndOpensLockedPopup()
    {
        PlayerPrefs.SetInt("TimesPlayed", 10);
        PlayerPrefs.SetInt("Skin_2", 1);
        PlayerPrefs.SetInt("Skin_2_new", 1);
        Relaunch();
        Do("press SkinsBtn");
        Do("wait 1");
        Assert.True(Scene.Panels["skins"].activeSelf);
        Assert.Equal(0.5f, Find("SkinFace", Find("SkinCell1")).GetComponent<Image>().fillAmount);
        var newBadge = Find("New", Find("SkinCell2"));
        Assert.True(newBadge.activeSelf);

        // Pressing an open skin clears its New badge, saves it as SelectedSkin and puts its sprite
        // on the hexagon at once, with no wait.
        Do("press SkinCell2");
        Assert.False(newBadge.activeSelf);
        Assert.Equal(2, PlayerPrefs.GetInt("SelectedSkin"));
        Assert.Same(Skin(2).sprite, Scene.Hexagon.GetComponent<SpriteRenderer>().sprite);

        // A locked skin opens the popup instead, showing the challenge, the play progress and
        // three videos still to watch.
        Do("press SkinCell1");
        Do("wait 1");
        Assert.True(Scene.Panels["popup"].activeInHierarchy);
        Assert.Equal("玩20次", Find("ChallengeText").GetComponent<Text>().text);
        Assert.Equal("10/20", Find("ProgressText").GetComponent<Text>().text);
        Assert.Equal("3", Find("VideosLeft").GetComponent<Text>().text);
        Do("press ClosePopupBtn");
        Do("press CloseSkinsBtn");
        Do("wait 1");
        Assert.False(Scene.Panels["popup"].activeSelf);
        Assert.False(Scene.Panels["skins"].activeSelf);

        // The chosen skin carries into play: the first destroyable block's shared material and the
        // bottom wave take skin 2's colours.
        Do("press PlayButton");
        Do("wait 1");
        var block = Tagged("Destroyable")[0].GetComponent<SpriteRenderer>();
        Assert.Equal(Skin(2).towerTopColor, block.sharedMaterial.GetColor("_TopGradColor"));
        var wave = Find("BottomWave").GetComponent<SpriteRenderer>().color;
        // Only r, g and b are compared, so the wave's alpha is left out of the check.
        Assert.Equal((Skin(2).waveColor.r, Skin(2).waveColor.g, Skin(2).waveColor.b), (wave.r, wave.g, wave.b));
    }

    /// <summary>
    /// Three rewarded videos unlock a skin. Two arrive through the video command and count
    /// VideosLeft down from 3; the third arrives through MoPub.
    /// </summary>
    [Fact]
    public void WatchedVideos_CountDownAndUnlockTheSkin_AlsoThroughMoPub()
    {
        Do("press SkinsBtn");
        Do("wait 1");
        Do("press SkinCell1");
        Do("wait 1");
        Do("press WatchVideoBtn");
        Assert.True(Printed("[Android] ShowVideo(1)"));
        var left = Find("VideosLeft").GetComponent<Text>();
        Do("video");
        Assert.Equal("2", left.text);
        Do("video");
        Assert.Equal("1", left.text);
        Assert.Equal(0, PlayerPrefs.GetInt("Skin_1"));

        Scene.Ads.ShowRewardedVideoAd(1);
        Scene.Ads.ShowRewardedVideoAd(1); // before the next video has loaded: nothing to show
        Do("wait 1");
        // Only one show reaches MoPub. After the wait, the third reward unlocks skin 1, closes the
        // popup and fills its face.
        Assert.Equal(1, CountPrinted("[MoPub] ShowRewardedVideo"));
        Assert.Equal(1, PlayerPrefs.GetInt("Skin_1"));
        Assert.False(Scene.Panels["popup"].activeSelf);
        Assert.Equal(1f, Find("SkinFace", Find("SkinCell1")).GetComponent<Image>().fillAmount);
    }

    /// <summary>
    /// Stored state: last played 25 hours ago, a streak of 2, seven skins counted and 19 plays.
    /// Three skins open at start, and a twentieth play opens skin 1.
    /// </summary>
    [Fact]
    public void Statistics_UnlockSkinsAtLaunchAndGameOver_WithQueuedMiniPopupsBadgesDotAndReview()
    {
        PlayerPrefs.SetString("LastDayPlayed", DateTime.Now.AddHours(-25).ToString());
        PlayerPrefs.SetInt("NumberOfDaysPlayedInARow", 2);
        PlayerPrefs.SetInt("SkinsUnlocked", 7);
        PlayerPrefs.SetInt("TimesPlayed", 19);
        Relaunch();
        Do("wait 0.5");
        // Skin 9 (five skins unlocked) opens while SkinManager awakes, before the day-based 4 and 5.
        var mini = Find("MiniPopupSkinImage").GetComponent<Image>();
        Assert.Same(Skin(9).previewSprite, mini.sprite);
        Assert.Equal(0f, ((RectTransform)Find("MiniPopup").transform).anchoredPosition.x, 1);
        // Queued mini popups follow each other 2.5 seconds apart, in unlock order: 9, then 4, then
        // 5.
        Do("wait 2.5");
        Assert.Same(Skin(4).previewSprite, mini.sprite);
        Do("wait 2.5");
        Assert.Same(Skin(5).previewSprite, mini.sprite);
        Assert.Equal((1, 1, 1), (PlayerPrefs.GetInt("Skin_9"), PlayerPrefs.GetInt("Skin_4"), PlayerPrefs.GetInt("Skin_5")));
        Assert.True(new[] { 9, 4, 5 }.All(i => Find("New", Find("SkinCell" + i)).activeSelf));
        Assert.True(Find("NewSkinDot").activeSelf);
        // Each unlock fires OnSkinUnlocked once and adds one to SkinsUnlocked, so 7 + 3 = 10. The
        // review request comes once, not once per skin.
        Assert.Equal(3, CountPrinted("UIManager_OnSkinUnlocked"));
        Assert.Equal(10, PlayerPrefs.GetInt("SkinsUnlocked"));
        Assert.Equal(1, CountPrinted("[iOSReviewRequest] Request"));

        StartPlaying();
        float deadZoneY = Find("DeadZone").transform.position.y;
        // The height is written with the invariant culture, so it carries a dot whatever the
        // machine's locale.
        Do("move 0 " + deadZoneY.ToString(CultureInfo.InvariantCulture));
        Do("wait 0.5");
        // Game over counts the play, 19 + 1 = 20. That meets skin 1's 20-play challenge and opens
        // it with a New badge.
        Assert.Equal(20, PlayerPrefs.GetInt("TimesPlayed"));
        Assert.Equal(1, PlayerPrefs.GetInt("Skin_1"));
        Assert.True(Find("New", Find("SkinCell1")).activeSelf);
    }

    [Fact]
    public void Days_CountedOncePerDayAtLaunch_StreakKeptWithin48Hours()
    {
        PlayerPrefs.SetString("LastDayPlayed", DateTime.Now.AddHours(-25).ToString());
        Relaunch();
        Assert.Equal(2, PlayerPrefs.GetInt("NumberOfDaysPlayedInARow"));
        Assert.Equal(2, PlayerPrefs.GetInt("N_thDayPlayed"));

        PlayerPrefs.SetString("LastDayPlayed", DateTime.Now.AddHours(-1).ToString());
        Relaunch();
        Assert.Equal(2, PlayerPrefs.GetInt("NumberOfDaysPlayedInARow"));
        Assert.Equal(2, PlayerPrefs.GetInt("N_thDayPlayed"));

        PlayerPrefs.SetString("LastDayPlayed", DateTime.Now.AddHours(-50).ToString());
        Relaunch();
        Assert.Equal(1, PlayerPrefs.GetInt("NumberOfDaysPlayedInARow"));
        Assert.Equal(3, PlayerPrefs.GetInt("N_thDayPlayed"));
    }
}

public class MenuButtonTest : MenuGameTest
{
    /// <summary>
    /// Opening settings moves MusicBtn under ForegroundWrapper, 200 units above the bundle. The
    /// fader then covers SettingsBtn, and Do replies with what a press landed on instead.
    /// </summary>
    [Fact]
    public void Settings_FanOutTogglesSavedAndApplied_BackgroundCloses()
    {
        Do("press SettingsBtn");
        Do("wait 1");
        var music = (RectTransform)Find("MusicBtn").transform;
        Assert.Equal("ForegroundWrapper", music.parent.name);
        Assert.Equal(200f, music.position.y - Find("SettingsBundle").transform.position.y, 1);
        Assert.True(Scene.Panels["settings"].activeSelf);
        Assert.Equal("SettingsBtn is covered by BackgroundFader", Do("press SettingsBtn"));

        Do("press AudioBtn");
        Do("press MusicBtn");
        Do("press VibrationBtn");
        // GetInt's default of 1 reads an unset key as on, so 0 proves each toggle was saved as
        // off.
        Assert.Equal((0, 0, 0), (PlayerPrefs.GetInt("AudioOn", 1), PlayerPrefs.GetInt("MusicOn", 1), PlayerPrefs.GetInt("VibrationOn", 1)));
        Assert.Equal(0f, AudioListener.volume);
        Assert.False(Find("Soundtrack").GetComponent<AudioSource>().enabled);
        Assert.False(Scene.Hexagon.isVibrationOn);
        Assert.Equal("MusicOff", music.GetComponent<Image>().sprite.name);

        // The fader closes the fan and returns the button under SettingsBundle. A later AudioBtn
        // press leaves AudioOn at 0.
        Do("press BackgroundFader");
        Do("wait 1");
        Assert.Equal("SettingsBundle", music.parent.name);
        Assert.False(Scene.Panels["settings"].activeSelf);
        Do("press AudioBtn");
        Assert.Equal(0, PlayerPrefs.GetInt("AudioOn", 1));
    }

    /// <summary>
    /// The fan is opened by a direct call with the bundle's transform; Twitter ends 350 units above
    /// it and Instagram 150.
    /// </summary>
    [Fact]
    public void Social_FansUpOpensAppThenWebUnlessLeft_ShareSendsBest()
    {
        PlayerPrefs.SetInt("HighScore", 42);
        Relaunch();
        Scene.UI.OnSocialButton(Find("SocialBundle").transform);
        Do("wait 1");
        var twitter = (RectTransform)Find("twitter_btn").transform;
        Assert.Equal("ForegroundWrapper", twitter.parent.name);
        float bundleY = Find("SocialBundle").transform.position.y;
        Assert.Equal(350f, twitter.position.y - bundleY, 1);
        Assert.Equal(150f, Find("instagram_btn").transform.position.y - bundleY, 1);

        Scene.UI.OnTwitterButton();
        // Twitter tries the app URL, then also opens the web page after about a second. The pause
        // command before Facebook's wait keeps its web page from opening.
        Do("wait 1.1");
        Assert.True(Printed("[OpenURL] twitter://user?user_id="));
        Assert.True(Printed("[OpenURL] https://twitter.com/"));
        Scene.UI.OnFacebookButton();
        Do("pause");
        Do("wait 1.1");
        Assert.True(Printed("[OpenURL] fb://page/"));
        Assert.False(Printed("[OpenURL] https://facebook.com/"));
        Scene.UI.OnShareScoreButton();
        // The share link percent-encodes its text, %21 for ! and %20 for each space, and carries
        // the best score 42.
        Assert.True(Printed("[OpenURL] twitter://post?text=OMG%21%20I%20scored%2042%20points"));

        Do("press BackgroundFader");
        Do("wait 1");
        Assert.Equal("SocialBundle", twitter.parent.name);
    }

    [Fact]
    public void Leaderboard_SignedOutSignsInAgain_SignedInShowsBoard()
    {
        PlayerPrefs.SetInt("HighScore", 42);
        // Rebuilds the scene by hand instead of calling Relaunch, so RefuseSignIn is already set
        // when the scene signs in on start, and one refusal is printed.
        EngineHost.Reset();
        NotificationManager.ClearEvents();
        PlayGamesPlatform.RefuseSignIn = true;
        Scene = Scene.Build();
        EngineHost.Frame();
        Assert.Equal(1, CountPrinted("[PlayGames] Authenticate refused"));

        // While signed out, ShowLeaderboard asks for sign-in again and shows no board. Once
        // sign-in is allowed, the first call reports the best score and the second shows the
        // board.
        Scene.UI.ShowLeaderboard();
        Assert.Equal(2, CountPrinted("[PlayGames] Authenticate refused"));
        Assert.False(Printed("[PlayGames] Leaderboard"));

        PlayGamesPlatform.RefuseSignIn = false;
        Scene.UI.ShowLeaderboard();
        Assert.True(Printed("[PlayGames] ReportScore 42"));
        Scene.UI.ShowLeaderboard();
        Assert.True(Printed("[PlayGames] Leaderboard YOUR_LEADERBOARD_ID: best 42"));
    }

    /// <summary>
    /// Whether each star's Fill child is active, from Star1 to Star5 in order.
    /// </summary>
    private bool[] StarFills() => Enumerable.Range(1, 5).Select(i => Find("Fill", Find("Star" + i)).activeSelf).ToArray();

    /// <summary>
    /// A star fills itself and every star before it. OK with three stars opens nothing; with five
    /// it opens the Play Store page. Back then closes the panel within 60 frames.
    /// </summary>
    [Fact]
    public void RateUs_StarsFollowPointer_OnlyFiveStarsOpenStore_BackCloses()
    {
        Scene.UI.OnRateUsButton();
        Do("wait 1");
        Assert.True(Scene.Panels["rateus"].activeInHierarchy);
        Do("press Star3");
        Assert.Equal(new[] { true, true, true, false, false }, StarFills());
        Do("press RateOkBtn");
        Assert.False(Printed("[OpenURL]"));
        Do("press Star5");
        Assert.Equal(new[] { true, true, true, true, true }, StarFills());
        Do("press RateOkBtn");
        Assert.True(Printed("[OpenURL] https://play.google.com/store/"));

        Do("back");
        Frames(1);
        Assert.False(Scene.Panels["rateus"].activeSelf);
    }

    /// <summary>
    /// After the rate-us popup is closed by its button, back closes only the skin popup.
    /// HideRateUsPopUp is still printed once, from the earlier close.
    /// </summary>
    [Fact]
    public void BackKey_AfterRatePopupClosed_ClosesOnlyTheSkinPopup()
    {
        Scene.UI.OnRateUsButton();
        Do("wait 1");
        Do("press CloseRateBtn");
        Do("wait 1");
        Assert.False(Scene.Panels["rateus"].activeSelf);
        Do("press SkinsBtn");
        Do("wait 1");
        Do("press SkinCell1");
        Do("wait 1");
        Assert.True(Scene.Panels["popup"].activeInHierarchy);

        Do("back");
        Frames(1);
        Assert.False(Scene.Panels["popup"].activeSelf);
        Assert.False(Scene.Panels["rateus"].activeSelf);
        Assert.True(Scene.Panels["skins"].activeSelf);
        Assert.Equal(1, CountPrinted("PopUpManager_HideRateUsPopUp"));
    }

    /// <summary>
    /// The buy press starts and stops the activity indicator without enabling no-ads. A completed
    /// purchase hides the banner and saves NoAdsEnabled; after a relaunch no banner is created and
    /// the camera keeps full height.
    /// </summary>
    [Fact]
    public void NoAds_PopupBuyFailsStopsIndicator_CompletedPurchaseHidesBannerForGood()
    {
        Do("wait 0.5");
        Scene.PopUps.ShowNoAdsPopUp();
        Do("wait 1");
        Assert.True(Scene.Panels["noads"].activeInHierarchy);
        Do("press BuyBtn");
        Assert.True(Printed("[Handheld] StartActivityIndicator"));
        Assert.True(Printed("[Handheld] StopActivityIndicator"));
        Assert.Equal(0, PlayerPrefs.GetInt("NoAdsEnabled"));
        Do("press CloseNoAdsBtn");
        Do("wait 1");
        Assert.False(Scene.Panels["noads"].activeSelf);

        Scene.Ads.OnNoAdsPurchaseCompleted();
        Assert.True(Printed("[MoPub] ShowBanner test-banner False"));
        Assert.Equal(1, PlayerPrefs.GetInt("NoAdsEnabled"));
        Relaunch();
        Do("wait 1");
        Assert.False(Printed("[MoPub] CreateBanner"));
        Assert.Equal(1f, Scene.Camera.rect.height);
    }

    /// <summary>
    /// Back on the menu asks to quit and prints it; after a relaunch, the quit dialog's Yes asks
    /// again.
    /// </summary>
    [Fact]
    public void Quit_BackKeyQuits_QuitDialogYesQuits()
    {
        Do("back");
        Assert.True(EngineHost.QuitRequested);
        Assert.True(Printed("[Quit]"));
        Relaunch();
        Scene.UI.OnCloseAppDialogYes();
        Assert.True(EngineHost.QuitRequested);
    }

    /// <summary>
    /// Pressing scales the button to 0.9 within 0.2 seconds and plays one click; releasing brings
    /// it back to 1. The 3 is the number of decimal places compared.
    /// </summary>
    [Fact]
    public void ButtonPress_ScalesDownAndClicks_ReleaseScalesBack()
    {
        var button = (RectTransform)Find("SkinsBtn").transform;
        Scene.UI.OnButtonDown(button);
        Do("wait 0.2");
        Assert.Equal(0.9f, button.localScale.x, 3);
        Assert.Equal(1, CountPrinted("[Audio] click 1"));
        Scene.UI.OnPointerUp(button);
        Do("wait 0.2");
        Assert.Equal(1f, button.localScale.x, 3);
    }
}

public class MenuScreenTest : MenuGameTest
{
    [Fact]
    public void Banner_ShrinksCameraRect_PerfectIndicatorFollowsTheView()
    {
        // The banner takes the bottom 8.8% of the view. RightPart sits at the visible half-width,
        // orthographic size 8 times width over visible height: 8 × 1080 / (1920 × 0.912) ≈ 4.934.
        // LeftPart mirrors it.
        Do("wait 0.1");
        Assert.Equal(new Rect(0, 0.088f, 1, 0.912f), Scene.Camera.rect);
        var right = Find("RightPart").transform;
        Assert.Equal(8f * 1080 / (1920 * 0.912f), right.localPosition.x, 3);
        Assert.Equal(-right.localPosition.x, Find("LeftPart").transform.localPosition.x, 3);

        Scene.Ads.OnNoAdsPurchaseCompleted();
        Assert.Equal(1f, Scene.Camera.rect.height);
        // Without the banner the full height counts again: 8 × 1080 / 1920 = 4.5.
        Assert.Equal(4.5f, right.localPosition.x, 3);
    }

    /// <summary>
    /// The tall layout follows the size passed to Relaunch. The default 1080 × 1920 keeps size 8;
    /// 1125 × 2436 sets isiPhoneX and moves the camera, waves, grid cells, releaser, light and dead
    /// zone.
    /// </summary>
    [Fact]
    public void TallScreen_RearrangesCameraWavesGridReleaserAndDeadZone()
    {
        Assert.False(IPhoneXOptimizations.isiPhoneX);
        Assert.Equal(8f, Scene.Camera.orthographicSize);
        Relaunch(1125, 2436);
        Assert.True(IPhoneXOptimizations.isiPhoneX);
        Assert.Equal(9f, Scene.Camera.orthographicSize);
        Assert.Equal(-8f, Find("BottomWaves").transform.localPosition.y);
        Assert.Equal(8f, Find("TopWaves").transform.localPosition.y);
        Assert.Equal(new Vector2(200, 200), Find("SkinScroller").GetComponent<GridLayoutGroup>().cellSize);
        Assert.Equal(1.2f, Find("PortalReleaser").transform.localScale.y);
        Assert.Equal(-1.1f, Find("PortalLight").transform.localPosition.y, 3);
        Assert.Equal(-9f, Find("DeadZone").transform.localPosition.y);
    }
}

public class MenuEventInputTest : MenuGameTest
{
    private class Probe : MonoBehaviour
    {
        public readonly List<object> Got = new List<object>();
        /// <summary>
        /// Private and called nowhere here, so values reach Got only when an OnPing event is fired
        /// to this object.
        /// </summary>
        private void OnPing(int value) => Got.Add(value);
        public bool Pointer;
        public TouchPhase Phase;
        public Vector2 Normalized;
        private void Update()
        {
            Pointer = JalroTra.ANInput.GetPointer;
            Phase = JalroTra.ANInput.PointerPhase;
            // Normalized changes only while the pointer is down, so it keeps the last pressed
            // position.
            if (Pointer) Normalized = JalroTra.ANInput.NormalizedPointerPos;
        }
    }

    /// <summary>
    /// A second Subscribe of the same pair adds no second call, so 5 is recorded once. After
    /// Unsubscribe or RemoveEvent nothing more arrives, and firing a removed event prints that it
    /// cannot.
    /// </summary>
    [Fact]
    public void Notifications_SubscribeOnceFireUnsubscribeRemoveClear()
    {
        var listener = new GameObject("Listener").AddComponent<Probe>();
        NotificationManager.Subscribe(listener, "OnPing");
        NotificationManager.Subscribe(listener, "OnPing");
        NotificationManager.FireEvent("OnPing", 5);
        Assert.Equal(new object[] { 5 }, listener.Got);

        NotificationManager.Unsubscribe(listener, "OnPing");
        NotificationManager.FireEvent("OnPing", 6);
        Assert.Single(listener.Got);

        NotificationManager.Subscribe(listener, "OnPing");
        NotificationManager.RemoveEvent("OnPing");
        NotificationManager.FireEvent("OnPing", 7);
        Assert.Single(listener.Got);
        Assert.True(Printed("Unable to fire OnPing event"));

        // ClearEvents also drops the game's own subscriptions: OnSkinUnlocked reaches no listener,
        // and the new-skin dot stays off.
        NotificationManager.ClearEvents();
        NotificationManager.FireEvent("OnSkinUnlocked", 3);
        Assert.True(Printed("Unable to fire OnSkinUnlocked event"));
        Assert.False(Find("NewSkinDot").activeSelf);
    }

    /// <summary>
    /// Both coordinates of the first touch are divided by the screen width: 540 / 1080 = 0.5 and
    /// 960 / 1080 ≈ 0.889. A frame with no touch reports no pointer and the Canceled phase.
    /// </summary>
    [Fact]
    public void ANInput_ReadsPointerFromTheFirstTouch()
    {
        var probe = new GameObject("Probe").AddComponent<Probe>();
        EngineHost.Touch(new Vector2(540, 960), TouchPhase.Moved);
        EngineHost.Frame();
        Assert.True(probe.Pointer);
        Assert.Equal(TouchPhase.Moved, probe.Phase);
        Assert.Equal(new Vector2(0.5f, 960f / 1080), probe.Normalized);

        EngineHost.Frame();
        Assert.False(probe.Pointer);
        Assert.Equal(TouchPhase.Canceled, probe.Phase);
    }
}
