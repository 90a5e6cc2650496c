/*
 * Keeps the player's lifetime statistics in PlayerPrefs, under keys equal to the UnlockConditions
 * enum names, which SkinData reads to decide skin unlocks. Game events arriving through
 * NotificationManager update these counters and then make SkinManager re-check locks. Start first
 * advances the daily-play counters and only then re-checks locks, so day-based conditions are
 * current. Other gameplay code adds portals, blocks and perfects through the public methods.
 */
using System;
using UnityEngine;

public class ProgressManager : MonoBehaviour
{
    [SerializeField]
    private SkinManager skinManager;

    /// <summary>
    /// Each key is the enum member's name, so renaming an UnlockConditions member orphans the value
    /// already saved under the old name.
    /// </summary>
    private string timesPlayedPlayerPref = Enum.GetName(typeof(UnlockConditions), UnlockConditions.TimesPlayed);
    private string scorePlayerPref = Enum.GetName(typeof(UnlockConditions), UnlockConditions.Score);
    private string highScorePlayerPref = Enum.GetName(typeof(UnlockConditions), UnlockConditions.HighScore);
    private string portalsUsedPlayerPref = Enum.GetName(typeof(UnlockConditions), UnlockConditions.NumberOfPortalsUsed);

    private string perfectsInOneSessionPlayerPref =
        Enum.GetName(typeof(UnlockConditions), UnlockConditions.NumberOfPerfectsInOneSession);

    private string numberOfDestroyedBlocksPlayerPref =
        Enum.GetName(typeof(UnlockConditions), UnlockConditions.NumberOfBlocksDestroyed);

    private string numberOfSkinsUnlockedPlayerPref =
        Enum.GetName(typeof(UnlockConditions), UnlockConditions.SkinsUnlocked);

    private string numberOfDaysPlayedInARowPlayerPref =
        Enum.GetName(typeof(UnlockConditions), UnlockConditions.NumberOfDaysPlayedInARow);

    private string nThDayPlayedPlayerPref = Enum.GetName(typeof(UnlockConditions), UnlockConditions.N_thDayPlayed);

    private void Awake()
    {
        // Subscribed in Awake, so the skins SkinManager unlocks while it awakes are counted too.
        NotificationManager.Subscribe(this, "OnSkinUnlocked");
    }

    private void Start()
    {
        NotificationManager.Subscribe(this, "OnGameOver");
        NotificationManager.Subscribe(this, "OnNewHighScore");

        HandleDateTimeProgress();

        skinManager.UpdateSkinLocks();
    }

    /// <summary>
    /// Example: the last recorded time was 10:00 one day and it is now 12:00 the next day, giving
    /// 26 hours. Both the streak and the day count go up by one, and LastDayPlayed moves to now.
    /// </summary>
    private void HandleDateTimeProgress()
    {
        // The time is stored with ToString and read back with TryParse, and both use the current
        // culture's format. An empty or unparsable value takes the else branch, which only records
        // now.
        var lastDayPlayed = PlayerPrefs.GetString("LastDayPlayed", string.Empty);
        
        DateTime lastDayPlayedDate;
        var now = DateTime.Now;
        if (DateTime.TryParse(lastDayPlayed, out lastDayPlayedDate))
        {
            var diff = now - lastDayPlayedDate;
            // A streak continues 24 to under 48 hours after the last recorded day; sooner leaves it
            // as it is, and 48 hours or more resets it to 1.
            if (diff.TotalHours >= 24 && diff.TotalHours < 48)
                PlayerPrefs.SetInt(numberOfDaysPlayedInARowPlayerPref,
                    PlayerPrefs.GetInt(numberOfDaysPlayedInARowPlayerPref, 1) + 1);
            else if (diff.TotalHours >= 48)
                PlayerPrefs.SetInt(numberOfDaysPlayedInARowPlayerPref, 1);

            // LastDayPlayed moves only once 24 hours have passed. Sessions within the same window
            // therefore keep measuring from the earlier time and cannot extend the streak twice.
            if (diff.TotalHours >= 24)
            {
                PlayerPrefs.SetInt(nThDayPlayedPlayerPref, PlayerPrefs.GetInt(nThDayPlayedPlayerPref, 1) + 1);
                PlayerPrefs.SetString("LastDayPlayed", now.ToString());
            }
        }
        else
            PlayerPrefs.SetString("LastDayPlayed", now.ToString());
    }

    public void AddPortalsUsed(int portalCount)
    {
        PlayerPrefs.SetInt(portalsUsedPlayerPref, PlayerPrefs.GetInt(portalsUsedPlayerPref, 0) + portalCount);
    }

    public void AddDestroyedBlocks(int blockCount)
    {
        PlayerPrefs.SetInt(numberOfDestroyedBlocksPlayerPref,
            PlayerPrefs.GetInt(numberOfDestroyedBlocksPlayerPref, 0) + blockCount);
    }

    /// <summary>
    /// Stores a running maximum, not a sum: a session with fewer perfects than the best so far
    /// writes nothing.
    /// </summary>
    public void UpdatePerfectsInOneSession(int perfectCount)
    {
        if (perfectCount > PlayerPrefs.GetInt(perfectsInOneSessionPlayerPref, 0))
            PlayerPrefs.SetInt(perfectsInOneSessionPlayerPref, perfectCount);
    }

    private void OnSkinUnlocked(int skinId)
    {
        // A missing count reads as 0. Skin 0, which SkinManager marks unlocked by writing
        // PlayerPrefs directly, fires no event and is not counted here.
        var skinsUnlocked = PlayerPrefs.GetInt(numberOfSkinsUnlockedPlayerPref) + 1;
        PlayerPrefs.SetInt(numberOfSkinsUnlockedPlayerPref, skinsUnlocked);
        // The review prompt is requested only when the count lands exactly on 9 or on 20.
        if(skinsUnlocked == 9 || skinsUnlocked == 20)
            iOSReviewRequest.Request();
        print("skinUnlocked: " + skinId);
    }

    private void OnGameOver(int score)
    {
        var timesPlayed = PlayerPrefs.GetInt(timesPlayedPlayerPref, 0);
        PlayerPrefs.SetInt(timesPlayedPlayerPref, ++timesPlayed);
        // Overwrites the score with the latest game's score rather than accumulating it.
        PlayerPrefs.SetInt(scorePlayerPref, score);

        skinManager.UpdateSkinLocks();
    }

    private void OnNewHighScore()
    {
        skinManager.UpdateSkinLocks();
    }
}
