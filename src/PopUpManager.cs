/*
 * Shows and hides the game's popups: a sliding mini popup that announces newly unlocked skins, a
 * skin popup showing the unlock condition and progress, and no-ads and rate-us popups. The three
 * full popups share one dimming panel, and its fade controls when they activate and block
 * raycasts, while each popup scales between an initial scale and one. Mini popups are queued so
 * that only one slides in at a time. The skin popup stores the skin id so that a later
 * WatchVideoSuccess credits the right skin through the skin manager.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PopUpManager : MonoBehaviour
{
    /// <summary>
    /// This is static so other classes can read it. It becomes true only after the skin popup's
    /// fade-in completes, and false as soon as hiding starts.
    /// </summary>
    public static bool isPopupShown;

    [SerializeField] private SkinManager skinManager;
    [SerializeField] private AdsManager adManager;

    [SerializeField] private RectTransform miniPopup;
    [SerializeField] private CanvasGroup popupPanel;
    [SerializeField] private RectTransform popup;
    [SerializeField] private RectTransform noAdsPopup;
    [SerializeField] private RectTransform rateUsPopup;
    [SerializeField] private Image popUpSkinImage;
    [SerializeField] private Image miniPopupSkinImage;
    [SerializeField] private Text popUpChallengeText;
    [SerializeField] private GameObject progressIndicator;
    [SerializeField] private Text progressText;
    [SerializeField] private Image progressBar;
    [SerializeField] private Text numberOfVideosLeftText;
    [SerializeField] private Button watchVideoButton;

    [SerializeField] private float popupTransitionDuration = 0.5f;
    [SerializeField] private float miniPopupTransitionDuration = 0.25f;
    [SerializeField] private float miniPopupDuration = 2f;
    [SerializeField] private float popUpInitialScale;

    [SerializeField] private Ease miniPopupShowEase;
    [SerializeField] private Ease miniPopupHideEase;
    [SerializeField] private Ease popupShowEase;
    [SerializeField] private Ease popupHideEase;

    private bool isMiniPopupShown;
    private bool isRateUsPopupShown;

    // skin id 用来确定是哪一个皮肤被解锁
    private int skin_id;

    // 消息队列
    private Queue<SkinData> newSkinQueue = new Queue<SkinData>();

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            // Escape closes only the skin and rate-us popups. Both flags are set at the end of
            // their fade-in, so pressing Escape during a fade-in does nothing.
            if (isPopupShown)
            {
                HidePopUp();
            }

            if (isRateUsPopupShown)
            {
                HideRateUsPopUp();
            }
        }
    }

    // 为新解锁的皮肤开启迷你弹出窗口
    public void ShowMiniPopup(SkinData skin, bool force = false)
    {
        Debug.Log("PopUpManager_ShowMiniPopup===============");
        // force bypasses the busy check, so a forced call starts a new slide even while another
        // mini popup is showing.
        if (!force && isMiniPopupShown)
        {
            // 若真实，则在消息队列中记录这个皮肤
            newSkinQueue.Enqueue(skin);
            return;
        }

        isMiniPopupShown = true;
        // 将小弹出窗口贴上新皮肤
        miniPopupSkinImage.sprite = skin.previewSprite;

        // The popup slides in to x 0, waits miniPopupDuration, then slides out to minus its own
        // width. After that it frees the slot and shows the next queued skin. With the defaults of
        // 0.25, 2 and 0.25, each mini popup takes 2.5 seconds.
        miniPopup.DOAnchorPosX(0, miniPopupTransitionDuration).SetEase(miniPopupShowEase).OnComplete(delegate
        {
            miniPopup.DOAnchorPosX(-miniPopup.rect.width, miniPopupTransitionDuration).SetDelay(miniPopupDuration).SetEase(miniPopupHideEase).OnComplete(delegate
            {
                isMiniPopupShown = false;
                DequeueMiniPopUps();
            });
        });
    }

    // 如果有要显示的消息 显示
    private void DequeueMiniPopUps()
    {
        Debug.Log("PopUpManager_DequeueMiniPopUps===============");
        if (newSkinQueue.Count > 0)
        {
            // This call uses force false, but the busy flag was just cleared, so the dequeued skin
            // shows at once and the rest wait for its slide-out.
            ShowMiniPopup(newSkinQueue.Dequeue());
        }
    }

    public void ShowPopUp(SkinData skin, int skinId)
    {
        // Stored for WatchVideoSuccess, which credits whichever skin was shown last.
        skin_id = skinId;

        Debug.Log("PopUpManager_ShowPopUp===============" + gameObject.name);
        Debug.Log(skin.conditionText + "======================");

        // Each English condition text is swapped for a Chinese one by exact match. The checks run
        // in sequence, but no replacement matches a later key, and a text with no entry is shown
        // unchanged.
        if (skin.conditionText == "Collect 50 points in one game")
        {
            skin.conditionText = "在一场比赛中得到50分";
        }
        if (skin.conditionText == "Play 20 times")
        {
            skin.conditionText = "玩20次";
        }
        if (skin.conditionText == "Use Portals 30 times")
        {
            skin.conditionText = "使用传送30次";
        }
        if (skin.conditionText == "Destroy 300 blocks")
        {
            skin.conditionText = "消灭300个方块";
        }
        if (skin.conditionText == "Make 5 \"Perfects\" in a row")
        {
            skin.conditionText = "连续完成5个任务";
        }
        if (skin.conditionText == "Come back next day")
        {
            skin.conditionText = "明天继续游戏";
        }
        if (skin.conditionText == "End the game with 66 score")
        {
            skin.conditionText = "以66分结束比赛";
        }
        if (skin.conditionText == "Collect 100 points in one game")
        {
            skin.conditionText = "在一场比赛中得到100分";
        }
        if (skin.conditionText == "Play 50 times")
        {
            skin.conditionText = "玩50次";
        }
        if (skin.conditionText == "Use Portals 70 times")
        {
            skin.conditionText = "使用70次传送";
        }
        if (skin.conditionText == "Destroy 700 blocks")
        {
            skin.conditionText = "销毁700个方块";
        }
        if (skin.conditionText == "Make 10 \"Perfects\" in a row")
        {
            skin.conditionText = "连续做完10个任务";
        }
        if (skin.conditionText == "Play 200 times")
        {
            skin.conditionText = "玩200次";
        }
        if (skin.conditionText == "Collect 200 points in one game")
        {
            skin.conditionText = "一场比赛得200分";
        }
        if (skin.conditionText == "Use Portals 300 times")
        {
            skin.conditionText = "使用300次传送";
        }
        if (skin.conditionText == "Destroy 300 blocks")
        {
            skin.conditionText = "销毁300个方块";
        }
        if (skin.conditionText == "Make 15 \"Perfects\" in a row")
        {
            skin.conditionText = "连续完成15个任务";
        }
        if (skin.conditionText == "Collect  250 points in one game")
        {
            skin.conditionText = "一场比赛得250分";
        }
        if (skin.conditionText == "Play 100 times")
        {
            skin.conditionText = "玩100次";
        }
        if (skin.conditionText == "Play 3 days in a row")
        {
            skin.conditionText = "连续玩3天";
        }
        if (skin.conditionText == "Collect 300 points in one game")
        {
            skin.conditionText = "一场比赛得300分";
        }
        if (skin.conditionText == "End the game with 111 score")
        {
            skin.conditionText = "以111分结束比赛";
        }
        if (skin.conditionText == "Come back on 7-th day")
        {
            skin.conditionText = "在第七天回来";
        }
        if (skin.conditionText == "Unlock 5 skins")
        {
            skin.conditionText = "解锁5张皮肤";
        }
        if (skin.conditionText == "Fall 1000 times")
        {
            skin.conditionText = "坠落1000次";
        }
        if (skin.conditionText == "Unlock 10 skins")
        {
            skin.conditionText = "解锁10张皮肤";
        }
        if (skin.conditionText == "Play 1000 times")
        {
            skin.conditionText = "玩1000次";
        }
        if (skin.conditionText == "Unlock 25 skins")
        {
            skin.conditionText = "解锁25张皮肤";
        }
        if (skin.conditionText == "Destroy 11111 blocks")
        {
            skin.conditionText = "销毁11111个方块";
        }


        popup.gameObject.SetActive(true);
        popupPanel.gameObject.SetActive(true);
        // The popup starts from popUpInitialScale so the scale tween below grows it to one.
        popup.localScale = Vector3.one * popUpInitialScale;

        popUpSkinImage.sprite = skin.previewSprite;
        popUpChallengeText.text = skin.conditionText;

        // The progress bar and text appear only for skins where IsConditionTypeGreater is true;
        // other skins hide the indicator.
        if (skin.IsConditionTypeGreater)
        {
            progressIndicator.SetActive(true);
            progressText.text = skin.GetProgressString();

            progressBar.fillAmount = skin.GetUnlockedProgress();
        }
        else
        {
            progressIndicator.SetActive(false);
        }

        // Raycast blocking and the shown flag wait until the fade finishes.
        popupPanel.DOFade(1, popupTransitionDuration).SetEase(popupShowEase).OnComplete(delegate
        {
            popupPanel.blocksRaycasts = true;
            isPopupShown = true;
        });

        popup.DOScale(Vector3.one, popupTransitionDuration).SetEase(popupShowEase);

        numberOfVideosLeftText.text = skinManager.GetRemainingNumberOfAdVideosToUnlock(skinId).ToString();

        // Clearing the listeners first keeps a single handler on the button however often the
        // popup opens.
        watchVideoButton.onClick.RemoveAllListeners();

        watchVideoButton.onClick.AddListener(() =>
        {
            // Calls ShowVideo on the current Android activity through Unity's Java bridge, so this
            // depends on running in the Android player.
            AndroidJavaObject activityContext = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
            activityContext.Call("ShowVideo", "1");
        });
    }

    // 开启无广告弹出窗口
    public void ShowNoAdsPopUp()
    {
        Debug.Log("PopUpManager_ShowNoAdsPopUp===============");
        // This popup shares popupPanel and fades in the same way as the skin popup, but no shown
        // flag is set, so Escape does not close it.
        popupPanel.gameObject.SetActive(true);
        noAdsPopup.gameObject.SetActive(true);
        noAdsPopup.localScale = Vector3.one * popUpInitialScale;

        popupPanel.DOFade(1, popupTransitionDuration).SetEase(popupShowEase).OnComplete(delegate
        {
            popupPanel.blocksRaycasts = true;
        });

        noAdsPopup.DOScale(Vector3.one, popupTransitionDuration).SetEase(popupShowEase);
    }

    // 关闭无广告弹出窗口
    public void HideNoAdsPopUp()
    {
        Debug.Log("PopUpManager_HideNoAdsPopUp===============");
        // The popup shrinks back to the initial scale while the panel fades out; both objects are
        // deactivated only once the fade ends.
        noAdsPopup.DOScale(Vector3.one * popUpInitialScale, popupTransitionDuration).SetEase(popupHideEase);
        popupPanel.DOFade(0, popupTransitionDuration).SetEase(popupHideEase).OnComplete(delegate
        {
            popupPanel.gameObject.SetActive(false);
            noAdsPopup.gameObject.SetActive(false);
            popupPanel.blocksRaycasts = false;
        });
    }

    // 开启评分弹出窗口
    public void ShowRateUsPopup()
    {
        Debug.Log("PopUpManager_ShowRateUsPopup===============");
        popupPanel.gameObject.SetActive(true);
        rateUsPopup.gameObject.SetActive(true);
        rateUsPopup.localScale = Vector3.one * popUpInitialScale;

        popupPanel.DOFade(1, popupTransitionDuration).SetEase(popupShowEase).OnComplete(delegate
        {
            popupPanel.blocksRaycasts = true;
            isRateUsPopupShown = true;
        });

        rateUsPopup.DOScale(Vector3.one, popupTransitionDuration).SetEase(popupShowEase);
    }

    // 关闭评分弹出窗口
    public void HideRateUsPopUp()
    {
        Debug.Log("PopUpManager_HideRateUsPopUp===============");
        // The flag is cleared before the animation so Escape cannot start a second hide during the
        // fade-out.
        isRateUsPopupShown = false;
        rateUsPopup.DOScale(Vector3.one * popUpInitialScale, popupTransitionDuration).SetEase(popupHideEase);
        popupPanel.DOFade(0, popupTransitionDuration).SetEase(popupHideEase).OnComplete(delegate
        {
            popupPanel.gameObject.SetActive(false);
            rateUsPopup.gameObject.SetActive(false);
            popupPanel.blocksRaycasts = false;
        });
    }

    public void HidePopUp()
    {
        Debug.Log("PopUpManager_HidePopUp===============");
        // The flag is cleared immediately. The panel and popup are deactivated and stop blocking
        // input only when the fade completes.
        isPopupShown = false;
        popup.DOScale(Vector3.one * popUpInitialScale, popupTransitionDuration).SetEase(popupHideEase);
        popupPanel.DOFade(0, popupTransitionDuration).SetEase(popupHideEase).OnComplete(delegate
        {
            popupPanel.gameObject.SetActive(false);
            popup.gameObject.SetActive(false);
            popupPanel.blocksRaycasts = false;
        });
    }

    public void UpdateRewardedVideoButton(int skinId)
    {
        Debug.Log("PopUpManager_UpdateRewardedVideoButton===============");
        int numberLeft = skinManager.GetRemainingNumberOfAdVideosToUnlock(skinId);
        // At zero or below, the count text keeps its previous value.
        if (numberLeft <= 0)
        {
            return;
        }

        numberOfVideosLeftText.text = numberLeft.ToString();
    }

    private void Awake()
    {
        Debug.Log("PopUpManager_Awake===============");
        // Alpha starts at 0 so the first DOFade to 1 animates from fully transparent, and every
        // popup begins inactive.
        popupPanel.alpha = 0;
        popupPanel.blocksRaycasts = false;
        popup.localScale = Vector3.zero;
        popupPanel.gameObject.SetActive(false);
        noAdsPopup.gameObject.SetActive(false);
        rateUsPopup.gameObject.SetActive(false);
        popup.gameObject.SetActive(false);
    }

    public void WatchVideoSuccess()
    {
        // Uses the id stored by the most recent ShowPopUp; before any ShowPopUp it is 0.
        skinManager.RecordVideoAdWatched(skin_id);
    }
}
