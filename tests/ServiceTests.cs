/*
 * Tests the game's service hooks: the focus-loss session and level reports, the A/B fetch and its
 * stored switch, the eight-hour fetch and report timers, the tip star rows, the analytics
 * progression overloads and the camera and puzzle scale. Most tests start the game through World,
 * drive it with host commands or direct calls, and read back the engine log, player prefs and
 * scene objects. Timers are moved by writing their stored marks into player prefs. The session
 * clock's mark is a private static field, so it is set by reflection. No test waits the real
 * hours.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GameAnalyticsSDK;
using GameAnalyticsSDK.Events;
using UnityEngine;
using Xunit;

public class ServiceTests : World
{
    /// <summary>
    /// Current time in whole seconds: the timestamp is divided by 1000, so it is read as
    /// milliseconds, in the same unit as the stored fetch and upload marks.
    /// </summary>
    static int Now => (int)(Timestamp.getTimestamp() / 1000);

    /// <summary>Puts the session clock's mark the given seconds back.</summary>
    static void MarkClock(int secondsAgo) => typeof(GameController).GetField("dLastExitTime", BindingFlags.NonPublic | BindingFlags.Static)
        .SetValue(null, System.DateTime.Now.AddSeconds(-secondsAgo).Ticks.ToString());

    [Fact]
    public void LosingFocusReportsTheSessionAndTheHighestLevelAndRegainingItRestartsTheClock()
    {
        // The level in the poly_level report comes from MaxLevel, not from play.
        PlayerPrefs.SetInt("MaxLevel", 12);
        StartGame();
        // With the mark 42 seconds back, the quit report carries 42 as the elapsed session
        // seconds.
        MarkClock(42);
        Run("focus off");
        Assert.True(Logged("upload103Statistics(1838, poly_quit, 42, , )"));
        Assert.True(Logged("upload103Statistics(1838, poly_level, 12, , )"));
        MarkClock(42);
        // Regaining focus restarts the clock even though the mark was set back again, so the next
        // loss reports 0 instead of 42.
        Run("focus on", "focus off");
        Assert.True(Logged("poly_quit, 0, , )"));
    }

    [Fact]
    public void GetGameSecondMovesItsMark()
    {
        MarkClock(10);
        // The first read gives the 10 seconds since the mark and moves the mark to now, so an
        // immediate second read gives 0.
        Assert.Equal(10, GameController.GetGameSecond());
        Assert.Equal(0, GameController.GetGameSecond());
    }

    [Fact]
    public void TheABTestSwitchedOnStoresTheTipsAndTheNextStartSkipsTheFetch()
    {
        // The fetch in this world answers with these values; World clears the variable before each
        // test.
        System.Environment.SetEnvironmentVariable("ABTEST_VALUES", "function_switch=1");
        StartGame();
        // StartGame already ran a second of frames, so 2.1 more take the total past the three
        // seconds after which the fetch answers.
        Run("wait 2.1");
        Assert.True(Logged("GG0ABTestManager.fectch(ABTestManager, OnFetchFinish, [747], 1, 200)"));
        Assert.Equal("1", PlayerPrefs.GetString("GameGG0RemoteConfig.LocalData.function_switch"));
        Assert.Equal(1, PlayerPrefs.GetInt("ShowTips"));
        Assert.True(Logged("[GameAnalytics] progression Start tabB"));
        Assert.True(GameInit.IsShowColorTip());
        // After the restart the switch is read back from the stored prefs, so ten seconds pass
        // with no fetch and the tip stays on.
        Restart();
        Run("wait 10");
        Assert.False(Logged("ABTestManager Fetch"));
        Assert.True(GameInit.IsShowColorTip());
    }

    [Fact]
    public void TheABTestOtherwiseStoresNoTipsAndDropsAKeyNoLongerServed()
    {
        System.Environment.SetEnvironmentVariable("ABTEST_VALUES", "function_switch=0");
        StartGame();
        Run("wait 2.1");
        Assert.Equal("0", PlayerPrefs.GetString("GameGG0RemoteConfig.LocalData.function_switch"));
        Assert.Equal(0, PlayerPrefs.GetInt("ShowTips", -1));
        Assert.True(Logged("[GameAnalytics] progression Start tabA"));
        Assert.False(GameInit.IsShowColorTip());
        // Without ABTEST_VALUES the next fetch serves no function_switch key, so one frame later
        // the stored pref is removed, yet GetStringValue still gives 0.
        System.Environment.SetEnvironmentVariable("ABTEST_VALUES", null);
        ABTestManager.Instance.Fetch();
        Engine.Frame();
        Assert.False(PlayerPrefs.HasKey("GameGG0RemoteConfig.LocalData.function_switch"));
        Assert.Equal("0", ABTestManager.Instance.GetStringValue("function_switch"));
    }

    [Fact]
    public void TheABTestLoopFetchesAgainOnlyOnceEightHoursHavePassed()
    {
        StartGame();
        Run("wait 3");
        // A mark 30 seconds short of eight hours ago keeps the loop from fetching in the next two
        // seconds; only the start-up fetch counts.
        PlayerPrefs.SetInt("CompanySDK.LastFectchTime", Now - 8 * 3600 + 30);
        Run("wait 2");
        Assert.Equal(1, Count("ABTestManager Fetch"));
        // One second past eight hours, the loop fetches within a minute and stores the current
        // time as the new mark.
        PlayerPrefs.SetInt("CompanySDK.LastFectchTime", Now - 8 * 3600 - 1);
        Run("wait 60");
        Assert.Equal(2, Count("ABTestManager Fetch"));
        Assert.True(PlayerPrefs.GetInt("CompanySDK.LastFectchTime") >= Now - 1);
    }

    [Fact]
    public void The19ReportSaysNewUserOnlyOnTheVeryFirstLaunchAndIsSentAgainAfterEightHours()
    {
        StartGame();
        // The very first launch reports True and stores its upload time.
        Assert.Equal(1, Count("upload19Statistics(True, 200)"));
        Assert.True(PlayerPrefs.GetInt("CompanySDK.LastUpload19Time") >= Now - 1);
        PlayerPrefs.SetInt("CompanySDK.LastUpload19Time", Now - 8 * 3600 + 30);
        // At 30 seconds short of eight hours, 15.5 seconds of waiting bring no second report.
        Run("wait 15.5");
        Assert.Equal(1, Count("upload19Statistics"));
        PlayerPrefs.SetInt("CompanySDK.LastUpload19Time", Now - 8 * 3600 - 1);
        Run("wait 60");
        // The resend after eight hours still says True, because this is the same first run.
        Assert.Equal(2, Count("upload19Statistics(True, 200)"));
        Restart();
        // The restarted game is no longer on its first launch, so it reports False.
        Assert.True(Logged("upload19Statistics(False, 200)"));
    }

    [Fact]
    public void AStoredLastLoginDayMakesEvenTheFirstLaunchAnOldUser()
    {
        // A stored last login day alone makes the launch count as an old user.
        PlayerPrefs.SetString("sLastLoginDay", "20260101");
        StartGame();
        Assert.True(Logged("upload19Statistics(False, 200)"));
        Assert.True(Logged("GG0BuySDKManager.init(1835, YOUR_APP_ID, YOUR_APP_KEY, YOUR_APP_SECRET, True)"));
    }

    /// <summary>Each row's value from its stars: 0 the empty star, 1 the top star, 2 and 3 both, 2 at 60%.</summary>
    static int[] TipRows() => Enumerable.Range(1, 5).Select(i =>
    {
        var stars = Host.Find("TipRow" + i).GetComponent<GameObjContainer>();
        GameObject empty = stars.GetGameObj(0), half = stars.GetGameObj(1), top = stars.GetGameObj(2);
        // The checks run in this order, so an active empty star means 0 whatever the other stars
        // show.
        if (empty.activeSelf) return 0;
        if (!half.activeSelf) return 1;
        return half.transform.localScale.x == 0.6f ? 2 : 3;
    }).ToArray();

    [Fact]
    public void SceneEventsCallChangeTipAndPlayParticlesByName()
    {
        StartGame();
        // Level 7 fills two rows and leaves 1 in the third: 7 = 3 + 3 + 1.
        Run("send TipUI ChangeTip 7");
        Assert.Equal(new[] { 3, 3, 1, 0, 0 }, TipRows());
        Run("send Particles PlayParticles");
        GameObject particles = Host.Find("Particles");
        // PlayParticles moves the object to the root and centres it before playing its child
        // system.
        Assert.Null(particles.transform.parent);
        Assert.Equal(Vector2.zero, ((RectTransform)particles.transform).anchoredPosition);
        Assert.True(Get<ParticleSystem>("Particle").isPlaying);
    }

    [Fact]
    public void ChangeTipSplitsALevelOverTheRows()
    {
        StartGame();
        TipUICtrl tips = TipUICtrl.instance;
        // 8 = 3 + 3 + 2, and 13 = 3 + 3 + 3 + 3 + 1 below.
        tips.ChangeTip(8);
        Assert.Equal(new[] { 3, 3, 2, 0, 0 }, TipRows());
        tips.ChangeTip(13);
        Assert.Equal(new[] { 3, 3, 3, 3, 1 }, TipRows());
        // Past 15 the top row's value is out of range and its stars stay as they were.
        tips.ChangeTip(17);
        Assert.Equal(new[] { 3, 3, 3, 3, 1 }, TipRows());
    }

    [Fact]
    public void EveryProgressionOverloadReachesTheWrapperWithAScoreOnlyWhereGiven()
    {
        var fields = new Dictionary<string, object>();
        GA_Progression.NewEvent(GAProgressionStatus.Start, "w", fields);
        GA_Progression.NewEvent(GAProgressionStatus.Start, "w", "x", fields);
        GA_Progression.NewEvent(GAProgressionStatus.Start, "w", "x", "y", fields);
        // A score of 0 is still printed, so a given score is told from none by the overload, not
        // by its value.
        GA_Progression.NewEvent(GAProgressionStatus.Complete, "w", 0, fields);
        GA_Progression.NewEvent(GAProgressionStatus.Complete, "w", "x", 5, fields);
        GA_Progression.NewEvent(GAProgressionStatus.Fail, "w", "x", "y", 7, fields);
        // The log holds only these six lines because this test never starts the game.
        Assert.Equal(new[]
        {
            "[GameAnalytics] progression Start w", "[GameAnalytics] progression Start w/x", "[GameAnalytics] progression Start w/x/y",
            "[GameAnalytics] progression Complete w score 0", "[GameAnalytics] progression Complete w/x score 5",
            "[GameAnalytics] progression Fail w/x/y score 7",
        }, Engine.Log);
    }

    [Fact]
    public void TheCameraViewportStartsASixthUpAndThePuzzleScaleIsPoint24()
    {
        StartGame();
        Rect rect = Get<Camera>("Main Camera").rect;
        Assert.Equal(1 / 6f, rect.y, 5);
        Assert.Equal(0.24f, RotationCenter.instance.transform.localScale.x, 5);
        // The instance's scale and the static fMainRootScale must agree.
        Assert.Equal(0.24f, RotationCenter.fMainRootScale, 5);
    }
}
