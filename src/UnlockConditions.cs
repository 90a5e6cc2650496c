/// <summary>
/// Statistics a skin can be unlocked by; each name is also its PlayerPrefs key.
/// </summary>
public enum UnlockConditions
{
    TimesPlayed,
    Score,
    HighScore,
    NumberOfPortalsUsed,
    NumberOfPerfectsInOneSession,
    NumberOfBlocksDestroyed,
    SkinsUnlocked,
    NumberOfDaysPlayedInARow,
    N_thDayPlayed
}
