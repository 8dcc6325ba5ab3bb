/*
 * Tests start-up and the level gallery. The start-up test checks the log for each service's
 * initialisation and that the fetch answer comes only after extra frames. The gallery tests read
 * the scroll content, tile flags, sticky chapter header, chapter map and lock message after
 * StartGame, some with MaxLevel and FinishAmount stored beforehand. Scrolling and tapping go
 * through host commands, and tiles are found by the name Tile# plus their level.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests : World
{
    [Fact]
    public void StartUpInitialisesTheServicesAndAnswersTheFetchThreeSecondsLater()
    {
        StartGame();
        Assert.True(Logged("GG0StatisticsManager.init()"));
        Assert.True(Logged("upload19Statistics(True, 200)"));
        Assert.True(Logged("GG0BuySDKManager.init("));
        Assert.True(Logged("GG0SubsManager.init("));
        Assert.True(Logged("OnQueryAllSubsPurchasesFinish 1"));
        Assert.True(Logged("UpdateVIP"));
        Assert.True(Logged("AdsManager bannerView.OnAdLoaded"));
        Assert.True(Logged("AdsManager interstitial.OnAdLoaded"));
        Assert.True(Logged("RewardBasedVideoAd.Instance.OnAdLoaded"));
        Assert.True(Logged("[GameAnalytics] initialised"));
        Assert.True(Logged("poly_enter"));
        Assert.True(Logged("IAPManager OnInitialized"));
        // StartGame's second of frames is not enough for the fetch answer; the extra 2.1 seconds
        // are.
        Assert.False(Logged("OnFetchFinish"));
        Run("wait 2.1");
        Assert.True(Logged("ABTestManager OnFetchFinish:1"));
        // Fails on any log line that starts with Error.
        NoException();
    }
}

public class GalleryTests : World
{
    static GridButton TileOf(int level) => Get<GridButton>("Tile#" + level);

    [Fact]
    public void GalleryShowsRowsOfTwoWithChapterTitlesLocksAndBadges()
    {
        StartGame();
        // Walks the active objects from Content, skips Content itself, keeps only its direct
        // children, and turns each row clone into "row" and each title into its text.
        string[] content = Host.Active(new[] { Host.Find("Content") }).Skip(1)
            .Where(o => o.transform.parent.name == "Content").Select(o => o.name == "Row(Clone)" ? "row" : o.GetComponentInChildren<Text>().text).ToArray();
        // Ten rows of two hold levels 1 to 20, then the chapter 2 title reads 0/3 before ten more
        // rows, then the chapter 3 title reads 0/6 before the last five rows.
        Assert.Equal(Enumerable.Repeat("row", 10).Append("0/3").Concat(Enumerable.Repeat("row", 10)).Append("0/6").Concat(Enumerable.Repeat("row", 5)), content);
        Assert.Equal(50, Run("show").Split('\n').Count(line => line.Trim() == "Tile"));
        Assert.Equal("21", TileOf(21).indexText.text);
        for (int level = 1; level <= 50; level++)
        {
            GridButton tile = TileOf(level);
            // With no progress tiles past 20 are locked. Among open tiles, levels 4, 9, 14 and 19
            // show the VIP button and multiples of 5 show the ad button.
            Assert.Equal(level > 20, tile.lockObj.activeSelf);
            Assert.Equal(level <= 20 && level > 3 && level % 5 == 4, tile.vipBtn.activeSelf);
            Assert.Equal(level <= 20 && level % 5 == 0, tile.adBtn.activeSelf);
            // Only tiles 1 to 40 have images at start.
            Assert.Equal(level <= 40, tile.image.sprite != null);
        }
        Assert.Equal("001", TileOf(1).image.sprite.name);
    }

    [Fact]
    public void ScrollingHandsTheHeaderToTheChapterAndLoadsImagesNearTheView()
    {
        StartGame();
        Run("scroll 5200");
        // At 5200 chapter 2's title has passed the top, so its text sits in HeaderText2 at 0 and
        // HeaderText1 is pushed up to 80.
        Assert.Equal("My Gallery", Get<Text>("HeaderText1").text);
        Assert.Equal("0/3", Get<Text>("HeaderText2").text);
        Assert.Equal(80, Host.Find("HeaderText1").transform.localPosition.y);
        Assert.Equal(0, Host.Find("HeaderText2").transform.localPosition.y);
        Run("scroll 8000");
        // At 8000 tiles 1 to 10 are far from view and drop their images, while tiles 11 to 50 have
        // theirs.
        Assert.Null(TileOf(10).image.sprite);
        Assert.NotNull(TileOf(11).image.sprite);
        Assert.NotNull(TileOf(50).image.sprite);
    }

    [Fact]
    public void IncomingTitlePushesThePreviousHeaderTextOut()
    {
        StartGame();
        // Chapter 2's title stands at -5050; 40 units before the top it takes over the header.
        Run("scroll 5040");
        // 30 of the 40 units have passed, so both texts have moved 30 up from 0 and -80, to 30 and
        // -50.
        Assert.Equal(30, Host.Find("HeaderText1").transform.localPosition.y, 3);
        Assert.Equal(-50, Host.Find("HeaderText2").transform.localPosition.y, 3);
        Run("scroll 0");
        Assert.Equal(0, Host.Find("HeaderText1").transform.localPosition.y);
        // Back at the top, HeaderText2 waits above at 80.
        Assert.Equal(80, Host.Find("HeaderText2").transform.localPosition.y);
    }

    [Fact]
    public void AfterARestartTheGalleryScrollsToTheChapterOfTheHighestFinishedLevel()
    {
        PlayerPrefs.SetInt("MaxLevel", 25);
        PlayerPrefs.SetInt("FinishAmount", 3);
        StartGame();
        // MaxLevel 25 lies in chapter 2, so the content opens scrolled to 5075 and the header
        // shows FinishAmount out of 3.
        Assert.Equal(5075, Host.Find("Content").transform.localPosition.y);
        Assert.Equal("3/3", Get<Text>("HeaderText2").text);
        // Three finished works unlock tile 21, which the tap test below says needs three.
        Assert.False(TileOf(21).lockObj.activeSelf);
    }

    [Fact]
    public void ChaptersMapLevelsFromTheTableRows()
    {
        StartGame();
        var map = GameController.instance.lv2Chapter;
        // Level 0 also maps to chapter 1, and the pairs 20/21 and 40/41 are the chapter edges.
        Assert.Equal(new[] { 1, 1, 1, 2, 2, 3, 3 }, new[] { 0, 1, 20, 21, 40, 41, GameController.MAXLEVEL }.Select(l => map[l]));
    }

    [Fact]
    public void TappingALockedTileTellsHowManyMoreToFinish()
    {
        StartGame();
        Run("tap Tile#21");
        Assert.Equal("Complete 3 more artworks\nto unlock", Get<Text>("MsgText").text);
        // activeImage stays 0, so the locked tile opens no picture.
        Assert.Equal(0, GameController.activeImage);
    }
}
