/*
 * Checks the menu after a launch with a stored best of 42 and level 3. Its texts are in Chinese
 * and show both values, a banner is created and shown, the best score goes to Play Games, and the
 * camera view is shortened.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LaunchTest : GameTest
{
    [Fact]
    public void Launch_ShowsMenuInChineseWithStoredBestAndBanner()
    {
        PlayerPrefs.SetInt("HighScore", 42);
        PlayerPrefs.SetInt("LevelNumber", 3);
        Relaunch();
        Do("wait 3");

        var texts = Object.FindObjectsOfType<GameObject>().Where(g => g.transform.parent == null)
            .SelectMany(g => g.GetComponentsInChildren<UnityEngine.UI.Text>(true)).Select(t => t.text).ToList();
        Assert.Contains("点击开始", texts);
        Assert.Contains("42", texts);
        Assert.Contains("3", texts);
        Assert.DoesNotContain("TAP TO PLAY", texts);
        Assert.True(Printed("[MoPub] CreateBanner"));
        Assert.True(Printed("[Android] ShowBanner()"));
        Assert.True(Printed("[PlayGames] ReportScore 42"));
        Assert.Equal(0.912f, Scene.Camera.rect.height);
    }
}
