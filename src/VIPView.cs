/*
 * Runs the subscription offer page. It opens with analytics, a sound and an animation, and hides
 * the banner ad while open. It starts the purchase for the toggled plan and closes itself after a
 * success or a tap on the backdrop.
 */
using static CompanySDKInterfaces;
using UnityEngine;
using UnityEngine.UI;

public class VIPView : MonoBehaviour
{
    public static VIPView instance = null;
    public GameObject pageObject;

    public GameObject btnMonth;
    public GameObject btnYear;

    public Button btnInfo;
    public Button btnOK;


    int iShowType = 1;

    // Use this for initialization
    void Start()
    {
        instance = this;

        btnInfo.onClick.AddListener(OnClickInfo);
        btnOK.onClick.AddListener(OnClickOK);

        // Tapping the page background closes it.
        pageObject.GetComponent<Button>().onClick.AddListener(OnClosePage);
    }

    public void ShowPage(bool bShow, int iType = 1)
    {
        pageObject.SetActive(bShow);
        if (bShow)
        {
            Statistics.Upload103Statistics("poly_subscribe_show", string.Empty, string.Empty, string.Empty);
            SoundCtrl.instance.PlayVipShow();
            // Rebind resets the Animator so the intro plays from its start each time.
            SubsManager.instance.PrepareSubscribe(1);
            GetComponent<Animator>().Rebind();
            GetComponent<Animator>().Play("VipView");
            AdCtrl.instance.ShowBannerAd(false);

        }
    }

    public void OnClickOK()
    {
        int iType = 1;

        // The monthly toggle maps to plan index 1 and click label "1". Otherwise the yearly plan
        // uses index 0 and label "2".
        if (btnMonth.GetComponent<Toggle>().isOn)
        {
            iType = 2;
            Statistics.Upload103Statistics("poly_subscribe_click", string.Empty, string.Empty, "1");
        }
        else
        {
            iType = 1;
            Statistics.Upload103Statistics("poly_subscribe_click", string.Empty, string.Empty, "2");
        }

        // The callback labels the purchase by which plan is valid afterwards, then refreshes VIP
        // state before closing.
        SubsManager.instance.Subs(iType - 1, () =>
        {
            if (SubsManager.instance.DidSubValid("com.poly.sphere.polymatic.monthly"))
            {
                Statistics.Upload103Statistics("poly_subscribe_buy", string.Empty, string.Empty, "1");
            }
            else
            {
                Statistics.Upload103Statistics("poly_subscribe_buy", string.Empty, string.Empty, "2");
            }
            VIPMgr.instance.UpdateVIP();
            OnClosePage();
        });
    }
    private void OnClickInfo()
    {
        Application.OpenURL("https://privacy-policy.example/privacy-policy/");
    }

    public void OnClosePage()
    {
        GetComponent<Animator>().Rebind();
        GetComponent<Animator>().Play("VipViewOut");
        // Invoke looks the method up by name, so ClosePage must keep that name. The delay lets the
        // exit animation play before the page is hidden and the banner returns.
        Invoke("ClosePage", 0.5f);
        SubsManager.instance.QuitSubscribe();
        Statistics.Upload103Statistics("poly_subscribe_close", string.Empty, string.Empty, string.Empty);
    }

    private void ClosePage()
    {
        ShowPage(false, 1);
        AdCtrl.instance.ShowBannerAd(true);
    }
}
