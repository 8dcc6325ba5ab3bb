/*
 * Runs start-up setup in Awake: analytics, purchase and VIP services, an ad controller on a new
 * object, player data, and an A/B test deciding whether colour tips are shown. The result is
 * stored in the ShowTips preference, and IsShowColorTip reads the cached flag.
 */
using System.Collections.Generic;

using UnityEngine;
using CommonCode;
using GameAnalyticsSDK;

public class GameInit : MonoBehaviour
{

	static bool bShowColorTip = false;

	void Awake()
	{
		InitAF();
		VIPMgr.instance.Init("YOUR_LICENSE_PUBLIC_KEY");

		bool loginToday;
		// Any stored last-login-day value marks the player as returning.
		if (PlayerPrefs.GetString("sLastLoginDay", "") == "")
		{
			loginToday = false;
		}
		else
		{
			loginToday = true;
		}
		CompanySDKInterfaces.Statistics.Init();
		CompanySDK.Instance.Init(loginToday);


		CompanySDKInterfaces.BuySDK.Init(1835, "YOUR_APP_ID", "YOUR_APP_KEY", "YOUR_APP_SECRET", loginToday);
		

		AddADCtrl();
		GameAnalytics.Initialize();

		//ABTest
		InitABTest();

		PlayerInfo.Init();
	}

	void AddADCtrl()
	{
		GameObject adObj = new GameObject("adctrl");
		adObj.AddComponent<AdCtrl>();
	}

	void InitAF()
	{
		
	}

	public static bool IsShowColorTip()
	{
		return bShowColorTip;
	}

	//test color tips
	void InitABTest()
	{
		bShowColorTip = PlayerPrefs.GetInt("ShowTips", 0) == 1;
		// Fetches only while the stored value is 0; a stored 1 skips it, and a failed fetch stores
		// 0 so the next launch asks again.
		if (PlayerPrefs.GetInt("ShowTips", 0) == 0)
		{
			List<int> ids = new List<int>();
			ids.Add(747);
			Dictionary<string, object> dic = new Dictionary<string, object>();
			dic.Add("function_switch", "0");

			ABTestManager.Instance.Init(352, 438, ids, dic, OnFetchFinishAction);
			CompanySDKInterfaces.ABTest.EnableLog(true);
		}
	}

	void OnFetchFinishAction(bool success)
	{
		int iShow = 0;

		if (success)
		{
			string sValue = ABTestManager.Instance.GetStringValue("function_switch");
			// Variant "1" turns tips on and logs tabB; any other value logs tabA.
			if (sValue == "1")
			{
				//show the Tips
				iShow = 1;
				GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "tabB");
			}
			else
			{
				//nothing
				iShow = 0;
				GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "tabA");
			}

		}
		else
		{
			iShow = 0;
			// nothing
		}

		PlayerPrefs.SetInt("ShowTips", iShow);
		bShowColorTip = PlayerPrefs.GetInt("ShowTips", 0) == 1;
		PlayerPrefs.Save();
	}
	

	void Update()
	{
		
	}

}
