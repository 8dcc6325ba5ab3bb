/*
 * Plays levels end to end: opening a tile, turning the puzzle by drags or by setting
 * RotationCenter's rotation, solving it, and the result, save, back, advert and rating steps that
 * follow. Open taps a tile and runs frames until the puzzle reports that rotation has started.
 * Solve sets the rotation to identity while the button is held, so the game sees a solved puzzle
 * during a drag. Two tests reach private members of RotationCenter and triangle_mesh through
 * reflection, and the rating test calls RatingPanel's rules without starting the game. Progress is
 * set up beforehand through PlayerPrefs keys such as FinishAmount, MaxLevel and Image plus a level
 * number.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTests : World
{
    static RotationCenter Center => RotationCenter.instance;
    /// <summary>
    /// Triangles start at child index 2 of the centre, so the first two children are left out of
    /// the count; the tests index triangles from 2 in the same way.
    /// </summary>
    static int Triangles => Center.transform.childCount - 2;

    /// <summary>Opens a level and runs frames until its puzzle has started.</summary>
    void Open(int level)
    {
        Run("tap Tile#" + level);
        // The loop is capped at 600 frames, which is 10 seconds at the fixed 1/60 s per frame, so
        // a level that never starts ends the loop instead of hanging.
        for (int i = 0; i < 600 && !Center.IsStartRotation(); i++) Engine.Frame();
    }

    /// <summary>Brings the puzzle home while the button is held, then lets the result play.</summary>
    void Solve()
    {
        // Identity is the solved orientation, as the result tests check after a win.
        Center.transform.rotation = Quaternion.identity;
        // The press spans two frames because the game sees a change of the button only on the
        // frame after it; the puzzle sits at identity while the button reads as held.
        Input.pressed = true;
        Engine.Frames(2);
        Input.pressed = false;
        Run("wait 5");
    }

    [Fact]
    public void OpeningAFreeLevelFadesToItsTrianglesWithTheNewbieTipAndTheDemoTilt()
    {
        // A device whose numbers take a decimal comma still reads the data's dots.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        StartGame();
        Run("tap Tile#1");
        float darkest = 0;
        // Samples the fade's alpha before each of 40 frames and keeps the highest, so the screen
        // must go fully dark at some point during the transition.
        for (int i = 0; i < 40; i++, Engine.Frame()) darkest = Mathf.Max(darkest, Get<Image>("Fade").color.a);
        Assert.True(darkest >= 1);
        Run("wait 3");
        Assert.Equal(0, Get<CanvasGroup>("MENU").alpha);
        Assert.Equal(1, Get<CanvasGroup>("GAME").alpha);
        // Level 1's polygons have 5, 3 and 3 corners: 3 + 1 + 1 triangles.
        Assert.Equal(5, Triangles);
        // Counting from child 2, the five-cornered obj_0 supplies the first three triangles, then
        // obj_1 and obj_2 one each, so child 5 is obj_2's triangle.
        Assert.Equal(new[] { "obj_0", "obj_0", "obj_0", "obj_1", "obj_2" }, Enumerable.Range(2, 5).Select(i => Center.transform.GetChild(i).name));
        Assert.Equal(new Color(0.48f, 0.32f, 0.60f), Center.transform.GetChild(5).GetComponent<MeshRenderer>().material.color);
        Assert.True(Active("Newbie"));
        // The puzzle rests at the demo tilt Euler(10, 10, 0), to within 0.01 degrees.
        Assert.True(Quaternion.Angle(Quaternion.Euler(10, 10, 0), Center.transform.rotation) < 0.01f);
        Assert.True(Logged("poly_game_open, , 1, )"));
    }

    [Fact]
    public void AFinishedLevelOpensStraightAndShowsItsResultAgain()
    {
        PlayerPrefs.SetInt("FinishAmount", 1);
        PlayerPrefs.SetInt("Image2", 1);
        StartGame();
        Open(2);
        // A finished level opens at identity with the result shown and no newbie tip. Replaying it
        // neither adds a finish (the count stays 1) nor sets a win id.
        Run("wait 2");
        Assert.Equal(Quaternion.identity, Center.transform.rotation);
        Assert.True(Active("Amazing"));
        Assert.False(Active("Newbie"));
        Assert.Equal(1, PlayerInfo.GetFinishAmount());
        Assert.Equal(0, PlayingCtrl.GetWinID());
    }

    [Fact]
    public void DraggingTurnsThePuzzleAboutTheScreensAxesAndItCoastsAfterRelease()
    {
        PlayerPrefs.SetInt("FinishAmount", 1);
        StartGame();
        Open(1);
        Center.transform.rotation = Quaternion.Euler(40, 0, 0);
        Run("drag 130 0");
        // A horizontal drag turns about the screen's vertical axis, against the drag.
        Quaternion turned = Center.transform.rotation * Quaternion.Inverse(Quaternion.Euler(40, 0, 0));
        Assert.True(Quaternion.Angle(turned, Quaternion.AngleAxis(-10, Vector3.up)) < 0.5f);
        // Presses at the screen centre (540, 960), moves 40 pixels up over one frame and releases;
        // the rotation still changes on the frame after release.
        Input.mousePosition = new Vector3(540, 960, 0);
        Input.pressed = true;
        Engine.Frame();
        Input.mousePosition = new Vector3(540, 1000, 0);
        Engine.Frame();
        Input.pressed = false;
        Quaternion released = Center.transform.rotation;
        Engine.Frame();
        Assert.True(Quaternion.Angle(released, Center.transform.rotation) > 0.01f);
    }

    [Fact]
    public void WithColourTipsTrianglesStartDarkAndBrightenAsThePictureLinesUp()
    {
        // ABTEST_VALUES is set before StartGame; IsShowColorTip confirms colour tips are on after
        // the three-second wait.
        System.Environment.SetEnvironmentVariable("ABTEST_VALUES", "function_switch=1");
        PlayerPrefs.SetInt("FinishAmount", 1);
        StartGame();
        Run("wait 3");
        Assert.True(GameInit.IsShowColorTip());
        Open(1);
        MeshRenderer triangle = Center.transform.GetChild(2).GetComponent<MeshRenderer>();
        // Reads the triangle's full colour from its private field co by reflection, as the
        // reference for the shown colour.
        Color full = (Color)typeof(triangle_mesh).GetField("co", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(triangle.GetComponent<triangle_mesh>());
        // At the start the shown red is 0.2 of the full red, checked to four decimal places.
        Assert.Equal(0.2f * full.r, triangle.material.color.r, 4);
        Center.transform.rotation = Quaternion.Euler(30, 0, 0);
        Engine.Frames(2);
        // After turning to Euler(30, 0, 0), the expected red is 0.2 + 0.8 × 120/150 = 0.2 + 0.64 =
        // 0.84 of the full red, checked to two places.
        Assert.Equal((0.2f + 0.8f * 120 / 150f) * full.r, triangle.material.color.r, 2);
    }

    [Fact]
    public void SolvingWhileDraggingPlaysTheResultAndSavesTheLevel()
    {
        PlayerPrefs.SetInt("FinishAmount", 2);
        PlayerPrefs.SetInt("MaxLevel", 7);
        PlayerPrefs.SetInt("Image7", 1);
        // Seeds Unity's random generator so the level's random steps repeat from run to run.
        UnityEngine.Random.InitState(1);
        StartGame();
        Open(1);
        Center.transform.rotation = Quaternion.Euler(10, 10, 0);
        // From the demo tilt, a drag of 130 pixels right and 230 down brings the puzzle home
        // during the drag, and the result clip plays.
        Run("drag 130 -230");
        Assert.Equal("result", SoundCtrl.instance.otherAudio.clip.name);
        // Waits up to 300 frames, or 5 seconds at 1/60 s per frame, for the Amazing panel.
        for (int i = 0; i < 300 && !Active("Amazing"); i++) Engine.Frame();
        Assert.Equal(Quaternion.identity, Center.transform.rotation);
        Assert.Equal("Amazing", Get<Animator>("Amazing").state);
        Assert.False(Active("Frame"));
        // The frame animation starts 1.3 s after Amazing and the Next button a further 0.8 s
        // later; neither is active before its time.
        Run("wait 1.3");
        Assert.Equal("Frame", Get<Animator>("Frame").state);
        Assert.False(Active("Next"));
        Run("wait 0.8");
        Assert.Equal("NextBtn", Get<Animator>("Next").state);
        // Finishes go from 2 to 3 and level 1 is saved as finished, while MaxLevel stays 7 because
        // level 1 is below it.
        Assert.Equal(3, PlayerInfo.GetFinishAmount());
        Assert.Equal(1, PlayerPrefs.GetInt("Image1"));
        Assert.Equal(7, PlayerInfo.GetMaxFinishLevel());
        Assert.Equal(1, PlayingCtrl.GetWinID());
        Assert.Equal("3/3", Get<Text>("TitleText").text);
        Assert.Equal("3/6", Get<Text>("TitleText#2").text);
        // Chapter 2 unlocks on reaching its amount, 3; chapter 3 needs 6.
        Assert.False(Get<GridButton>("Tile#21").lockObj.activeSelf);
        Assert.True(Get<GridButton>("Tile#41").lockObj.activeSelf);
        Run("wait 1.5");
        var lit = new List<bool>();
        // For 60 frames after the result, records whether any triangle is running its effect; at
        // least one frame must show one.
        for (int i = 0; i < 60; i++, Engine.Frame()) lit.Add(Enumerable.Range(2, Triangles).Any(k => Center.transform.GetChild(k).GetComponent<triangle_mesh>().IsDoEffect()));
        Assert.Contains(true, lit);
        NoException();
    }

    [Fact]
    public void TheSolveTestLooksAtTheQuaternionsXAndYOnly()
    {
        PlayerPrefs.SetInt("FinishAmount", 1);
        StartGame();
        Open(1);
        // The button stays held throughout, so the solve check runs as it would during a drag.
        Input.pressed = true;
        // Euler(3, 0, 0) has a quaternion x of sin 1.5° ≈ 0.026 and is not solved; Euler(0, 3, 0)
        // gives the same value in y.
        Center.transform.rotation = Quaternion.Euler(3, 0, 0);
        Engine.Frames(3);
        Assert.NotEqual("result", SoundCtrl.instance.otherAudio.clip.name);
        Center.transform.rotation = Quaternion.Euler(0, 3, 0);
        Engine.Frames(3);
        Assert.NotEqual("result", SoundCtrl.instance.otherAudio.clip.name);
        // Euler(2, 2, 170) is a turn of about 170 degrees, yet its quaternion has x ≈ 0.019 and y
        // ≈ −0.016, both below 0.026, so it counts as solved and the turn about z is ignored.
        Center.transform.rotation = Quaternion.Euler(2, 2, 170);
        Engine.Frames(3);
        Assert.Equal("result", SoundCtrl.instance.otherAudio.clip.name);
    }

    [Fact]
    public void BackAfterAWinPlaysTheTileEffectAndReportsTheCompletion()
    {
        PlayerPrefs.SetInt("FinishAmount", 3);
        StartGame();
        Open(1);
        Solve();
        // The win raises finishes from 3 to 4, and Next leads back to the menu.
        Run("tap Next", "wait 2");
        Assert.Equal(1, Get<CanvasGroup>("MENU").alpha);
        GridButton tile = Get<GridButton>("Tile#1");
        // A win effect is instantiated under the tile, and the tile now shows its picture instead
        // of its number.
        Assert.Contains(Host.Active(new[] { tile.gameObject }), o => o.name == "WinEffect(Clone)");
        Assert.True(tile.image.gameObject.activeSelf);
        Assert.False(tile.indexText.gameObject.activeSelf);
        // Going back after a win reports the completion and the play time, shows an interstitial
        // and the banner, and clears the win id.
        Assert.True(Logged("[GameAnalytics] progression Complete 1"));
        Assert.True(Logged("poly_game_time"));
        Assert.True(Logged("[Ads] showing InterstitialAd"));
        Assert.True(Logged("AdsManager setBannerVisible True"));
        Assert.Equal(0, PlayingCtrl.GetWinID());
        // The 4th finish opens the rating panel a second after the menu is back.
        Assert.True(Active("RatingPanel"));
    }

    [Fact]
    public void BackWithoutAWinReportsAFailAndTheInterstitialWaitsOutItsCoolDown()
    {
        StartGame();
        Open(1);
        // Leaving unsolved reports a fail and no play time, and the first back shows an
        // interstitial.
        Run("tap Back", "wait 2");
        Assert.True(Logged("[GameAnalytics] progression Fail 1"));
        Assert.False(Logged("poly_game_time"));
        Assert.Equal(1, Count("[Ads] showing InterstitialAd"));
        Assert.False(Active("RatingPanel"));
        Open(2);
        Run("tap Back", "wait 2");
        // The second back falls within the cool-down and shows no interstitial; setting cdTime to
        // 0 lets the third back show one.
        Assert.Equal(1, Count("[Ads] showing InterstitialAd"));
        AdsControllerInGame.cdTime = 0;
        Open(3);
        Run("tap Back", "wait 2");
        Assert.Equal(2, Count("[Ads] showing InterstitialAd"));
    }

    [Fact]
    public void SavePhotoWritesThePictureAndTellsSoAfterASecondAndAHalf()
    {
        StartGame();
        Open(1);
        Solve();
        Run("tap SavePhoto");
        // Level 1's picture is expected at FinishPNG/001.png under the data directory and is read
        // back with Texture2D.FromPng.
        string png = Path.Combine(dataDir, "FinishPNG", "001.png");
        Assert.Equal(16, Texture2D.FromPng(File.ReadAllBytes(png)).width);
        Assert.Equal("shutter", SoundCtrl.instance.otherAudio.clip.name);
        Assert.False(Active("MsgBg"));
        // The shutter clip plays at once, but the message appears only after 1.5 seconds.
        Run("wait 1.5");
        Assert.Equal("Saved to your photo library", Get<Text>("MsgText").text);
    }

    [Fact]
    public void TheRandomCutOfAPolygonMakesTrianglesOverAllItsCorners()
    {
        // Calls the private GetSepTriangle by reflection on a bare RotationCenter, passing corner
        // ids 1 to n.
        MethodInfo cut = typeof(RotationCenter).GetMethod("GetSepTriangle", BindingFlags.NonPublic | BindingFlags.Instance);
        var center = new GameObject().AddComponent<RotationCenter>();
        for (int seed = 0; seed < 20; seed++)
        {
            UnityEngine.Random.InitState(seed);
            // Corner counts cycle from 4 to 8 over the seeds; for example, seed 7 gives 4 + 2 = 6
            // corners and so 4 triangles.
            int corners = 4 + seed % 5;
            var triangles = (List<int[]>)cut.Invoke(center, new object[] { Enumerable.Range(1, corners).ToArray() });
            Assert.Equal(corners - 2, triangles.Count);
            // Each triangle must use three different corners, and together the triangles must use
            // every corner.
            Assert.All(triangles, t => Assert.Equal(3, t.Distinct().Count()));
            Assert.Equal(Enumerable.Range(1, corners), triangles.SelectMany(t => t).Distinct().OrderBy(i => i));
        }
    }

    [Fact]
    public void RatingPanelRules()
    {
        PlayerInfo.Init();
        Assert.False(RatingPanel.IsShouldShowPanel());
        // With no finishes the panel stays hidden, while four finishes are enough to show it.
        PlayerInfo.AddFinishAmount(4);
        Assert.True(RatingPanel.IsShouldShowPanel());
        // A fifth finish plus five completions still show the panel.
        PlayerInfo.AddFinishAmount();
        for (int i = 0; i < 5; i++) RatingPanel.AddCompleteCount();
        Assert.True(RatingPanel.IsShouldShowPanel());
        // Once a day: a panel shown today holds the next back.
        RatingPanel.ClearData(3);
        for (int i = 0; i < 5; i++) RatingPanel.AddCompleteCount();
        Assert.False(RatingPanel.IsShouldShowPanel());
        // lastshowtime holds DateTime ticks as a string, and a value one day old lifts the
        // once-a-day hold.
        PlayerPrefs.SetString("lastshowtime", System.DateTime.Now.AddDays(-1).Ticks.ToString());
        Assert.True(RatingPanel.IsShouldShowPanel());
        // Clearing the completion count hides the panel again.
        RatingPanel.ClearCompleteCount();
        Assert.False(RatingPanel.IsShouldShowPanel());
        for (int i = 0; i < 5; i++) RatingPanel.AddCompleteCount();
        foreach (int grade in new[] { 1, 2, 5 })
        {
            // A stored grade of 1, 2 or 5 keeps the panel hidden, even with five completions and
            // the day passed.
            PlayerPrefs.SetInt("comentgrade", grade);
            Assert.False(RatingPanel.IsShouldShowPanel());
        }
    }
}
