/*
 * Marks the tutorial as complete in PlayerPrefs the first time a play, game over or level complete
 * notification arrives while the stored TryCount is above zero. Awake also subscribes to
 * rewarded-video notifications, whose handler does nothing.
 */
using UnityEngine;

/// <summary>
/// Handles game analytics.
/// </summary>
public class AnalyticsManager : MonoBehaviour
{
    [SerializeField]
    string appsFlyerDevId;
    [SerializeField]
    string androidPackageName;
    [SerializeField, Tooltip("NOTE: You should enter the number only and not the \"ID\" prefix!")]
    string iosAppId;

    void Awake()
    {
        NotificationManager.Subscribe(this, "OnLevelComplete");
        NotificationManager.Subscribe(this, "OnRewardedVideoWatched");
        NotificationManager.Subscribe(this, "OnPlay");
        NotificationManager.Subscribe(this, "OnGameOver");
    }

    // Use this for initialization
    void Start()
    {
        
    }

    void OnLevelComplete(int levelNumber)
    {
        TutorialCompleteHandler();
    }
    
    void OnPlay()
    {
        TutorialCompleteHandler();
    }

    void OnGameOver()
    {
        TutorialCompleteHandler();
    }

    void OnRewardedVideoWatched(int skinId)
    {
    }

    void TutorialCompleteHandler()
    {
        // Once TutorialComplete is set, every later notification returns here, so the flag is
        // written only once.
        if (PlayerPrefs.GetInt("TutorialComplete", Labels.ZeroInt) > Labels.ZeroInt)
            return;

        if (PlayerPrefs.GetInt("TryCount", Labels.ZeroInt) <= Labels.ZeroInt)
            return;

        PlayerPrefs.SetInt("TutorialComplete", Labels.OneInt);
    }
}
