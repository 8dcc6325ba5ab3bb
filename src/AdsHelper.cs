/*
 * Holds as static strings the ad unit and app ids that the ad code passes to the ads manager.
 */
using UnityEngine;

public class AdsHelper
{
	public static string ADMOB_APP_ID;
	public static string ADMOB_BANNER_ID;
	public static string ADMOB_INTERSTITIAL_ID;
	public static string ADMOB_BACK_UP_INTERSTITIAL_ID;
	public static string ADMOB_STATIC_INTERSTITIAL_ID;
	public static string ADMOB_REWARDVIDEO_ID;
	public static string ADMOB_NATIVE_ADS_ID;
	public static string FB_NATIVE_ADS_ID;
	public static string FB_APP_ID;
	/// <summary>
	/// Runs once, before the first access to any AdsHelper member, so AdCtrl.Start always reads
	/// assigned values.
	/// </summary>
	static AdsHelper()
	{
		ADMOB_APP_ID = "YOUR_ADMOB_APP_ID";
		ADMOB_BANNER_ID = "YOUR_ADMOB_BANNER_ID";
		ADMOB_INTERSTITIAL_ID = "YOUR_ADMOB_INTERSTITIAL_ID";
		ADMOB_BACK_UP_INTERSTITIAL_ID = "YOUR_ADMOB_BACK_UP_INTERSTITIAL_ID";
		ADMOB_STATIC_INTERSTITIAL_ID = "YOUR_ADMOB_STATIC_INTERSTITIAL_ID";
		ADMOB_REWARDVIDEO_ID = "YOUR_ADMOB_REWARDVIDEO_ID";
		ADMOB_NATIVE_ADS_ID = "YOUR_ADMOB_NATIVE_ADS_ID";
		FB_NATIVE_ADS_ID = "YOUR_PLACEMENT_ID";
		FB_APP_ID = "YOUR_FB_APP_ID";
	}
}
