/*
 * Owns the skin list and the picker cells, which are matched by index, and handles selecting a
 * skin, re-evaluating locks and counting rewarded ads. Awake marks skin 0 unlocked and builds the
 * cells. Start reapplies the saved selection to the hexagon. Unlocks reported by SkinData through
 * OnSkinUnlocked flag the cell as new and show a mini popup.
 */
using UnityEngine;

public class SkinManager : MonoBehaviour
{
    public static readonly bool IS_DEV_MODE = false;
    public static readonly string SKIN_NAME_FORMAT = "Skin_{0}";
    public static readonly string VIDEO_ADS_WATCHED_FOR_SKIN_FORMAT = "VideoAdsWatchedFor_Skin_{0}";

    [SerializeField]
    private ProgressManager progressManager;

    [SerializeField]
    private HexagonController hexagon;

    [SerializeField]
    private Transform selectedCheckmarkTransform;

    [SerializeField]
    private PopUpManager popupManager;

    [SerializeField]
    private GameObject skinScrollerGameObject;

    [SerializeField]
    public SkinData[] skins;
    
    private SkinCellView[] skinCells;

    private void Awake()
    {
        Debug.Log("SkinManager_Awake================");
        // Skin 0 is always written as unlocked, so the default selection in Start can never open
        // the locked-skin popup.
        PlayerPrefs.SetInt(string.Format(SKIN_NAME_FORMAT, 0), 1);

        // Subscribed before Init, whose lock check may already unlock a skin.
        NotificationManager.Subscribe(this, "OnSkinUnlocked");
        Init();
    }

    private void Start()
    {
        Debug.Log("SkinManager_Start================");
        SelectSkin(PlayerPrefs.GetInt("SelectedSkin", 0));
    }

    private void Init()
    {
        Debug.Log("SkinManager_Init================");
        // The true argument includes inactive cells. There must be at least as many cells as
        // skins, since both are indexed by skin id.
        skinCells = skinScrollerGameObject.GetComponentsInChildren<SkinCellView>(true);
        UpdateSkinLocks();

        for (var i = 0; i < skins.Length; i++)
            skinCells[i].InitCell(this, skins[i], i);
    }

    /// <summary>
    /// A locked skin opens the unlock popup and leaves the current selection untouched. An unlocked
    /// one moves the shared checkmark under the cell, clears its new flag, saves the choice and
    /// applies the skin.
    /// </summary>
    public void SelectSkin(int skinId)
    {
        Debug.Log("SkinManager_SelectSkin================");
        if (!skins[skinId].CheckUnlocked(skinId))
        {
            popupManager.ShowPopUp(skins[skinId], skinId);
            return;
        }

        selectedCheckmarkTransform.SetParent(skinCells[skinId].checkMarkTransform);
        selectedCheckmarkTransform.localPosition = Vector3.zero;
        SetNewState(skinId, false);

        PlayerPrefs.SetInt("SelectedSkin", skinId);
        hexagon.ApplySkin(skins[skinId]);
        NotificationManager.FireEvent("OnSkinSelected", skins[skinId]);
    }

    public void UpdateSkinLocks()
    {
        Debug.Log("SkinManager_UpdateSkinLocks================");
        for (var i = 0; i < skins.Length; i++)
        {
            // A stored flag skips CheckUnlocked. Otherwise CheckUnlocked may unlock the skin now
            // and fire OnSkinUnlocked during this loop.
            var skinUnlocked = PlayerPrefs.GetInt(string.Format(SKIN_NAME_FORMAT, i)) > 0;

            if (!skinUnlocked)
                skinUnlocked = skins[i].CheckUnlocked(i);

            skinCells[i].SetSkinStatus(skinUnlocked ? 1 : skins[i].GetUnlockedProgress());
        }
    }

    /// <summary>
    /// Example: a skin needs 3 ads and 2 are stored. This call stores 3, CheckUnlocked then
    /// persists the unlock and fires the event, and the popup closes. The rewarded-video button
    /// refreshes in every case.
    /// </summary>
    public void RecordVideoAdWatched(int skinId)
    {
        Debug.Log("SkinManager_RecordVideoAdWatched================");
        var videoAdsWatchedKey = string.Format(VIDEO_ADS_WATCHED_FOR_SKIN_FORMAT, skinId);
        var videoAdsWatched = PlayerPrefs.GetInt(videoAdsWatchedKey, 0);
        PlayerPrefs.SetInt(videoAdsWatchedKey, ++videoAdsWatched);
        if (skins[skinId].AllVideoAdsWatched(skinId))
        {
            skins[skinId].CheckUnlocked(skinId);
            skinCells[skinId].SetSkinStatus(1);
            popupManager.HidePopUp();
        }

        popupManager.UpdateRewardedVideoButton(skinId);
    }

    public int GetRemainingNumberOfAdVideosToUnlock(int skinId)
    {
        Debug.Log("SkinManager_GetRemainingNumberOfAdVideosToUnlock================");

        var videoAdsWatchedKey = string.Format(VIDEO_ADS_WATCHED_FOR_SKIN_FORMAT, skinId);
        // Goes to zero or below once enough ads are recorded.
        return skins[skinId].numberOfVideoAdsToUnlock - PlayerPrefs.GetInt(videoAdsWatchedKey, 0);
    }

    private void OnSkinUnlocked(int skinId)
    {
        Debug.Log("SkinManager_OnSkinUnlocked================");
        SetNewState(skinId, true);
        popupManager.ShowMiniPopup(skins[skinId], false);
    }

    private void SetNewState(int skinId, bool state)
    {
        Debug.Log("SkinManager_SetNewState================");
        skinCells[skinId].SetNew(state);
        // Persisted so SkinCellView.InitCell can restore the badge on the next launch.
        PlayerPrefs.SetInt(string.Format("Skin_{0}_new", skinId), state ? 1 : 0);
    }
}
