/*
 * Runs the settings panel. Opening and closing play its animator and set bOpen, which
 * RotationCenter reads to freeze rotation. The sound and music toggles live in static flags loaded
 * from PlayerPrefs at Start, persisted as 1 or 0, and applied by setting SoundCtrl's effect or
 * music volume. The panel also starts the no-ads purchase and the VIP page.
 */
using UnityEngine;
using UnityEngine.UI;

public class SettingCtrl : MonoBehaviour {
    [Header(" Sound ")]
    public Image soundImage;
    public Image bgmImage;
    public Image vipImage;
    public Image noAdsImage;
    public Button noAdsBtn;
    public Sprite soundOnSprite;
    public Sprite soundOffSprite;
    public AudioSource[] sounds;
    public AudioSource buttonSound;
    public static SettingCtrl instance;

    // VIP
    public Sprite VipOnSpr;
    public Sprite VipOffSpr;
    public Sprite bgmOnSpr;
    public Sprite bgmOffSpr;
    public Sprite noAdOnSpr;
    public Sprite noAdOffSpr;

    bool bOpen;

    /// <summary>
    /// Static so IsSoundOn answers without an instance; set by InitSetting and by the toggle or
    /// purchase handlers.
    /// </summary>
    static bool bSoundState;
    static bool bBgmState;
    static bool bNoAdState;
    //-----------------------------------------------------------
    void Start () {
        instance = this;
        bOpen = false;
        // InitSetting reaches SoundCtrl.instance, which SoundCtrl assigns in its own Start, so
        // that Start has to run first.
        InitSetting();
	}
    //------------------------------------------------------------
    public void OnOpen()
    {
        bOpen = true;
        Animator tempAnimator = GetComponent<Animator>();
        // Rebind restarts the animator so the clip plays from the beginning even if the last one
        // had not ended.
        tempAnimator.Rebind();
        tempAnimator.Play("Setting");
    }

    public void OnClose()
    {
        bOpen = false;
        Animator tempAnimator = GetComponent<Animator>();
        tempAnimator.Rebind();
        tempAnimator.Play("Exit");
    }

    public bool IsOpen()
    {
        return bOpen;
    }

    public void OnShowRating()
    {
        Application.OpenURL(RatingPanel.URL);
    }

    public void InitSetting()
    {
        // Missing keys mean sound and music on and ads shown.
        bSoundState = PlayerPrefs.GetInt("sound", 1) == 1;
        bBgmState = PlayerPrefs.GetInt("bgm", 1) == 1;
        bNoAdState = PlayerPrefs.GetInt("noads", 0) == 1;
        SwitchSoundSpr();
        SwitchBgmSpr();
        SwitchNoAdsSpr();
    }

    public static bool IsSoundOn()
    {
        return bSoundState;
    }

    public void ChangeSoundState()
    {
        bSoundState = !bSoundState;
        SwitchSoundSpr();
        // The new state is applied before being written, and Save flushes it to disk right away.
        if (bSoundState)
        {
            PlayerPrefs.SetInt("sound", 1);
        }
        else
        {
            PlayerPrefs.SetInt("sound", 0);
        }
        PlayerPrefs.Save();
    }

    void SwitchSoundSpr()
    {
        if (bSoundState)
        {
            soundImage.sprite = soundOnSprite;
            SetSoundsState(1);
        }
        else
        {
            soundImage.sprite = soundOffSprite;
            SetSoundsState(0);
        }
    }

    public void SetSoundsState(int volume)
    {
        // volume is 1 for on and 0 for off; there is no partial level.
        SoundCtrl.instance.otherAudio.volume = volume;
    }

    public void ChangeBgmState()
    {
        bBgmState = !bBgmState;
        SwitchBgmSpr();
        if (bBgmState)
        {
            PlayerPrefs.SetInt("bgm", 1);
        }
        else
        {
            PlayerPrefs.SetInt("bgm", 0);
        }
        PlayerPrefs.Save();
    }

    void SwitchBgmSpr()
    {
        if (bBgmState)
        {
            bgmImage.sprite = bgmOnSpr;
            SetBgmState(1);
        }
        else
        {
            bgmImage.sprite = bgmOffSpr;
            SetBgmState(0);
        }
    }

    public void SetBgmState(int volume)
    {
        SoundCtrl.instance.bgmAudio.volume = volume;
    }

    void SwitchNoAdsSpr()
    {
        if (bNoAdState)//Not ads
        {
            // Once bought, the button is disabled so it no longer starts a purchase.
            noAdsBtn.interactable = false;
            noAdsImage.sprite = noAdOnSpr;
        }
        else// ads
        {
            noAdsBtn.interactable = true;
            noAdsImage.sprite = noAdOnSpr;
            noAdsImage.color = Color.white;
        }
    }

    public void SwitchVipSpr()
    {
        if (VIPMgr.IsHasVIP())
        {
            vipImage.sprite = VipOnSpr;
        }
        else
        {
            vipImage.sprite = VipOffSpr;
        }
    }

    public void OnShowVip()
    {
        if (!VIPMgr.IsHasVIP())
        {
            VIPView.instance.ShowPage(true, 1);
        }
        else
        {
            FloatMsgCtrl.ShowMsg("You have successfully" + "\n" + "subscribed");
        }
    }

    public void OnBuyNoAd()
    {
        // Starts a store purchase with success and failure callbacks; the failure callback does
        // nothing.
        CommonCode.IAPManager.Instance.iap("com.poly.sphere.polymatic.noads"
            , OnBuyNoAdSuccess
            , OnBuyNoAdFaild);
    }

    public void OnBuyNoAdSuccess()
    {
        // The flag is persisted first, then the banner is hidden and the button refreshed.
        PlayerPrefs.SetInt("noads", 1);
        PlayerPrefs.Save();
        bNoAdState = true;
        AdCtrl.instance.ShowBannerAd(false);
        SwitchNoAdsSpr();
    }

    void OnBuyNoAdFaild()
    {
    }

    public static bool IsNoAds()
    {
        // Reads PlayerPrefs directly, so it is valid before InitSetting has run.
        return PlayerPrefs.GetInt("noads", 0) == 1;
    }
}
