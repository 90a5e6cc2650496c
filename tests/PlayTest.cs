/*
 * Plays the game end to end by sending text commands (move, tap, press, wait) through Do, then
 * checks scene objects, PlayerPrefs values and printed log lines. PlayFrom prepares a run in a
 * fixed order: it writes TryCount and LevelNumber, relaunches, seeds UnityEngine.Random and then
 * starts play, so the tower built afterwards follows the seed. StepDown, ReachFinish and
 * UseNextPortal walk the ball down relative to the camera. They re-read the scene on every step,
 * because the tower grows and objects are destroyed while the ball moves. Tests that reuse a run,
 * such as Replay or the ad timer, depend on the order of their commands and waits.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Playing a tower from the menu to game over or level complete.</summary>
public class PlayTest : GameTest
{
    private Transform Ball => Scene.Hexagon.transform;
    private float CamY => Scene.Camera.transform.position.y;
    /// <summary>
    /// Null until a part with a Finish-tagged collider exists. Like the other properties here, it
    /// queries the scene on every read, so loops can poll it as the tower grows.
    /// </summary>
    private Collider2D Finish => Tagged("Finish").FirstOrDefault();
    private TowerPart[] Parts => Scene.TowerParts.GetComponentsInChildren<TowerPart>();

    /// <summary>
    /// FormattableString.Invariant keeps the decimal point a dot under any culture, so -1.5 is sent
    /// as "-1.5" and not "-1,5". The third value is always 0, and vy goes last.
    /// </summary>
    private void Move(float x, float y, float vy = 0) => Do(FormattableString.Invariant($"move {x} {y} 0 {vy}"));

    /// <summary>
    /// Only the point's x and y are sent; z is dropped.
    /// </summary>
    private void Tap(Vector3 p) => Do(FormattableString.Invariant($"tap {p.x} {p.y}"));

    private void PlayFrom(int tryCount, int level = 1, int seed = 7)
    {
        // A try count of 1 gives a regular tower instead of the tutorial one, as the first test
        // checks.
        PlayerPrefs.SetInt("TryCount", tryCount);
        PlayerPrefs.SetInt("LevelNumber", level);
        Relaunch();
        // Seeded after Relaunch and before StartPlaying, so the random tower layout is the same on
        // every run.
        UnityEngine.Random.InitState(seed);
        StartPlaying();
    }

    /// <summary>One unit down the tower, with time for the camera to follow.</summary>
    private void StepDown()
    {
        // Targets one unit below the lower of the ball and a point two units above the camera, so
        // the ball never drops from far above the view. With the camera at 0, a ball at 3 gives
        // min(3, 2) - 1 = 1, and a ball at -4 gives -5.
        Move(0, Math.Min(Ball.position.y, CamY + 2) - 1);
        Do("wait 0.2");
    }

    /// <summary>Goes down until the finish trigger is just below, then rests the ball in it.</summary>
    private void ReachFinish()
    {
        // Stops after at most 100 steps, or once the ball's height minus one is within 0.9 above
        // the finish. With the finish at -20, a ball at -18 gives -19 > -19.1 and steps again; a
        // ball at -19 gives -20 and stops.
        for (int i = 0; i < 100 && (Finish == null || Ball.position.y - 1 > Finish.transform.position.y + 0.9f); i++) StepDown();
        Move(0, Finish.transform.position.y);
    }

    /// <summary>Goes down until an open portal is in view and moves the ball into it.</summary>
    private Collider2D UseNextPortal()
    {
        for (int i = 0; i < 100; i++)
        {
            // Counts only enabled colliders, since a faded portal disables its collider, and only
            // those higher than seven units below the camera. The highest such portal is taken, so
            // portals are used from the top down.
            var portal = Tagged("Portal").Where(p => p.enabled && p.transform.position.y > CamY - 7)
                .OrderByDescending(p => p.transform.position.y).FirstOrDefault();
            if (portal != null)
            {
                Move(portal.transform.position.x, portal.transform.position.y);
                return portal;
            }
            StepDown();
        }
        // Assert.Fail throws, so the return below only satisfies the compiler.
        Assert.Fail("no portal came into view");
        return null;
    }

    /// <summary>The ball into the dead zone at the view's bottom.</summary>
    private void GameOver() => Move(0, CamY - 8.5f, -5);

    /// <summary>
    /// The highest block tagged Destroyable; First throws if none is left.
    /// </summary>
    private Collider2D TopBlock => Tagged("Destroyable").OrderByDescending(c => c.transform.position.y).First();

    [Fact]
    public void Play_BuildsTutorialTowerFirstThenThreePartsFadesMenuAndShowsGameplay()
    {
        // Preferences are fresh, so the first press builds the tutorial tower.
        Do("press PlayButton");
        Do("wait 1");
        Assert.NotNull(Parts[0].GetComponent<TutorialPart>());
        Assert.False(Scene.Panels["menu"].activeSelf);
        Assert.True(Scene.Panels["gameplay"].activeSelf);
        Assert.Equal(1f, Scene.Panels["gameplay"].GetComponent<CanvasGroup>().alpha);
        Assert.True(Scene.Hexagon.isRunning);

        PlayerPrefs.SetInt("TryCount", 1);
        Relaunch();
        Do("press PlayButton");
        var parts = Parts;
        Do("press PlayButton");
        // Arrays compare element by element, so the second press must keep the same part objects
        // rather than build a new tower.
        Assert.Equal(parts, Parts);
        Assert.Empty(Scene.TowerParts.GetComponentsInChildren<TutorialPart>());
        // Parts are stacked two units apart, starting at -1 and going down.
        Assert.Equal(new[] { -1f, -3f, -5f }, Parts.Take(3).Select(p => p.transform.position.y));
        Assert.True(Tagged("Destroyable").Length > 6);
    }

    [Fact]
    public void TowerGeneration_AddsPartsWithSidePortalsUntilTheFinishAtTheLevelLength()
    {
        PlayFrom(1);
        int partsAtStart = Parts.Length;
        // No finish exists at the start; it appears only once generation reaches the level length.
        Assert.Null(Finish);
        ReachFinish();
        Do("wait 0.5");

        var regular = Parts.Where(p => p.GetComponentInChildren<FinishBlock>() == null).ToArray();
        var finishPart = Parts.Single(p => p.GetComponentInChildren<FinishBlock>() != null);
        Assert.True(partsAtStart < Parts.Length);
        // Level 1 has seven regular parts, matching the fixed level length checked in RulesTest.
        Assert.Equal(7, regular.Length);
        // The finish part is attached at the lowest stitch point of the regular parts.
        Assert.Equal(regular.Min(p => p.StitchPoint.position.y), finishPart.transform.position.y);
        var stitches = regular.Select(p => p.StitchPoint.position.y).ToList();
        var portals = Tagged("Portal").Select(p => p.transform.position).ToArray();
        Assert.NotEmpty(portals);
        // Each portal sits two units to one side of the centre.
        Assert.All(portals, p => Assert.Equal(2f, Math.Abs(p.x)));
        // Each portal's height must exactly equal a stitch point's height, so portals sit at part
        // joins.
        Assert.All(portals, p => Assert.Contains(p.y, stitches));
        // At score 0 a pack's portals are both sides or none.
        Assert.Equal(portals.Count(p => p.x < 0), portals.Count(p => p.x > 0));
    }

    [Fact]
    public void TapBlock_BreaksItScoresOneWithEffectsSoundAndBlinkingLabels()
    {
        // The score label shows the stored best plus the run's score, so one broken block reads
        // 11.
        PlayerPrefs.SetInt("HighScore", 10);
        PlayFrom(1);
        var block = TopBlock;
        var at = block.transform.position;
        Tap(at);

        // Unity's overloaded == treats a destroyed object as null even though the C# reference
        // remains, so Assert.Null would not detect the destruction.
        Assert.True(block == null);
        Assert.Equal(1, Scene.Hexagon.Score);
        Assert.Equal("11", Scene.ScoreText.text);
        // The test takes a tint and an enlarged scale as the sign of the blinking label.
        Assert.NotEqual(Color.white, Scene.ScoreText.color);
        Assert.True(Scene.ScoreText.transform.localScale.x > 1);
        Assert.True(Printed("[Audio] hit 1"));
        var effects = GameObject.Find("EffectsManager").transform;
        var names = Enumerable.Range(0, effects.childCount).Select(i => effects.GetChild(i)).ToList();
        Assert.Contains(names, t => t.name.StartsWith("ScorePlus1") && t.gameObject.activeSelf);
        // The particles appear exactly at the broken block's position.
        Assert.Contains(names, t => t.name.StartsWith("BlockParticles") && t.position == at);
        Assert.Contains(names, t => t.name.StartsWith("TapEffect") && t.gameObject.activeSelf);
    }

    [Fact]
    public void Tutorial_PausesOnTheTargetThenAllBlocksBreak()
    {
        Do("press PlayButton");
        Do("wait 1");
        var hand = GameObject.Find("Hand");
        var body = Scene.Hexagon.GetComponent<Rigidbody2D>();
        Assert.NotNull(hand);
        // The hand points at the tutorial target, and the ball stays static until the target is
        // tapped.
        Assert.Equal(new Vector3(0, -2, 0), hand.transform.position);
        Assert.Equal(RigidbodyType2D.Static, body.bodyType);
        // A tap off the target, at x = 1, scores nothing.
        Do("tap 1 -2");
        Assert.Equal(0, Scene.Hexagon.Score);

        Do("tap 0 -2");
        Do("wait 0.2");
        Assert.Equal(1, Scene.Hexagon.Score);
        // After the target tap, the ball turns dynamic and the hand hides.
        Assert.Equal(RigidbodyType2D.Dynamic, body.bodyType);
        Assert.False(hand.activeSelf);
        // Once the tutorial ends, the same off-target tap breaks a block.
        Do("tap 1 -2");
        Assert.Equal(2, Scene.Hexagon.Score);
    }

    [Fact]
    public void Portal_AbsorbsScoresThreeSlowsTimeReleasesAtTopAndFades()
    {
        PlayFrom(1);
        var portal = UseNextPortal();
        // Another portal that is still enabled, kept to check that its own timer keeps running
        // after the used one is gone.
        var timed = Tagged("Portal").First(p => p.enabled);
        // Entering a portal scores three.
        Assert.Equal(3, Scene.Hexagon.Score);
        Do("wait 0.5");
        // Half a second later the ball is at the release point.
        Assert.Equal(GameObject.Find("ReleasePoint").transform.position, Ball.position);
        Assert.True(GameObject.Find("LeftPart").transform.localScale.x > 0);
        Do("wait 0.3");
        // Slow motion begins after the release.
        Assert.True(Time.timeScale < 0.5f);
        Tap(TopBlock.transform.position);
        // A tap during slow motion raises the score from 3 to 5.
        Assert.Equal(5, Scene.Hexagon.Score);

        Do("wait 2");
        Assert.Equal(1f, Time.timeScale);
        // The used portal has been destroyed, while the other survives until its own timer ends
        // within the next five seconds.
        Assert.True(portal == null);
        Assert.True(timed != null && timed.enabled);
        Do("wait 5");
        Assert.True(timed == null);
    }

    [Fact]
    public void SecondPortalDuringSlowMotion_StillReturnsToNormalTime()
    {
        PlayFrom(1, 4);
        UseNextPortal();
        Do("wait 0.8");
        Assert.True(Time.timeScale < 0.5f);
        // A second portal, entered while time is still slowed.
        UseNextPortal();
        Do("wait 0.8");
        Assert.True(Time.timeScale < 0.5f);

        Do("wait 4");
        // Four seconds later time is back to normal, even though slow motion was started a second
        // time.
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void FivePortals_GivePerfectStateWithLookIndicatorFiveAPortalAndCooldown()
    {
        // Level 5 with seed 4 gives six portals close together; each slow motion ends before the next portal.
        PlayFrom(1, 5, 4);
        // Four portals with two-second waits, so each slow motion ends before the next; four
        // portals are not enough for the perfect state.
        for (int i = 0; i < 4; i++)
        {
            UseNextPortal();
            Do("wait 2");
        }
        Assert.False(Scene.Hexagon.IsInPerfectState);
        UseNextPortal();
        // The fifth portal switches the perfect state on at once.
        Assert.True(Scene.Hexagon.IsInPerfectState);
        Do("wait 2");
        var left = GameObject.Find("LeftPart").transform;
        var particles = Scene.Hexagon.GetComponentInChildren<ParticleSystem>();
        Assert.True(particles.isPlaying);
        // The perfect sprite is fully shown and the ball's own sprite fully hidden.
        Assert.Equal(1f, GameObject.Find("PerfectSprite").GetComponent<SpriteRenderer>().sharedMaterial.GetFloat("_Opacity"));
        Assert.Equal(0f, Scene.Hexagon.GetComponent<SpriteRenderer>().sharedMaterial.GetFloat("_Opacity"));
        Assert.True(left.localScale.x > 1);
        int score = Scene.Hexagon.Score;
        UseNextPortal();
        // In the perfect state a portal adds five instead of three.
        Assert.Equal(score + 5, Scene.Hexagon.Score);

        // Nine seconds later the cooldown has ended the perfect state, the particles and the side
        // scale.
        Do("wait 9");
        Assert.False(Scene.Hexagon.IsInPerfectState);
        Assert.False(particles.isPlaying);
        Assert.Equal(0f, left.localScale.x);
    }

    [Fact]
    public void Impact_MovesProgressAndHardHitShakesDistortsAndSounds()
    {
        PlayFrom(1);
        Do("wait 1.5");
        // Distinct block heights from the top down: index 0 is the top row and index 3 the fourth.
        var blocks = Tagged("Destroyable").Select(c => c.transform.position.y).Distinct().OrderByDescending(y => y).ToList();
        // A landing with no downward speed moves the progress bar but plays no drop sound.
        Move(0, blocks[0]);
        float soft = Scene.ProgressBar.value;
        Assert.True(soft > 0);
        Assert.False(Printed("[Audio] dropped"));

        // Landing on the fourth row at a vertical speed of -20 counts as a hard hit.
        Move(0, blocks[3], -20);
        Assert.True(Scene.ProgressBar.value > soft);
        Assert.True(Printed("[Audio] dropped 1"));
        Assert.Equal(2f, TopBlock.GetComponent<SpriteRenderer>().sharedMaterial.GetFloat("_VertexDistortSize"));
        Do("wait 0.1");
        // Camera shake moves the camera off x = 0.
        Assert.NotEqual(0f, Scene.Camera.transform.position.x);
    }

    [Fact]
    public void GameOver_SavesStatisticsShowsPanelAdResetsBallAndMuffles()
    {
        PlayFrom(1);
        // One block (1 point) plus one portal (3 points) gives the saved score of 4 checked below.
        Tap(TopBlock.transform.position);
        UseNextPortal();
        Do("wait 2");
        Move(0, TopBlock.transform.position.y);
        GameOver();

        Assert.Equal(1, PlayerPrefs.GetInt("TimesPlayed"));
        Assert.Equal(4, PlayerPrefs.GetInt("Score"));
        Assert.Equal(1, PlayerPrefs.GetInt("NumberOfBlocksDestroyed"));
        Assert.Equal(1, PlayerPrefs.GetInt("NumberOfPortalsUsed"));
        // The try count rises from the 1 set by PlayFrom to 2.
        Assert.Equal(2, PlayerPrefs.GetInt("TryCount"));
        Assert.True(Scene.Panels["gameover"].activeSelf);
        Assert.True(Scene.ProgressBar.value > 0);
        // The label is the floor of progress times 100, followed by a fixed suffix; progress 0.437
        // gives 43.
        Assert.Equal($"{Mathf.FloorToInt(Scene.ProgressBar.value * 100)}% 完成",
            GameObject.Find("CompletePercentage").GetComponent<UnityEngine.UI.Text>().text);
        Assert.True(Printed("[Android] ShowInters()"));
        Assert.True(Printed("[Audio] gameover 1"));
        var body = Scene.Hexagon.GetComponent<Rigidbody2D>();
        Assert.False(body.simulated);
        // The ball is stopped and taken out of physics, and the score is reset.
        Assert.Equal(Vector2.zero, body.velocity);
        Assert.Equal(0, Scene.Hexagon.Score);
        Do("wait 1.2");
        var filter = GameObject.Find("Soundtrack").GetComponent<AudioLowPassFilter>();
        Assert.True(filter.enabled);
        // The cutoff is compared to one decimal place.
        Assert.Equal(300f, filter.cutoffFrequency, 1);
    }

    [Fact]
    public void Replay_ClearsTowerReturnsToMenuAndPlaysAgain()
    {
        PlayFrom(1);
        Tap(TopBlock.transform.position);
        // Steps down only until the finish exists, without entering it, so the run ends in game
        // over.
        for (int i = 0; i < 100 && Finish == null; i++) StepDown();
        GameOver();
        // Play log lines are counted before the replay, so the check below can expect exactly one
        // more.
        int plays = CountPrinted("UIManager_Play=");
        Do("press ReplayBtn");
        Do("wait 1");
        Assert.Equal(plays + 1, CountPrinted("UIManager_Play="));
        Assert.False(Printed("UIManager_OnNextButton"));
        Assert.False(Scene.Panels["gameover"].activeSelf);
        Assert.True(Scene.Panels["menu"].activeSelf);
        Assert.Equal(0, Scene.TowerParts.childCount);
        // The ball is put back two units above the camera, compared to three decimals.
        Assert.Equal(CamY + 2, Ball.position.y, 3);

        Do("press PlayButton");
        Do("wait 1");
        Assert.True(Scene.Panels["gameplay"].activeSelf);
        Assert.NotEmpty(Tagged("Destroyable"));
        Tap(TopBlock.transform.position);
        Assert.Equal(1, Scene.Hexagon.Score);
    }

    [Fact]
    public void LevelComplete_AfterASecondInFinish_SavesLevelAndBestAsksReviewAndFinishBlockStartsNext()
    {
        // One tapped block raises the best from 149 to 150, the value that brings the review
        // request.
        PlayerPrefs.SetInt("HighScore", 149);
        PlayFrom(1);
        Tap(TopBlock.transform.position);
        ReachFinish();
        // Half a second in the finish is not enough; after a further 0.6 seconds the one-second
        // mark has passed.
        Do("wait 0.5");
        Assert.Equal(1, PlayerPrefs.GetInt("LevelNumber"));
        Assert.False(Scene.Panels["levelcomplete"].activeSelf);

        Do("wait 0.6");
        Assert.Equal(2, PlayerPrefs.GetInt("LevelNumber"));
        Assert.True(Scene.Panels["levelcomplete"].activeSelf);
        Assert.Equal(150, PlayerPrefs.GetInt("HighScore"));
        Assert.True(Printed("[PlayGames] ReportScore 150"));
        Assert.True(Printed("[iOSReviewRequest] Request"));
        var block = GameObject.Find("FinishBlock");
        // The finish block becomes tappable by taking the Destroyable tag.
        Assert.Equal("Destroyable", block.tag);

        Tap(block.transform.position);
        Do("wait 1");
        Assert.True(block == null);
        Assert.True(Scene.Panels["menu"].activeSelf);
        Do("press PlayButton");
        // A level 2 tower has 10 parts, the fixed length checked in RulesTest.
        Assert.Equal(10, Scene.Hexagon.totalTowerPartCount);
        Assert.Equal("2", GameObject.Find("LevelNumberPlay").GetComponent<UnityEngine.UI.Text>().text);
    }

    [Fact]
    public void Destroyer_RemovesBlocksPassingTheTopButNotPlayerPortalOrUndestroyable()
    {
        PlayFrom(1, 4);
        // Blocks above -3 are those at the top of the tower.
        var top = Tagged("Destroyable").Where(c => c.transform.position.y > -3).ToList();
        var portal = Tagged("Portal").OrderByDescending(p => p.transform.position.y).First();
        top[0].tag = "Undestroyable"; // as a designer would tag a block to keep
        // Steps until the top portal is at least ten units above the camera, with at most 40
        // steps. With the portal at -4, the loop ends once the camera is at -14 or lower.
        for (int i = 0; i < 40 && CamY + 9 > portal.transform.position.y - 1; i++) StepDown();
        // Lifting the ball ten units above the camera checks that the ball survives as well.
        Move(0, CamY + 10);

        Assert.True(top[0] != null);
        Assert.All(top.Skip(1), c => Assert.True(c == null));
        Assert.True(portal != null);
        Assert.True(Scene.Hexagon != null);
    }

    [Fact]
    public void Interstitial_ShowsAtGameOverAndLevelCompleteOnlyAfterTheAdTimer()
    {
        PlayFrom(1);
        GameOver();
        // A game over right after the start shows no interstitial, because the ad timer has not
        // run out.
        Assert.False(Printed("[MoPub] ShowInterstitialAd"));

        Do("press ReplayBtn");
        Do("wait 1");
        StartPlaying();
        // Ten seconds of play let the timer expire, so this game over shows one ad.
        Do("wait 10");
        GameOver();
        Assert.Equal(1, CountPrinted("[MoPub] ShowInterstitialAd test-interstitial"));

        Do("press ReplayBtn");
        Do("wait 1");
        StartPlaying();
        Do("wait 10");
        ReachFinish();
        Do("wait 1.2");
        // After another ten seconds, finishing the level shows the second ad.
        Assert.Equal(2, CountPrinted("[MoPub] ShowInterstitialAd test-interstitial"));
    }

    [Fact]
    public void TutorialComplete_IsSetOnceATryHasBeenCounted()
    {
        // No preferences are set, so this run is the tutorial.
        StartPlaying();
        GameOver();
        Assert.Equal(1, PlayerPrefs.GetInt("TryCount"));
        // Game over counts the try but leaves TutorialComplete unset until Replay is pressed.
        Assert.False(PlayerPrefs.HasKey("TutorialComplete"));
        Do("press ReplayBtn");
        Assert.Equal(1, PlayerPrefs.GetInt("TutorialComplete"));
    }
}
