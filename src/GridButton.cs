/*
 * Drives one level tile in a level grid: UpdateData picks the level, and its helpers switch the
 * thumbnail, number text, VIP badge, ad badge and lock overlay from player progress and the level
 * and chapter JSON held by GameController. The result is kept in useState (0 finished, 1 playable,
 * 2 needs VIP, 3 needs an ad) and bLock. OnClickBtn reads both to start the level, open the VIP
 * page, show an ad, or report how many artworks remain before the chapter unlocks.
 */
using LitJson;
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The Animator is guaranteed, but Start also expects a Button on the same object, since
/// GetComponent&lt;Button&gt;() is used without a check.
/// </summary>
[RequireComponent(typeof(Animator))]
public class GridButton : MonoBehaviour
{
    [Header(" Stuff ")]
    public Text indexText;
    public Image image;
    public Image greyimage;
    public GameObject vipBtn;
    public GameObject adBtn;
    public GameObject lockObj;

    /// <summary>
    /// Resource number stored by SetImage, so ResetImage can reload the sprite after DestroyImage
    /// has cleared it.
    /// </summary>
    int iResid;
    int id;
    bool bLock;
    int useState = 0;
    GameObject winEffect;

    void Start()
    {
        GetComponent<Button>().onClick.AddListener(OnClickBtn);
    }

    public void Roll()
    {
        GetComponent<Animator>().Play("Roll");
    }

    public void Appear()
    {
        image.gameObject.SetActive(true);
        GetComponent<Animator>().Play("Appear");
    }

    public void AddClickEvent(UnityAction call)
    {
    }

    public void SetImage(int resid)
    {
        iResid = resid;
        image.gameObject.SetActive(true);
        indexText.gameObject.SetActive(false);
        vipBtn.gameObject.SetActive(false);
        adBtn.gameObject.SetActive(false);
    }

    public void DestroyImage()
    {
        image.sprite = null;
    }

    public void ResetImage()
    {
        // The number is zero-padded to three digits, so resid 7 loads "Img/007".
        image.sprite = Resources.Load<Sprite>("Img/"+string.Format("{0:000}", iResid));
    }

    public void UpdateData(int level)
    {
        id = level;
        // UpdateLock runs after UpdateFinish, so a locked chapter hides whatever the finish state
        // turned on.
        UpdateFinish(level);
        UpdateLock(level);
    }

    public void SetText(string text)
    {
        indexText.text = text;
    }

    void UpdateLock(int level)
    {
        int chapter = GameController.instance.lv2Chapter[level];
        JsonData chapterData = GameController.instance.chapterDict[chapter];
        // The chapter unlocks once finished artworks reach its amount: with amount 10, 10 finished
        // opens it and 9 keeps it locked.
        if (int.Parse(chapterData["amount"].ToString()) <= PlayerInfo.GetFinishAmount())
        {
            bLock = false;
            SetLock(false);
        }
        else
        {
            bLock = true;
            SetLock(true);
        }
    }

    void UpdateFinish(int level)
    {
        if (PlayerInfo.IsLevelFinished(level))
        {
            useState = 0;
            vipBtn.gameObject.SetActive(false);
            adBtn.gameObject.SetActive(false);
            indexText.gameObject.SetActive(false);
            image.gameObject.SetActive(true);
        }
        else
        {
            UpdateState(level);

        }
    }

    public void UpdateState(int level)
    {
        JsonData lvData = GameController.instance.lvData[level.ToString()];
        int free = int.Parse(lvData["free"].ToString());
        indexText.gameObject.SetActive(true);
        vipBtn.gameObject.SetActive(false);
        adBtn.gameObject.SetActive(false);
        image.gameObject.SetActive(false);
        // Any free value other than 2 or 3, or a free 3 level whose ad was already watched, leaves
        // the tile playable.
        useState = 1;

        if (VIPMgr.IsVip())
        {
            useState = 1;
        }
        else
        {
            if (free == 3 && PlayerPrefs.GetInt("WatchAd" + level, 0) == 0)
            {
                adBtn.gameObject.SetActive(true);
                useState = 3;
            }
            else if (free == 2)
            {
                vipBtn.gameObject.SetActive(true);
                useState = 2;
            }
        }        
    }

    public void UpdateVip(bool bVip)
    {
        if (bVip)
        {
            useState = 1;
            vipBtn.gameObject.SetActive(false);
            adBtn.gameObject.SetActive(false);
        }
        else
        {
            // Leaving VIP recomputes the tile from the level last passed to UpdateData, which
            // brings the badges back.
            UpdateData(id);
        }
    }

    void SetLock(bool bLock)
    {
        if (bLock)
        {
            image.gameObject.SetActive(false);
            indexText.gameObject.SetActive(false);
            vipBtn.gameObject.SetActive(false);
            adBtn.gameObject.SetActive(false);
            lockObj.SetActive(true);
        }
        else
        {
            lockObj.SetActive(false);
        }
    }

    public void PlayEffect()
    {
        winEffect = Instantiate(UIParticles.instance.winEffect, Vector3.zero, Quaternion.identity);
        winEffect.SetActive(true);
        // The effect is spawned at the world origin, then parented and reset to local zero so it
        // sits on the button's center.
        winEffect.transform.SetParent(transform);
        winEffect.transform.localPosition = Vector3.zero;
        winEffect.transform.localScale = Vector3.one;
    }


    void OnClickBtn()
    {
        int level = id;
        if (bLock)
        {
            int chapter = GameController.instance.lv2Chapter[level];
            JsonData chapterData = GameController.instance.chapterDict[chapter];
            // This is the shortfall shown to the player: amount 10 with 7 finished gives "Complete
            // 3 more artworks".
            int num = int.Parse(chapterData["amount"].ToString()) - PlayerInfo.GetFinishAmount();
            string msg = string.Format("Complete {0} more artworks\nto unlock", num);

            FloatMsgCtrl.ShowMsg(msg);
            return;
        }
        if (useState <= 1)
        {
            GameController.instance.SetGame(level);
        }
        else if (useState == 2)
        {
            VIPView.instance.ShowPage(true, 1);
        }
        else if (useState == 3)
        {
            AdCtrl.instance.ShowLockAd(level, OnWatchAdFinish);
        }
    }

    void OnWatchAdFinish()
    {
        // Saving the flag makes UpdateState skip the ad badge for this level, so the refresh sets
        // useState to 1 and the repeated click starts the game.
        PlayerPrefs.SetInt("WatchAd" + id, 1);
        PlayerPrefs.Save();
        UpdateData(id);
        OnClickBtn();
    }
}
