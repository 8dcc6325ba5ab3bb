/*
 * Drives a rating prompt. IsShouldShowPanel decides from PlayerPrefs and a static completion
 * counter whether to show it. The panel's buttons save the chosen grade and the time through
 * ClearData, open URL for a five-star grade and notify listeners.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RatingPanel : MonoBehaviour
{
    public static string URL = "https://play.google.com/store/apps/details?id=com.poly.sphere.polymatic";

    public Button OKBtn;
    public Button CloseBtn;
    public StarChanging StarChanging;

    public Action<int> OnRatingOKBtnClick;
    public Action OnRatingCloseBtnClick;

    public static RatingPanel instance;

    public static int iTodayPlay = 0;

    void Start()
    {
        // instance is set only after Start has run on an active panel.
        instance = this;
    }

    public void OnCloseClick()
    {
        if (OnRatingCloseBtnClick != null)
        {
            OnRatingCloseBtnClick();
        }
        gameObject.SetActive(false);
        ClearData(0);
    }

    public void OnOKClick()
    {
        if (StarChanging.Grade == 5)
        {
            Application.OpenURL(URL);
        }

        // Saving the grade here affects later IsShouldShowPanel calls: a grade of 1, 2 or 5 stops
        // future prompts.
        ClearData(StarChanging.Grade);

        if (OnRatingOKBtnClick != null)
        {
            OnRatingOKBtnClick(StarChanging.Grade);
        }

        gameObject.SetActive(false);
    }

    public static void ClearData(int iGrade)
    {
        PlayerPrefs.SetInt("comentgrade", iGrade);
        PlayerPrefs.SetString("lastshowtime", DateTime.Now.Ticks.ToString());
        iTodayPlay = 0;
    }

    public static void AddCompleteCount()
    {
        iTodayPlay++;
    }

    // 清空当天完成数量
    public static void ClearCompleteCount()
    {
        iTodayPlay = 0;
    }

    /// <summary>
    /// Checks run in order. A finish count of exactly 4 overrides everything else. Then a saved
    /// grade of 1, 2 or 5 blocks, then any show within the last 24 hours blocks, and finally 5 or
    /// more completions since the last reset allow it. Example: grade 3 saved two days ago with
    /// iTodayPlay at 5 returns true.
    /// </summary>
    public static bool IsShouldShowPanel(int idx = 0)
    {
        // 通关离线关卡4次显示
        if (PlayerInfo.GetFinishAmount() == 4)
        {
            return true;
        }

        int grade = PlayerPrefs.GetInt("comentgrade", 0);
        //曾经评论过1到2星，则不做操作
        if (grade != 0 && grade < 3)
        {
            return false;
        }

        if ( grade == 5 )
        {
            return false;
        }

        //当天show过界面的，则不操作
        string lastshowtimestr = PlayerPrefs.GetString("lastshowtime", "0");
        // With nothing stored, 0 ticks gives the year 1, so the time check passes.
        DateTime lastshowtime = new DateTime(System.Int64.Parse(lastshowtimestr));
        TimeSpan dis = DateTime.Now.Subtract(lastshowtime);
        // Days counts whole 24-hour spans, so a show 23 hours ago still blocks even if the
        // calendar date has changed.
        if (dis.Days == 0)
            return false;

        if (iTodayPlay >= 5)
        {
            return true;
        }

        return false;
    }

}
