/*
 * Checks the game's rules by calling its components directly: skin unlocks, portal timers, the
 * tower generator's difficulty stages, level lengths, portal packs and record keeping. It then
 * reads back PlayerPrefs, labels, printed lines and the review request count. Score and level
 * events are raised with NotificationManager.FireEvent rather than through play, so each rule is
 * checked without moving the ball. The statistical tests draw many samples and compare shares or
 * ranges, so their tolerances depend on those sample counts.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The rules play rests on: unlock conditions, portal timers, difficulty, level length, portal packs, records.</summary>
public class RulesTest : GameTest
{
    // Skins as Scene.cs sets them up: 0 always open, 1 TimesPlayed >= 20 or 3 videos,
    // 2 Score >= 50 or 2 videos, 3 Score == 66 or 2 videos.
    [Theory]
    [InlineData(2, 49, false)]
    [InlineData(2, 50, true)]
    [InlineData(2, 51, true)]
    [InlineData(3, 65, false)]
    [InlineData(3, 66, true)]
    [InlineData(3, 67, false)]
    public void Skin_UnlocksWhenStatisticMeetsCondition(int skin, int score, bool unlocked)
    {
        // nameof gives the string "Score", so the key follows the member name.
        PlayerPrefs.SetInt(nameof(UnlockConditions.Score), score);

        Assert.Equal(unlocked, Scene.Skins.skins[skin].CheckUnlocked(skin));
        // A successful check is persisted as Skin_N above zero.
        Assert.Equal(unlocked, PlayerPrefs.GetInt("Skin_" + skin) > 0);
    }

    [Theory]
    [InlineData(1, 2, false)]
    [InlineData(1, 3, true)]
    [InlineData(2, 3, false)]
    public void Skin_UnlocksByVideosRegardlessOfStatistic_UnlessVideosAreMinusOne(int skin, int videos, bool unlocked)
    {
        // Video unlock is turned off for skin 2, so three videos still leave it locked. Skin 1
        // needs three videos, so two are not enough.
        Scene.Skins.skins[2].numberOfVideoAdsToUnlock = -1;
        // Statistics are zeroed so that only the videos decide.
        PlayerPrefs.SetInt(nameof(UnlockConditions.TimesPlayed), 0);
        PlayerPrefs.SetInt(nameof(UnlockConditions.Score), 0);
        for (int i = 0; i < videos; i++) Scene.Skins.RecordVideoAdWatched(skin);

        Assert.Equal(unlocked, Scene.Skins.skins[skin].CheckUnlocked(skin));
    }

    [Theory]
    [InlineData(0)]
    [InlineData(25)]
    public void Skin_ConditionMinusOneIsAlwaysOpenWithoutAnUnlock(int timesPlayed)
    {
        PlayerPrefs.SetInt(nameof(UnlockConditions.TimesPlayed), timesPlayed);
        PlayerPrefs.SetInt("Skin_0", 0); // only the condition decides, not the launch's default

        Assert.True(Scene.Skins.skins[0].CheckUnlocked(0));
        Assert.Equal(1f, Scene.Skins.skins[0].GetUnlockedProgress());
        // An always-open skin does not add to the count of unlocked skins.
        Assert.Equal(0, PlayerPrefs.GetInt(nameof(UnlockConditions.SkinsUnlocked)));
    }

    [Fact]
    public void Skin_UnlockIsRemembered_WhenStatisticDropsLater()
    {
        PlayerPrefs.SetInt(nameof(UnlockConditions.Score), 50);
        Assert.True(Scene.Skins.skins[2].CheckUnlocked(2));

        PlayerPrefs.SetInt(nameof(UnlockConditions.Score), 10);
        // After the relaunch the unlock stays, even though the score is now below 50.
        Relaunch();

        Assert.True(Scene.Skins.skins[2].CheckUnlocked(2));
        Scene.Skins.SelectSkin(2);
        Assert.Equal(2, PlayerPrefs.GetInt("SelectedSkin"));
    }

    // Scene.cs: score ranges {0, 20, 50}, timers {6, 4, 3} seconds.
    [Theory]
    [InlineData(0, 6f)]
    [InlineData(19, 6f)]
    [InlineData(20, 4f)]
    [InlineData(49, 4f)]
    [InlineData(50, 3f)]
    [InlineData(400, 3f)]
    public void Portal_EnteringActivator_FadesAfterTimerOfScoreRange(int score, float seconds)
    {
        StartPlaying();
        // The score sets the timer range before the portal is created.
        NotificationManager.FireEvent("OnScoreChange", score);
        var portal = NewPortalInActivator();
        var collider = portal.GetComponent<Collider2D>();
        Assert.True(collider.enabled);

        // Checks just before and just after the timer. For score 20 the collider is on at 3.75 s
        // and off at 4.25 s, and the portal is gone by 4.85 s.
        Do($"wait {seconds - 0.25f}");
        Assert.True(collider.enabled);
        Do("wait 0.5");
        Assert.False(collider.enabled);
        Assert.True(portal != null);
        Do("wait 0.6");
        Assert.True(portal == null);
    }

    [Fact]
    public void Portal_LeavingAndReenteringActivator_KeepsItsOneCountdown()
    {
        StartPlaying();
        var portal = NewPortalInActivator();
        var at = portal.transform.position;
        Do("wait 1");
        // Moving the portal thirty units left takes it out of the activator for a moment.
        portal.transform.position = at + new Vector3(-30, 0, 0);
        Do("wait 0.02");
        portal.transform.position = at;
        // 1 + 0.02 + 5.25 = 6.27 s in total, past the 6 s timer at score 0; a countdown restarted
        // on re-entry would still run until 7.02 s.
        Do("wait 5.25");

        Assert.False(portal.GetComponent<Collider2D>().enabled);
        // A faded portal has a full fill amount, and its second sprite renderer is fully
        // transparent.
        Assert.Equal(1f, portal.GetComponent<Renderer>().material.GetFloat("_FillAmount"));
        Assert.Equal(0f, portal.GetComponentsInChildren<SpriteRenderer>()[1].color.a);
    }

    /// <summary>A new portal from the tower's prefab, put inside the PortalActivator at the view's left.</summary>
    private GameObject NewPortalInActivator()
    {
        // Reads the private field by reflection. GetField returns null if the field is renamed,
        // and the GetValue call then throws.
        var prefab = (GameObject)typeof(HexagonController).GetField("portalPrefab", BindingFlags.NonPublic | BindingFlags.Instance)
            .GetValue(Scene.Hexagon);
        var at = new Vector3(-6, Scene.Camera.transform.position.y, 0);
        return Object.Instantiate(prefab, at, Quaternion.identity, Scene.TowerParts);
    }

    // Scene.cs stages: from 0 {L .35, R .35, Both .1, Unset .2}, from 20 {.3, .3, .3, .1}, from 50 {.2, .2, .5, .1};
    // at score 0 only Both or Unset, half each.
    [Theory]
    [InlineData(0, 0f, 0f, 0.5f, 0.5f)]
    [InlineData(19, 0.35f, 0.35f, 0.1f, 0.2f)]
    [InlineData(20, 0.3f, 0.3f, 0.3f, 0.1f)]
    [InlineData(49, 0.3f, 0.3f, 0.3f, 0.1f)]
    [InlineData(50, 0.2f, 0.2f, 0.5f, 0.1f)]
    [InlineData(900, 0.2f, 0.2f, 0.5f, 0.1f)]
    public void Difficulty_PortalLayoutsFollowStageOfScore(int score, float left, float right, float both, float unset)
    {
        const int packs = 600, packSize = 3; // TowerGenerator's packSize
        var generator = Scene.Hexagon.GetComponent<TowerGenerator>();
        NotificationManager.FireEvent("OnScoreChange", score);

        var counts = new Dictionary<PortalPosition, int>();
        for (int p = 0; p < packs; p++)
        {
            var slots = new List<PortalPosition>();
            // GetPart comes before every GetPortal, one slot per part.
            for (int i = 0; i < packSize; i++) { generator.GetPart(); slots.Add(generator.GetPortal()); }
            var layout = Layout(slots);
            counts[layout] = counts.GetValueOrDefault(layout) + 1;
        }

        var expected = new[] { left, right, both, unset };
        for (int i = 0; i < 4; i++)
        {
            // The enum's numeric values index the expected array, so its order Left, Right, Both,
            // Unset must match them.
            float share = counts.GetValueOrDefault((PortalPosition)i) / (float)packs;
            // Zero shares must be exact; the others allow ±0.07, so an expected 0.35 accepts 0.28
            // to 0.42.
            float tolerance = expected[i] == 0 ? 0 : 0.07f;
            Assert.InRange(share, expected[i] - tolerance, expected[i] + tolerance);
        }
    }

    private static PortalPosition Layout(List<PortalPosition> slots)
    {
        // A Both slot, or a Left and a Right in one pack, counts as Both. Left, Unset, Right gives
        // Both; Unset, Right, Unset gives Right.
        bool l = slots.Contains(PortalPosition.Left), r = slots.Contains(PortalPosition.Right);
        if (slots.Contains(PortalPosition.Both) || l && r) return PortalPosition.Both;
        return l ? PortalPosition.Left : r ? PortalPosition.Right : PortalPosition.Unset;
    }

    [Theory]
    [InlineData(1, 7, 7)]
    [InlineData(2, 10, 10)]
    [InlineData(4, 16, 16)]
    [InlineData(5, 7, 25)]
    [InlineData(40, 7, 25)]
    public void LevelLength_FollowsLevelNumber(int level, int min, int max)
    {
        PlayerPrefs.SetInt("LevelNumber", level);
        Relaunch();

        // The 500 draws must hit both bounds and every integer between them; level 5 needs all 19
        // values from 7 to 25.
        var lengths = Enumerable.Range(0, 500).Select(_ => Scene.Levels.GetLevelLength()).ToList();
        Assert.Equal(min, lengths.Min());
        Assert.Equal(max, lengths.Max());
        Assert.Equal(max - min + 1, lengths.Distinct().Count());
    }

    [Theory]
    [InlineData(PortalPosition.Left)]
    [InlineData(PortalPosition.Right)]
    [InlineData(PortalPosition.Both)]
    [InlineData(PortalPosition.Unset)]
    public void Pack_PlacesPortalsOfLayoutInSlots(PortalPosition layout)
    {
        var pack = new TowerPartPack();
        pack.InitPack(3);
        var forms = new HashSet<string>();
        for (int n = 0; n < 300; n++)
        {
            pack.SetPortalPosition(PortalPosition.Both); // slots left over must be cleared
            pack.SetPortalPosition(layout);
            pack.ResetIterator();
            // Steps to each of the three parts and reads that slot's portal.
            var slots = Enumerable.Range(0, 3).Select(_ => { pack.GetNextPart(); return pack.GetPortalPosition(); }).ToArray();
            var used = slots.Select((s, i) => (s, i)).Where(x => x.s != PortalPosition.Unset).ToArray();
            // Records where the portals landed, as text such as "Left@0,Right@2", to count the
            // different forms.
            forms.Add(string.Join(",", used.Select(x => x.s + "@" + x.i)));
            // Sorted so that a Left/Right pair compares the same in either order.
            var kinds = used.Select(x => x.s).OrderBy(s => s).ToArray();
            if (layout == PortalPosition.Unset) Assert.Empty(kinds);
            else if (layout != PortalPosition.Both) Assert.Equal(new[] { layout }, kinds);
            else Assert.True(kinds.SequenceEqual(new[] { PortalPosition.Left, PortalPosition.Right })
                || kinds.SequenceEqual(new[] { PortalPosition.Both }), string.Join(",", kinds));
        }
        // Every slot is used: 3 for Left or Right, 6 left/right pairs and 3 single Both for Both, one empty form for Unset.
        Assert.Equal(layout == PortalPosition.Both ? 9 : layout == PortalPosition.Unset ? 1 : 3, forms.Count);
    }

    [Theory]
    [InlineData(-1, 12)]
    [InlineData(42, 8)]
    public void LevelComplete_SavesStoredBestPlusScoreAndReportsIt(int stored, int score)
    {
        // A stored value of -1 leaves no stored best, which counts as zero: 0 + 12 = 12. The other
        // case gives 42 + 8 = 50.
        if (stored >= 0) { PlayerPrefs.SetInt("HighScore", stored); Relaunch(); }
        StartPlaying();
        int best = System.Math.Max(stored, 0) + score;

        NotificationManager.FireEvent("OnScoreChange", score);
        NotificationManager.FireEvent("OnLevelComplete", 1);

        Assert.Equal(best, PlayerPrefs.GetInt("HighScore"));
        // The score label shows the new best.
        Assert.Equal(best.ToString(), Scene.ScoreText.text);
        Assert.True(Printed($"[PlayGames] ReportScore {best} "));
    }

    [Theory]
    [InlineData(100, 49, 1, 0, 1)]
    [InlineData(100, 60, 30, 1, 1)]
    [InlineData(150, 10, 10, 0, 0)]
    public void LevelComplete_RequestsReviewOnlyOnRecordFirstCrossing150(int stored, int first, int second, int afterFirst, int afterSecond)
    {
        PlayerPrefs.SetInt("HighScore", stored);
        Relaunch();
        StartPlaying();

        // The first row reaches 149 with no request, then 150 asks once. The second crosses at
        // 160, and 190 asks no more. The third starts at 150 and never asks.
        NotificationManager.FireEvent("OnScoreChange", first);
        NotificationManager.FireEvent("OnLevelComplete", 1);
        Assert.Equal(afterFirst, iOSReviewRequest.Count);
        NotificationManager.FireEvent("OnScoreChange", second);
        NotificationManager.FireEvent("OnLevelComplete", 2);
        Assert.Equal(afterSecond, iOSReviewRequest.Count);
        // Each level complete adds its score to the saved best.
        Assert.Equal(stored + first + second, PlayerPrefs.GetInt("HighScore"));
    }

    [Fact]
    public void ScoreChange_OnlyUpdatesBestLabels()
    {
        PlayerPrefs.SetInt("HighScore", 140);
        Relaunch();
        StartPlaying();

        NotificationManager.FireEvent("OnScoreChange", 20);
        Do("wait 0.5");

        // The label shows 140 + 20, while the saved best, the review count and the score report
        // stay unchanged.
        Assert.Equal("160", Scene.ScoreText.text);
        Assert.Equal(140, PlayerPrefs.GetInt("HighScore"));
        Assert.Equal(0, iOSReviewRequest.Count);
        Assert.False(Printed("[PlayGames] ReportScore 160"));
    }

    [Theory]
    [InlineData(7, 0)]
    [InlineData(8, 1)]
    [InlineData(9, 0)]
    [InlineData(18, 0)]
    [InlineData(19, 1)]
    [InlineData(20, 0)]
    public void SkinUnlock_RequestsReviewAtNinthAndTwentiethUnlock(int unlockedBefore, int requests)
    {
        // Unlocking skin 2 raises the count by one; only reaching 9 (from 8) or 20 (from 19) asks
        // for a review.
        PlayerPrefs.SetInt(nameof(UnlockConditions.SkinsUnlocked), unlockedBefore);
        PlayerPrefs.SetInt(nameof(UnlockConditions.Score), 50);

        Assert.True(Scene.Skins.skins[2].CheckUnlocked(2));

        Assert.Equal(unlockedBefore + 1, PlayerPrefs.GetInt(nameof(UnlockConditions.SkinsUnlocked)));
        Assert.Equal(requests, iOSReviewRequest.Count);
    }
}
