/*
 * Holds one skin's art and colors plus its unlock rule: a stat key, a comparison and a target
 * value, or a number of rewarded video ads. CheckUnlocked decides the lock and persists a newly
 * met unlock, and GetUnlockedProgress and GetProgressString feed the picker UI. The stats are read
 * from PlayerPrefs under the keys ProgressManager writes.
 */
using System;
using UnityEngine;

[Serializable]
public class SkinData
{
    public Sprite previewSprite;
    public Sprite sprite;
    public Sprite perfectSprite;
    public Material material;
    public Material perfectMaterial;

    public ParticleSystem perfectParticle;

    public Color topLightColor;
    public Color destructionParticleColor;
    public Color destructionParticleSecondColor;
    public Color backgroundLightColor;
    public Color towerTopColor;
    public Color towerBottomColor;
    public Color towerNoiseColor;

    [Range(0, 1)]
    public float towerNoiseIntensity;
    
    public Color waveColor;
    public Texture2D colorTex;
    public bool IsConditionTypeGreater
    {
        get { return conditionType == ConditionType.Greater; }
    }

    [SerializeField]
    private UnlockConditions unlockCondition;

    [SerializeField]
    private ConditionType conditionType;

    [SerializeField]
    private int conditionValue;

    [Multiline]
    public string conditionText;

    /// <summary>
    /// A value of -1 means ads cannot unlock this skin, and 0 makes the skin free.
    /// </summary>
    [SerializeField]
    public int numberOfVideoAdsToUnlock = -1;

    /// <summary>
    /// The checks run in order: dev mode, a conditionValue of -1, zero required ads, the stored
    /// unlock flag, then watched ads or the stat condition. Only the last stage writes the flag and
    /// fires OnSkinUnlocked, so the event fires once per skin. The early returns fire nothing.
    /// </summary>
    public bool CheckUnlocked(int skinId)
    {
        if (SkinManager.IS_DEV_MODE)
            return true;
        if (conditionValue == -1)
            return true;
        if (numberOfVideoAdsToUnlock == 0) return true;

        var playerPrefsName = string.Format(SkinManager.SKIN_NAME_FORMAT, skinId);
        if (PlayerPrefs.GetInt(playerPrefsName, 0) > 0)
            return true;

        var valid = false;
        // A missing stat reads as -1, so a Greater condition with a target of 0 still fails until
        // the stat is first written. Example: the target is 50 and the stat is 60, so Greater
        // succeeds and Equals fails.
        float value = PlayerPrefs.GetInt(Enum.GetName(typeof(UnlockConditions), unlockCondition), -1);

        if (AllVideoAdsWatched(skinId))
            valid = true;
        else
            switch (conditionType)
            {
                case ConditionType.Greater:
                    if (value >= conditionValue)
                        valid = true;
                    break;
                case ConditionType.Equals:
                    if (value == conditionValue)
                        valid = true;
                    break;
            }

        if (valid)
        {
            PlayerPrefs.SetInt(playerPrefsName, 1);
            NotificationManager.FireEvent("OnSkinUnlocked", skinId);
        }

        return valid;
    }

    public float GetUnlockedProgress()
    {
        if (SkinManager.IS_DEV_MODE)
            return 1f;
        if (conditionValue == -1)
            return 1f;
        float value = PlayerPrefs.GetInt(Enum.GetName(typeof(UnlockConditions), unlockCondition), -1);

        switch (conditionType)
        {
            case ConditionType.Greater:
                // Example: a stat of 30 against a target of 50 gives 0.6. A missing stat (-1)
                // gives a negative ratio that clamps to 0.
                return Mathf.Clamp01(value / conditionValue);
            case ConditionType.Equals:
                if (value == conditionValue)
                    return 1;
                return 0f;
        }

        return 0f;
    }

    private int GetCurrentProgress()
    {
        // Defaults to 0, unlike the -1 used by the unlock checks, so an unplayed stat shows as
        // "0/50".
        return PlayerPrefs.GetInt(Enum.GetName(typeof(UnlockConditions), unlockCondition), 0);
    }

    public bool AllVideoAdsWatched(int skinId)
    {
        // A negative requirement means ads are not an unlock route; this returns false without
        // reading the count.
        if (numberOfVideoAdsToUnlock < 0)
            return false;
        var videoAdsWatchedKey = string.Format(SkinManager.VIDEO_ADS_WATCHED_FOR_SKIN_FORMAT, skinId);
        var videoAdsWatched = PlayerPrefs.GetInt(videoAdsWatchedKey, 0);

        if (videoAdsWatched >= numberOfVideoAdsToUnlock)
            return true;
        return false;
    }

    public string GetProgressString()
    {
        return string.Format("{0}/{1}", GetCurrentProgress(), conditionValue);
    }

    public enum ConditionType
    {
        Greater,
        Equals
    }
}
