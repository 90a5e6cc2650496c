/*
 * Drives the game's menus and in-game HUD from one Unity component: it reacts to game events
 * subscribed by name in Awake, shows the score and best score, and animates the moves between
 * menu, play, game over and level complete with DOTween. The best score shown is the stored best
 * plus the current run's score. It is saved when a level completes and reported to a Google Play
 * Games leaderboard once sign-in in Start succeeds. Audio, music, vibration and the new-skin dot
 * are kept in PlayerPrefs and restored in Awake. Settings and social buttons fan out of their
 * bundles into a shared foreground wrapper and return on close.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine.Networking;


public class UIManager : MonoBehaviour
{
	/// <summary>
	/// Adds the run's score to the stored best. For example, a stored 120 plus a run score of 30
	/// shows 150. OnLevelComplete saves this sum and then sets score to 0, so the best grows with
	/// each completed level.
	/// </summary>
	private int HighScore => startHighScore + score;
	/// <summary>
	/// Half of the camera's vertical view size in world units. Fade and OnLevelComplete use it as
	/// the portal releaser's local Y during play, and this value plus 2 when it is off play.
	/// </summary>
	float PortalReleaserLocalPosY => Camera.main.orthographicSize;
	



	//==================================================================================================================================
	
    private static readonly string LEADERBOARD_ID = "YOUR_LEADERBOARD_ID";

    /// <summary>
    /// The {0} placeholder receives startHighScore in OnShareScoreButton.
    /// </summary>
    private static readonly string TWITTER_SHARE_TEXT = "twitter://post?text=OMG%21%20I%20scored%20{0}%20points%20in%20%23PortalDrop%21%20%0D%0ACan%20you%20beat%20my%20score%3F%0D%0Ahttps%3A%2F%2Fportaldrop.example";

	/// <summary>
	/// {0} receives the whole percent from OnGameOver. For example, progress 0.734 gives 73.
	/// </summary>
	private static readonly string LEVEL_COMPLETE_TEXT_FORMAT = "{0}% 完成";

	[SerializeField]
	private Transform levelCompleteBreathTransform;
	[SerializeField]
	private HexagonController hexagon;
	[SerializeField]
	private LevelManager levelManager;
	[SerializeField]
	private PopUpManager popupManager;
	[SerializeField]
	private Canvas menuCanvas;

	[Header("UI Panels")]
	[SerializeField]
	private GameObject mainMenuPanel;
	[SerializeField]
	private GameObject gameOverPanel;
	[SerializeField]
	private Canvas gameplayCanvas;
	[SerializeField]
	private CanvasGroup gameplayUI;
	[SerializeField]
	private CanvasGroup skinsPanel;
	[SerializeField]
	private CanvasGroup levelCompletePanel;
	[SerializeField]
	private Image backgroundFader;

	[Header("Score Info")]
	[SerializeField]
	private Text completePercentageText;
	[SerializeField]
	private Text scoreText;
	[SerializeField]
	private Color scoreColor;
	[SerializeField]
	private Color scoreBlinkColor;
	[SerializeField]
	private Text[] highScoreTexts;
	[SerializeField]
	private Slider levelProgressBar;

	/// <summary>
	/// The best score persisted under "HighScore". It changes only through SetHighScore with record
	/// set to true.
	/// </summary>
	private int startHighScore;
	/// <summary>
	/// The latest run score pushed by OnScoreChange. It is reset to 0 after a level is completed.
	/// </summary>
	private int score;

	[Header("Buttons")]
	[SerializeField]
	[Range(0f, 2f)]
	private float buttonPressedScale;
	[SerializeField]
	private Image newSkinDot;

	[Header("Toggle Graphics")]
	[SerializeField]
	private Image audioToggleGraphic;
	[SerializeField]
	private Image vibrationToggleGraphic;
	[SerializeField]
	private Image musicToggleGraphic;
	[SerializeField]
	private Sprite audioOnSprite;
	[SerializeField]
	private Sprite vibrationOnSprite;
	[SerializeField]
	private Sprite musicOnSprite;
	[SerializeField]
	private Sprite audioOffSprite;
	[SerializeField]
	private Sprite vibrationOffSprite;
	[SerializeField]
	private Sprite musicOffSprite;

	[Header("Menu To Play Time Transition")]
	[SerializeField]
	private Color menuColor;
	[SerializeField]
	private Color playTimeColor;
	[SerializeField]
	private SpriteRenderer[] spritesToFadeOnPlay;
	[SerializeField]
	private Transform portalReleaser;
	[SerializeField]
	[Range(0f, 2f)]
	private float fadeDuration;
	[SerializeField]
	private Material towerMaterial;
	[SerializeField]
	private SpriteRenderer[] topWaves;
	[SerializeField]
	private SpriteRenderer[] bottomWaves;
	[SerializeField]
	private CanvasGroup buttonGroup;

	[Header("Audio")]
	[SerializeField]
	private AudioSource soundtrackAudioSource;
	[SerializeField]
	private AudioSource sfxAudioSource;
	[SerializeField]
	private AudioClip clickAudioClip;

	[Header("Bundled Buttons")]
	[SerializeField]
	private float openingRadius;
	[SerializeField]
	[Range(0f, 180f)]
	private float marginAngle;
	[SerializeField]
	private float linearMargin;
	[SerializeField]
	private Transform settingsBundleTransform;
	[SerializeField]
	private Transform socialBundleTransform;
	[SerializeField]
	private Transform foregroundBundleWrapper;
	[SerializeField]
	private RectTransform foregroundCollapseBtn;

	[Header("Native Dialogs")]
	[SerializeField]
	private FantomLib.YesNoDialogController quitGameDialogController;

	/// <summary>
	/// The alpha of the first top wave, captured in InitUI before any fade. Fade restores the top
	/// waves to it when going back to the menu.
	/// </summary>
	private float topWavesAlpha;
	private bool isVibrationOn;
	private bool isAudioOn;
	private bool isMusicOn;
	private bool isSettingsOpen;
	private bool isSocialsOpen;
	private bool isSkinPanelOpen;
	/// <summary>
	/// The running color blink on the score text. It is completed before a new blink starts, so
	/// blinks never stack.
	/// </summary>
	private Tween scoreTween;
	private Tween scoreScaleTween;
	/// <summary>
	/// Set by OnApplicationPause. The social page coroutines read it one second after opening an
	/// app link to decide whether to open the web fallback.
	/// </summary>
	private bool leftApp;
	/// <summary>
	/// True only after a successful sign-in. ShowLeaderboard opens the leaderboard UI only when
	/// this is true, and otherwise retries sign-in.
	/// </summary>
	private bool leaderboardInitialized;

	[SerializeField]
	[Range(0f, 2f)]
	private float scoreBlinkDuration = 0.25f;
	[SerializeField]
	[Range(1f, 2f)]
	private float scoreBlinkScale = 1.2f;
	[SerializeField]
	[Range(0f, 1f)]
	private float buttonPressAnimationDuration = 0.1f;


	private void Awake()
	{

		Debug.Log("UIManager_Awake==============");



		// Each string names a handler method defined in this class. Renaming one of those methods
		// without changing its string here would stop it from being subscribed.
		NotificationManager.Subscribe(this, "OnGameOver");

		NotificationManager.Subscribe(this, "OnScoreChange");

		NotificationManager.Subscribe(this, "OnSkinUnlocked");

		NotificationManager.Subscribe(this, "OnSkinSelected");

		NotificationManager.Subscribe(this, "OnLevelComplete");

		NotificationManager.Subscribe(this, "OnNextButton");

		NotificationManager.Subscribe(this, "OnBlockCollision");

		Input.multiTouchEnabled = false;

		// InitUI runs before the toggle flags are read from PlayerPrefs, so its sprites reflect
		// the defaults. The Toggle calls below correct them.
		InitUI();

		scoreText.color = scoreColor;

		// With no saved key, the best score starts at 0.
		startHighScore = PlayerPrefs.HasKey("HighScore") ? PlayerPrefs.GetInt("HighScore") : 0;

		// Settings saved as 1 or 0 and defaulting to 1, so a first launch has vibration, audio and
		// music on.
		isVibrationOn = PlayerPrefs.GetInt("VibrationOn", 1) > 0;

		hexagon.isVibrationOn = isVibrationOn;

		isAudioOn = PlayerPrefs.GetInt("AudioOn", 1) > 0;

		isMusicOn = PlayerPrefs.GetInt("MusicOn", 1) > 0;

		// Passing false applies the loaded state to the sprites, the listener volume and the
		// soundtrack without flipping or saving it.
		ToggleVibration(false);

		ToggleAudio(false);

		ToggleMusic(false);

		SetHighScore(startHighScore, false);

		// FindObjectsOfType returns only active objects, so only active scene roots are visited.
		// The true argument below still reaches inactive children under them.
		foreach (GameObject go in FindObjectsOfType<GameObject>())
		{
			if (go.transform.parent == null)
			{
				Text[] texts = go.GetComponentsInChildren<Text>(true);

				foreach (Text text in texts)
				{
					Debug.Log(text.text + "-------------------" + text.name);

					// Replaces fixed English labels with fixed Chinese strings by exact text
					// match. A label whose text differs in any character is left unchanged.
					if ("TAP TO PLAY" == text.text) { text.text = "点击开始"; }
					if ("BEST" == text.text) { text.text = "最高分"; }
					if ("COMPLETE" == text.text) { text.text = "完成"; }
					if ("LEVEL" == text.text) { text.text = "关卡"; }
					if ("REPLAY" == text.text) { text.text = "重新开始"; }
					if ("BUY" == text.text) { text.text = "购买"; }
					if ("OK" == text.text) { text.text = "确定"; }
					if ("LEVEL" == text.text) { text.text = "关卡"; }
					if ("NO ADS" == text.text) { text.text = "关闭广告"; }
					if ("Left" == text.text) { text.text = "次"; }
					if ("Level" == text.text) { text.text = "关卡"; }
					if ("S" == text.text) { text.text = "皮肤"; }

					// The "S" label gets a replacement above, and the separate "KINS" text is
					// hidden.
					if ("KINS" == text.text) { text.gameObject.SetActive(false); }
				}
			}
		}
	}
	
	private void Start()
    {
		Debug.Log("UIManager_Start==============");



		// The method is invoked by name: first after 2 seconds, then every 35 seconds. Renaming
		// ShowBannerMethod would break this call.
		InvokeRepeating("ShowBannerMethod", 2f, 35f);

		// Deactivates buttons found by exact GameObject name anywhere under the active roots,
		// including inactive children.
		foreach (GameObject go in FindObjectsOfType<GameObject>())
		{
			if (go.transform.parent == null)
			{
				Transform[] transforms = go.GetComponentsInChildren<Transform>(true);

				foreach (Transform child in transforms)
				{
					Debug.Log("---------*******************----------" + child.name);

					if (child.name == "Social_btn") { child.gameObject.SetActive(false); }

					if (child.name == "LeaderboardBtn") { child.gameObject.SetActive(false); }

					if (child.name == "NoAdsBtn") { child.gameObject.SetActive(false); }

					if (child.name == "instagram_btn") { child.gameObject.SetActive(false); }
					if (child.name == "RateUsBtn") { child.gameObject.SetActive(false); }

					if (child.name == "ShareBtn") { child.gameObject.SetActive(false); }
					if (child.name == "facebook_btn") { child.gameObject.SetActive(false); }
					if (child.name == "twitter_btn") { child.gameObject.SetActive(false); }
				}
			}
		}

		// Starts the releaser 2 units above the camera's half height, the same off-play spot that
		// Fade and OnLevelComplete move it back to.
		portalReleaser.localPosition = 
			new Vector3(portalReleaser.localPosition.x, Camera.main.orthographicSize + 2, portalReleaser.localPosition.z);

		// Create client configuration
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
			.Build();

		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.Activate();

		// The sign-in result arrives asynchronously in ProcessAuthentication.
		Social.localUser.Authenticate(ProcessAuthentication);
    }



	private void Update()
	{
		// On Android the back button maps to Escape, so releasing it quits the app at once.
		if (Input.GetKeyUp(KeyCode.Escape)) { Application.Quit(); }
	}



	/// <summary>
	/// On success, reports the saved best only if it is above the last score the leaderboard
	/// accepted. For example, saved 200 against recorded 150 reports 200, while saved 150 against
	/// recorded 150 sends nothing.
	/// </summary>
	private void ProcessAuthentication(bool success)
    {
		Debug.Log("UIManager_ProcessAuthentication==============");

        if (success)
        {
            Debug.Log("Authenticated, checking achievements");
            leaderboardInitialized = true;
            long localScore = PlayerPrefs.GetInt("HighScore", 0);
            if (PlayerPrefs.GetInt("LeaderboardRecordedScore", 0) < localScore)
            {
                ReportScore(localScore, LEADERBOARD_ID);
            }
        }
        else
        {
            Debug.Log("Failed to authenticate");
            leaderboardInitialized = false;
        }
    }

    /// <summary>
    /// LeaderboardRecordedScore is updated only inside the success callback, so a failed report is
    /// tried again after the next sign-in.
    /// </summary>
    private void ReportScore(long score, string leaderboardID)
    {
		Debug.Log("UIManager_ReportScore==============");

        Debug.Log("Reporting score " + score + " on leaderboard " + leaderboardID);
        Social.ReportScore(score, leaderboardID, (bool success) =>
        {
            Debug.Log(success ? "Reported score successfully" : "Failed to report score");
            if (success)
                PlayerPrefs.SetInt("LeaderboardRecordedScore", (int)score);
        });
    }

    public void ShowLeaderboard()
    {
		Debug.Log("UIManager_ShowLeaderboard==============");

        if (leaderboardInitialized)
        {
            PlayGamesPlatform.Instance.ShowLeaderboardUI(LEADERBOARD_ID);
        }
        else
        {
            Social.localUser.Authenticate(ProcessAuthentication);
        }
    }















    //==================================================================================================================================
    //====================FUNCTIONS=====================================================================================================
    //==================================================================================================================================

	void InitUI()
	{
		Debug.Log("UIManager_InitUI==============");

		mainMenuPanel.SetActive(true);

		gameOverPanel.SetActive(false);

		gameplayCanvas.gameObject.SetActive(false);

		gameplayUI.alpha = 0;

		levelCompletePanel.gameObject.SetActive(false);

		levelCompletePanel.alpha = 0;

		skinsPanel.gameObject.SetActive(false);

		skinsPanel.alpha = 0;

		skinsPanel.blocksRaycasts = false;

		levelCompleteBreathTransform.DOScale(1.25f, 1).SetEase(Ease.InOutSine).SetLoops(-1, LoopType.Yoyo);

		levelCompleteBreathTransform.GetComponent<SpriteRenderer>().DOFade(1, 1).SetLoops(-1, LoopType.Yoyo);

		audioToggleGraphic.sprite = isAudioOn ? audioOnSprite : audioOffSprite;

		vibrationToggleGraphic.sprite = isVibrationOn ? vibrationOnSprite : vibrationOffSprite;

		topWavesAlpha = topWaves[0].color.a;

		SetNewSkinDotActive(PlayerPrefs.GetInt("NewSkinUnlockedDotState", 0) > 0);
	}

    /// <summary>
    /// With record set to false, this only writes the number into every best-score label. With
    /// record set to true, it persists the value, reports it and fires OnNewHighScore.
    /// </summary>
    private void SetHighScore(int score, bool record = false)
	{
		Debug.Log("UIManager_SetHighScore==============");

		// Uses the old startHighScore before it is overwritten below, so the request happens only
		// on the recorded call that first takes the best from under 150 to 150 or more.
		if (record && startHighScore < 150 && score >= 150)
		{
			iOSReviewRequest.Request();
		}

		if (record)
		{
			startHighScore = score;

			PlayerPrefs.SetInt("HighScore", score);

			ReportScore(score, LEADERBOARD_ID);

			NotificationManager.FireEvent("OnNewHighScore");
		}

        // Score text
        for (int i = 0; i < highScoreTexts.Length; i++)
        {
            highScoreTexts[i].text = score.ToString();
        }
	}	

	/// <summary>
	/// Progress is the vertical distance from the hexagon to the tower top divided by twice the
	/// part count. For example, top at y 10, hexagon at y 4 and 6 parts give 6 / 12 = 0.5. The
	/// slider clamps values outside its range.
	/// </summary>
	void OnBlockCollision()
	{
		Debug.Log("UIManager_OnBlockCollision==============");

		levelProgressBar.value = 
			(Mathf.Abs(hexagon.towerTopPosition.y - hexagon.transform.position.y)) / (hexagon.totalTowerPartCount * 2.0f);
	}

	/// <summary>
	/// With restart set to false, this starts play: the tower fades in, the hexagon runs and the
	/// menu fades out. With restart set to true, the tower is hidden, the hexagon gets "ReStart"
	/// and the menu fades back in.
	/// </summary>
	public void Play(bool restart)
	{
		Debug.Log("UIManager_Play==============");

		NotificationManager.FireEvent("OnPlay");

		gameplayCanvas.sortingLayerName = "Default";

		// reset progress bar
		levelProgressBar.value = 0;

		scoreText.color = scoreColor;

		// A negative order draws the gameplay canvas behind other canvases during play. OnGameOver
		// raises it to 100.
		gameplayCanvas.sortingOrder = -100;

		gameplayUI.DOFade(1, 0.5f);

		levelCompletePanel.gameObject.SetActive(false);

		levelCompletePanel.alpha = 0;

		gameOverPanel.SetActive(false);

		if (restart)
		{
            towerMaterial.SetFloat("_Opacity", 0.0f);

            gameplayCanvas.gameObject.SetActive(false);


            hexagon.SendMessage("ReStart");
            
			Fade(false);
		}
		else
		{
			towerMaterial.DOFloat(1, "_Opacity", fadeDuration);
			hexagon.isRunning = true;

			gameplayCanvas.gameObject.SetActive(true);

			hexagon.SendMessage("Play");
			
			Fade(true);
		}
		
	}

    /// <summary>
    /// fadeOut hides the menu buttons and faded sprites, while false brings them back. toPlay
    /// additionally drives the bottom waves, the top waves, the portal releaser and the menu
    /// canvas, so the skin panel calls pass false to leave the play scenery alone.
    /// </summary>
    private void Fade(bool fadeOut, bool toPlay = true)
	{
		Debug.Log("UIManager_Fade==============");

		// Set shader relative camera position
		Shader.SetGlobalFloat("_CenterPosY", Camera.main.transform.position.y + 0.5f);

		if (fadeOut)
		{
            // Taps are blocked as soon as a fade-out starts. They are re-enabled only when a
            // fade-in finishes, so buttons cannot be hit mid-transition.
            buttonGroup.blocksRaycasts = false;
            for (int i = 0; i < spritesToFadeOnPlay.Length; i++)
			{
				spritesToFadeOnPlay[i].DOFade(0, fadeDuration)
					.SetEase(Ease.OutExpo);
			}

			DOTween.To(() => { return buttonGroup.alpha; }, (a) => { buttonGroup.alpha = a; }, 0.0f, fadeDuration)
				.OnComplete(() =>
				{
					mainMenuPanel.SetActive(false);
					// The menu canvas is disabled only on a play fade-out. Other handlers, such as
					// OnNextButton and OnGameOver, enable it again.
					if (toPlay) { menuCanvas.enabled = false; }
				});

			if (toPlay)
			{
				for (int i = 0; i < bottomWaves.Length; i++)
				{
					StartCoroutine(WavesFade(true));
				}

				// Completing any running move first keeps the new move starting from a settled
				// position.
				portalReleaser.DOKill(true);

				portalReleaser.DOLocalMoveY(PortalReleaserLocalPosY, fadeDuration).SetEase(Ease.Linear);

				for (int i = 0; i < topWaves.Length; i++)
				{
					topWaves[i].DOKill(true);
					topWaves[i].DOFade(0, fadeDuration).SetEase(Ease.OutExpo);
				}
			}
		}
		else
		{
			mainMenuPanel.SetActive(true);

			for (int i = 0; i < spritesToFadeOnPlay.Length; i++)
			{
				spritesToFadeOnPlay[i].DOFade(1, fadeDuration).SetEase(Ease.OutExpo);
			}

			DOTween.To(() => { return buttonGroup.alpha; }, (a) => { buttonGroup.alpha = a; }, 1.0f, fadeDuration)
				.OnComplete(() =>
				{
					buttonGroup.blocksRaycasts = true;				
				});

			if (toPlay)
			{
				for (int i = 0; i < bottomWaves.Length; i++)
				{
					StartCoroutine(WavesFade(false));
				}

				portalReleaser.DOKill(true);

				portalReleaser.DOLocalMoveY(PortalReleaserLocalPosY + 2, fadeDuration).SetEase(Ease.Linear);

				for(int i = 0; i < topWaves.Length; i++)
				{
					topWaves[i].DOKill(true);
					topWaves[i].DOFade(topWavesAlpha, fadeDuration).SetEase(Ease.OutExpo);
				}
			}
		}
    }

    /// <summary>
    /// Fades from the HUD to the level-complete panel, records the accumulated best, zeroes the run
    /// score and moves the releaser back above the view.
    /// </summary>
    void OnLevelComplete()
	{
		Debug.Log("UIManager_OnLevelComplete==============");

		levelCompletePanel.gameObject.SetActive(true);

		levelCompletePanel.DOFade(1, 0.5f);

		gameplayUI.DOFade(0, 0.5f);		

		// Save high score
		SetHighScore(HighScore, true);

		// Reset score
		score = 0;

		portalReleaser.DOKill(true);

		portalReleaser.DOLocalMoveY(PortalReleaserLocalPosY + 2, fadeDuration).SetEase(Ease.Linear);
    }

    void OnNextButton()
	{
		Debug.Log("UIManager_OnNextButton==============");

		// Play(true) fades the menu back in but does not re-enable the menu canvas, which a play
		// fade-out disabled. The next line re-enables it.
		Play(true);

        menuCanvas.enabled = true;
	}

	void OnGameOver()
	{
		Debug.Log("UIManager_OnGameOver==============");

		// Calls a Java method on the current Unity Android activity. This works only where that
		// class and method exist.
		using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
		{
			currentActivity.Call("ShowInters");
		}

		scoreText.DOColor(Color.white, 1);

		menuCanvas.enabled = true;

		gameOverPanel.SetActive(true);

		// Moving to the UI layer with order 100 draws the gameplay canvas, including the score,
		// above the game-over panel's surroundings.
		gameplayCanvas.sortingLayerName = "UI";

		completePercentageText.text = 
			string.Format(LEVEL_COMPLETE_TEXT_FORMAT, Mathf.FloorToInt(levelProgressBar.value * 100));

		CanvasGroup gameOverPanelGroup = gameOverPanel.GetComponent<CanvasGroup>();

		gameOverPanelGroup.alpha = 0;

		gameOverPanelGroup.DOFade(1, 0.25f);

		gameplayCanvas.sortingOrder = 100;
	}

	void OnSkinUnlocked()
	{
		Debug.Log("UIManager_OnSkinUnlocked==============");

		SetNewSkinDotActive(true);
	}

	public void OnRateUsButton()
	{
		Debug.Log("UIManager_OnRateUsButton==============");

		popupManager.ShowRateUsPopup();
	}

	/// <summary>
	/// Called with the new run score. It blinks the score text's color and scale, then refreshes
	/// the best-score labels without saving.
	/// </summary>
	void OnScoreChange(int score)
	{
		Debug.Log("UIManager_OnScoreChange==============");

		this.score = score;

		// Kill(true) completes the running blink instead of leaving the color midway.
		if (scoreTween != null) { scoreTween.Kill(true); }

		scoreText.transform.DOKill(true);

		scoreTween =
			DOTween.To(
				() =>
				{
					return scoreText.color;
				},
				(c) =>
				{
					scoreText.color = c;
				},
				scoreBlinkColor,
				scoreBlinkDuration)
			.OnComplete(
				() =>
				{
					// The second half of the blink returns the text to scoreColor over the same
					// duration.
					scoreTween = DOTween.To(
						() =>
						{
							return scoreText.color;
						},
						(c) =>
						{
							scoreText.color = c;
						},
						scoreColor,
						scoreBlinkDuration
					);
				});

		scoreScaleTween = scoreText.transform.DOScale(scoreBlinkScale, scoreBlinkDuration)
			.OnComplete(
				() =>
				{
					scoreText.transform.DOScale(1, scoreBlinkDuration);
				});

		SetHighScore(HighScore);
	}

	/// <summary>
	/// Shared by button clicks (toggle set to true, which flips and saves the value) and Awake
	/// (toggle set to false, which only shows the current state). The hexagon gets its own copy of
	/// the flag.
	/// </summary>
	public void ToggleVibration(bool toggle = true)
	{
		Debug.Log("UIManager_ToggleVibration==============");

		if (toggle)
		{
			isVibrationOn = !isVibrationOn;

			if (isVibrationOn)
			{
				HapticFeedback(JalroTra.Haptic.ImpactFeedback.Heavy, true);
			}

			PlayerPrefs.SetInt("VibrationOn", isVibrationOn ? 1 : 0);

			hexagon.isVibrationOn = isVibrationOn;
		}

		vibrationToggleGraphic.sprite = isVibrationOn ? vibrationOnSprite : vibrationOffSprite;
	}

	public void ToggleAudio(bool toggle = true)
	{
		Debug.Log("UIManager_ToggleAudio==============");

		if (toggle)
		{
			isAudioOn = !isAudioOn;

			PlayerPrefs.SetInt("AudioOn", isAudioOn ? 1 : 0);
		}

		audioToggleGraphic.sprite = isAudioOn ? audioOnSprite : audioOffSprite;

		// Mutes every sound through the global listener, including the soundtrack, regardless of
		// the music flag.
		AudioListener.volume = isAudioOn ? 1 : 0;
	}

	public void ToggleMusic(bool toggle = true)
	{
		Debug.Log("UIManager_ToggleMusic==============");

		if (toggle)
		{
			isMusicOn = !isMusicOn;

			PlayerPrefs.SetInt("MusicOn", isMusicOn ? 1 : 0);
		}

		musicToggleGraphic.sprite = isMusicOn ? musicOnSprite : musicOffSprite;

		// Music is controlled separately by disabling the soundtrack source.
		soundtrackAudioSource.enabled = isMusicOn;
	}

	/// <summary>
	/// Pairs with OnPointerUp: press shrinks the button to buttonPressedScale and plays the click,
	/// and release scales it back to 1.
	/// </summary>
	public void OnButtonDown(RectTransform target)
	{
		Debug.Log("UIManager_OnButtonDown==============" + target.gameObject.name.ToString());

		target.DOScale(buttonPressedScale, buttonPressAnimationDuration);

		sfxAudioSource.PlayOneShot(clickAudioClip);
	}

    public void OnPointerUp(RectTransform target)
	{
		Debug.Log("UIManager_OnPointerUp==============");

		target.DOScale(1, buttonPressAnimationDuration);
	}

	/// <summary>
	/// Fades the menu out without play effects and hides the hexagon. Input reaches the panel only
	/// after its fade-in completes.
	/// </summary>
	public void OnSkinPanelOpen()
	{
		Debug.Log("UIManager_OnSkinPanelOpen==============");

		SetNewSkinDotActive(false);

		Fade(true, false);

		skinsPanel.gameObject.SetActive(true);

		hexagon.gameObject.SetActive(false);

		skinsPanel.DOFade(1, fadeDuration)
			.OnComplete(
				() =>
				{
					skinsPanel.blocksRaycasts = true;
					isSkinPanelOpen = true;
				});
	}
	public void OnSkinPanelClose()
	{
		Debug.Log("UIManager_OnSkinPanelClose==============");

		// The flag is cleared and raycasts are blocked immediately, while the panel is deactivated
		// only after it has faded out.
		isSkinPanelOpen = false;

		Fade(false, false);

		skinsPanel.blocksRaycasts = false;

		hexagon.gameObject.SetActive(true);

		skinsPanel.DOFade(0, fadeDuration)
			.OnComplete(
				() =>
				{
					skinsPanel.gameObject.SetActive(false);
				});
	}

	public void SetNewSkinDotActive(bool state)
	{
		Debug.Log("UIManager_SetNewSkinDotActive==============");

		newSkinDot.gameObject.SetActive(state);

		// Persisted so that InitUI restores the dot on the next launch.
		PlayerPrefs.SetInt("NewSkinUnlockedDotState", state ? 1 : 0);
	}

	void OnSkinSelected(SkinData skin)
	{
		Debug.Log("UIManager_OnSkinSelected==============");

		// Affects only later wave fades, because WavesFade reads playTimeColor when it starts.
		playTimeColor = skin.waveColor;
	}

    public void OnStartNativeLoading()
    {
		Debug.Log("UIManager_OnStartNativeLoading==============");

		Handheld.StartActivityIndicator();
    }



	/// <summary>
	/// Despite the variable names, each frame lerps from targetColor toward currentColor's RGB
	/// while keeping targetColor's alpha. With toPlay set to true, the waves end at playTimeColor's
	/// RGB with menuColor's alpha.
	/// </summary>
	IEnumerator WavesFade(bool toPlay)
	{
		Debug.Log("UIManager_WavesFade==============");

		float t = 0;

		Color currentColor;

		Color targetColor;

		if (toPlay)
		{
			currentColor = playTimeColor;

			targetColor = menuColor;
		}
		else
		{
			currentColor = menuColor;

			targetColor = playTimeColor;
		}

		// With a fadeDuration of 0 the loop is skipped and only the final assignment runs.
		while (t < fadeDuration)
		{
			
			for (int i = 0; i < bottomWaves.Length; i++)
			{
				bottomWaves[i].color = Color.Lerp(targetColor, new Color(currentColor.r, currentColor.g, currentColor.b, targetColor.a), t / fadeDuration);
			}

			t += Time.deltaTime;

			yield return null;
		}

		// The loop exits before t / fadeDuration reaches 1, so the end color is set exactly here.
		for (int i = 0; i < bottomWaves.Length; i++)
		{
			bottomWaves[i].color = new Color(currentColor.r, currentColor.g, currentColor.b, targetColor.a);
		}
	}

    /// <summary>
    /// Moves every child of the bundle into the foreground wrapper and fans the children along an
    /// arc of openingRadius. Each child needs a RectTransform and a CanvasGroup.
    /// </summary>
    public void OnSettingsButton(Transform bundleTransform)
	{
		Debug.Log("UIManager_OnSettingsButton==============");

		backgroundFader.GetComponent<Button>().interactable = false;

		// set parent to foregroundBundleWrapper

		Transform[] childs = new Transform[bundleTransform.childCount];

		// The angles are centered on straight up. For example, 3 children with a marginAngle of 30
		// give a radOffset of 120 degrees, so the children go to 120, 90 and 60 degrees.
		float radOffset = ((childs.Length - 1) * marginAngle * 0.5f) * Mathf.Deg2Rad + Mathf.PI*0.5f;

		for (int i = 0; i < childs.Length; i++)
		{
			// SetParent removes the child from the bundle, so index 0 is always the next one left.
			// SetParent keeps the world position by default, so the offset is added from where the
			// button already is.
			childs[i] = bundleTransform.GetChild(0);
			childs[i].SetParent(foregroundBundleWrapper);

			RectTransform rectTransform = childs[i].GetComponent<RectTransform>();
			CanvasGroup group = childs[i].GetComponent<CanvasGroup>();

			group.alpha = 0;
			group.interactable = false;

			float angle =  radOffset - i * marginAngle * Mathf.Deg2Rad;

			Vector2 dstPos = rectTransform.anchoredPosition + new Vector2(Mathf.Cos(angle) * openingRadius, Mathf.Sin(angle) * openingRadius);

			// Each child starts 0.1 seconds after the previous one. It becomes interactable only
			// after its fade completes.
			rectTransform.DOAnchorPos(dstPos, 0.3f).SetEase(Ease.OutElastic).SetDelay(i * 0.1f);
			group.DOFade(1, 0.3f).SetEase(Ease.OutElastic).SetDelay(i * 0.1f)
				.OnComplete(() =>
				{
					group.interactable = true;
				});
		}

		// The collapse button sits where the first child was before it moved.
		foregroundCollapseBtn.anchoredPosition = childs[0] ? childs[0].GetComponent<RectTransform>().anchoredPosition : Vector2.zero;

		foregroundCollapseBtn.GetComponent<CanvasGroup>().DOFade(1, 0.25f);

		backgroundFader.gameObject.SetActive(true);

		// The fader's button stays non-interactable until the fade ends, so a tap during opening
		// cannot start a close.
		backgroundFader.DOFade(0.8f, 0.25f)
			.OnComplete(
				() =>
				{
					isSettingsOpen = true;

					backgroundFader.GetComponent<Button>().interactable = true;
				});
	}

	public void OnSocialButton(Transform bundleTransform)
	{
		Debug.Log("UIManager_OnSocialButton==============");

		backgroundFader.GetComponent<Button>().interactable = false;

		// set parent to foregroundBundleWrapper

		Transform[] childs = new Transform[bundleTransform.childCount];

		for (int i = 0; i < childs.Length; i++)
		{
			childs[i] = bundleTransform.GetChild(0);
			childs[i].SetParent(foregroundBundleWrapper);

			RectTransform rectTransform = childs[i].GetComponent<RectTransform>();
			CanvasGroup group = childs[i].GetComponent<CanvasGroup>();

			group.alpha = 0;
			group.interactable = false;

			// The children stack upward. For example, 3 children with a linearMargin of 100 rise
			// by 350, 250 and 150, so the first child ends highest.
			Vector2 dstPos = rectTransform.anchoredPosition + new Vector2(0, (childs.Length - i + 0.5f) * linearMargin);

			rectTransform.DOAnchorPos(dstPos, 0.3f).SetEase(Ease.InOutQuint).SetDelay(i * 0.1f);
			group.DOFade(1, 0.3f).SetEase(Ease.InOutQuint).SetDelay(i * 0.1f)
				.OnComplete(() =>
				{
					group.interactable = true;
				});
		}

		foregroundCollapseBtn.anchoredPosition = childs[0] ? childs[0].GetComponent<RectTransform>().anchoredPosition : Vector2.zero;

		foregroundCollapseBtn.GetComponent<CanvasGroup>().DOFade(1, 0.25f);

		backgroundFader.gameObject.SetActive(true);

		backgroundFader.DOFade(0.8f, 0.25f)
			.OnComplete(
				() =>
				{
					isSocialsOpen = true;

					backgroundFader.GetComponent<Button>().interactable = true;
				});
	}

	/// <summary>
	/// Returns the wrapper's children to whichever bundle is open and slides them back to its
	/// origin. Settings is checked first. Nothing happens if neither bundle is open.
	/// </summary>
	public void OnCloseForeground()
	{
		Debug.Log("UIManager_OnCloseForeground==============");

		if (isSettingsOpen)
		{
			backgroundFader.GetComponent<Button>().interactable = false;

			// The count is taken before the loop, because each SetParent lowers the wrapper's
			// child count.
			int count = foregroundBundleWrapper.childCount;

			for (int i = 0; i < count; i++)
			{
				Transform child = foregroundBundleWrapper.GetChild(0);

				child.SetParent(settingsBundleTransform);

				CanvasGroup group = child.GetComponent<CanvasGroup>();

				child.GetComponent<RectTransform>().DOAnchorPos(Vector2.zero, 0.3f).SetEase(Ease.OutQuint).SetDelay(i * 0.1f);
				group.DOFade(0, 0.3f).SetDelay(i * 0.1f)
					.OnComplete(
						() =>
						{
							group.interactable = false;
						});
			}

			foregroundCollapseBtn.GetComponent<CanvasGroup>().DOFade(0, 0.25f);

			// The fader starts fading only after the last button's delay, and the open flag clears
			// only when it is gone.
			backgroundFader.DOFade(0, 0.25f).SetDelay(count * 0.1f)
				.OnComplete(
					() =>
					{
						backgroundFader.gameObject.SetActive(false);

						isSettingsOpen = false;
					});
		}
		else if (isSocialsOpen)
		{
			backgroundFader.GetComponent<Button>().interactable = false;

			int count = foregroundBundleWrapper.childCount;

			for (int i = 0; i < count; i++)
			{
				Transform child = foregroundBundleWrapper.GetChild(0);

				child.SetParent(socialBundleTransform);

				CanvasGroup group = child.GetComponent<CanvasGroup>();

				// The delays are reversed here, so the last button placed, the lowest one,
				// collapses first.
				child.GetComponent<RectTransform>().DOAnchorPos(Vector2.zero, 0.3f).SetEase(Ease.OutQuint).SetDelay((count - i - 1) * 0.1f);
				group.DOFade(0, 0.3f).SetDelay((count - i - 1) * 0.1f)
					.OnComplete(
						() =>
						{
							group.interactable = false;
						});
			}

			foregroundCollapseBtn.GetComponent<CanvasGroup>().DOFade(0, 0.25f);

			backgroundFader.DOFade(0, 0.25f).SetDelay(count * 0.1f)
				.OnComplete(
					() =>
					{
						backgroundFader.gameObject.SetActive(false);

						isSocialsOpen = false;
					});
		}
	}

	public void OnTwitterButton()
	{
		Debug.Log("UIManager_OnTwitterButton==============");

		StartCoroutine(OpenTwitterPage());
	}

    public void OnFacebookButton()
	{
		Debug.Log("UIManager_OnFacebookButton==============");

		StartCoroutine(OpenFacebookPage());
	}

	public void OnInstagramButton()
	{
		Debug.Log("UIManager_OnInstagramButton==============");

		StartCoroutine(OpenInstagramPage());
	}

	public void OnShareScoreButton()
	{
		Debug.Log("UIManager_OnShareScoreButton==============");

		Application.OpenURL(string.Format(TWITTER_SHARE_TEXT, startHighScore));
	}

    /// <summary>
    /// Tries the app link first. If the app has not paused within one second, which would suggest
    /// the link did not leave the app, it opens the web page instead.
    /// </summary>
    IEnumerator OpenFacebookPage()
	{
		Debug.Log("UIManager_OpenFacebookPage==============");

		leftApp = false;

		Application.OpenURL("fb://page/1000000000000000");

		yield return new WaitForSeconds(1);

		if (leftApp)
		{
			leftApp = false;
		}
		else
		{
			Application.OpenURL("https://facebook.com/examplestudio/");
		}
	}

    /// <summary>
    /// After one second, opens the web page unless the app paused during that wait.
    /// </summary>
    IEnumerator OpenInstagramPage()
	{
		Debug.Log("UIManager_OpenInstagramPage==============");

		leftApp = false;

		yield return new WaitForSeconds(1);

		if (leftApp)
		{
			leftApp = false;
		}
		else
		{
			Application.OpenURL("https://instagram.com/examplestudio/");
		}
	}

	IEnumerator OpenTwitterPage()
	{
		Debug.Log("UIManager_OpenTwitterPage==============");

		leftApp = false;

		Application.OpenURL("twitter://user?user_id=1000000000");

		yield return new WaitForSeconds(1);

		if (leftApp)
		{
			leftApp = false;
		}
		else
		{
			Application.OpenURL("https://twitter.com/examplestudio");
		}	
	}

	/// <summary>
	/// Only writes a log line. Neither argument is read.
	/// </summary>
	public static void HapticFeedback(JalroTra.Haptic.ImpactFeedback impactFeedback, bool vibrateIfNotSupported = false)
	{
		Debug.Log("UIManager_HapticFeedback==============");
	}

	public void OnRateUsDialogYes()
	{
		Debug.Log("UIManager_OnRateUsDialogYes==============");

		Application.OpenURL("https://play.google.com/store/apps/details?id=com.examplestudio.portaldrop");
	}

	public void OnCloseAppDialogYes()
	{
		Debug.Log("UIManager_OnCloseAppDialogYes==============");

		Application.Quit();
	}

	/// <summary>
	/// Records that the app lost focus, which tells the page coroutines that an app link took
	/// effect.
	/// </summary>
	void OnApplicationPause()
	{
		Debug.Log("UIManager_OnApplicationPause==============");

		leftApp = true;
	}







	/// <summary>
	/// Calls a Java method on the current Unity Android activity. Start invokes it by name on a
	/// repeating timer.
	/// </summary>
	public void ShowBannerMethod()
	{
		using (AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		using (AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
		{
			currentActivity.Call("ShowBanner");
		}
	}
}
