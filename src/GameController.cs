/*
 * Builds and drives the level gallery. InitJsonData reads the Level and Chapter tables into a
 * level-to-chapter map. AddAllItems then lays the grid out as rows of two levels, with a chapter
 * title line before each chapter's first row, and scroll events keep a sticky chapter header
 * current and load images only for rows near the view. SetGame and SetGrid switch between menu and
 * puzzle through one fade coroutine that swaps canvas groups while the screen is covered.
 * gridBtnDict, keyed by level number, is the shared index that nearly every method reads, and play
 * time and session length are measured from stored timestamps.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LitJson;
using GameAnalyticsSDK;
using CommonCode;
using System;

public class GameController : MonoBehaviour {


	[Header(" Debug ")]
	public bool deletePrefs;
	
	[Header(" Canvas Groups ")]
	public CanvasGroup MENU;
	public CanvasGroup GAME;
	public Image fadeImage;
	public float fadeSpeed;
	
	[Header(" Game Buttons ")]
	public GameObject backButton;
	public GameObject nextButton;

	[Header(" Grid Container ")]
	public Transform gridContainer;
	public GameObject doubleItem;
	public GameObject singleItem;
	public GameObject splitLineItem;
	
	/// <summary>
	/// Level being played, set by SetGame and read by SetGrid for the progression events.
	/// </summary>
	public static int activeImage;

	[Header(" Sprites ")]
	public Sprite[] sprites;
	
	[Header(" Managers ")]
	public RotationCenter rotationCenter;
	
	[Header(" Effects ")]
	public RectTransform uiParticlesParent;

	[Header(" Others ")]
	public RatingPanel ratingPanel;

	public ScrollRect scrollObj;
	public GameObject titleObj;
	public GameObject contentObj;
	public Text topTitleObj;
	private CanvasGroup[] canvases;
	
	[HideInInspector]
	public JsonData lvData;
	[HideInInspector]
	public Dictionary<int, JsonData> chapterDict = new Dictionary<int, JsonData>();
	[HideInInspector]
	public Dictionary<int, int> lv2Chapter = new Dictionary<int, int>();

	/// <summary>
	/// Button of every level currently in the grid, keyed by level number; Dictionary.Add throws on
	/// a duplicate key, so each level may be added only once.
	/// </summary>
	private Dictionary<int, GridButton> gridBtnDict = new Dictionary<int, GridButton>();
	/// <summary>
	/// Row objects taken out by DelBeginItem, handed out again first by GetDoubleItem.
	/// </summary>
	private List<GameObject> destroyDoubleItems = new List<GameObject>();
	/// <summary>
	/// Title line per chapter number, read by the sticky header and by AutoScroll.
	/// </summary>
	private Dictionary<int, GameObject> titleObjDict = new Dictionary<int, GameObject>();

	public static int MAXLEVEL = 220;

	public static GameController instance;
	/// <summary>
	/// Frame countdown for AutoScroll; Start sets it to 2 so the jump runs two Updates after the
	/// grid is built, reading positions from frames after the items were created.
	/// </summary>
	private int iAutoScroll = 0;

	private int iBegin = 0;
	/// <summary>
	/// Anchor level of the loaded image window, compared by OnLoopUseItem to skip repeat work;
	/// starts at 31 alongside the preload of levels 1 to 40.
	/// </summary>
	private int iEnd = 0;

	private int iFirstChapter = 0;
	private int iEndChapter = 0;

	private int iX = 1;

	/// <summary>
	/// True between SetGame and SetGrid; UpdateVIP defers its refresh while it is set.
	/// </summary>
	private bool bInGame = false;
	private long lStartGameTime = 0;

	void Start () {
		Application.targetFrameRate = 60;
		Time.fixedDeltaTime = 0.0142857143f;
		
		if (deletePrefs) {
			PlayerPrefs.DeleteAll();
		}

		instance = this;

		fadeImage.gameObject.SetActive(true);
		
		canvases = new CanvasGroup[] { MENU, GAME };
		
		// Table data must exist before AddAllItems below, which reads lvData and lv2Chapter.
		InitJsonData();
		InitOther();


		//not show in grid
		doubleItem.SetActive(false);
		singleItem.SetActive(false);
		splitLineItem.SetActive(false);

		scrollObj.onValueChanged.AddListener(OnScrollChange);


		InitGrid();
		AdCtrl.instance.OnGameBegin();
		AddAllItems();
		iAutoScroll = 2;
	}

	void Update()
	{
		if (iAutoScroll > 0)
		{
			iAutoScroll--;
			if (iAutoScroll == 0)
			{
				AutoScroll();
			}
		}
	}

	void InitOther()
	{
		IAPManager.Instance.init(onRestore);
		CompanySDKInterfaces.Statistics.Upload103Statistics("poly_enter", "", "", "");

		ResetGameSecond();
	}

	void InitJsonData () {
		//first load "Level" config
		lvData = DataMgr.LoadTableJsonData("Level");
		
		//get instances from chapters
		JsonData jsonData = DataMgr.LoadTableJsonData("Chapter");
		// With Chapter rows whose level values are 1, 21 and 41, row 0 maps nothing, row 1 maps
		// levels 1 to 20 to chapter 1, row 2 maps 21 to 40 to chapter 2, and the tail loop maps 41
		// to MAXLEVEL to chapter 3; chapterDict keys 1 to 3 hold rows 0 to 2.
		int iPreLv = 1;
		for (int i = 0; i < jsonData.Count; i++)
		{
			int iTempLv = int.Parse(jsonData[i]["level"].ToString());
			for (int j = iPreLv; j < iTempLv; j++)
			{
				lv2Chapter[j] = i;
			}
			iPreLv = iTempLv;

			chapterDict.Add(i + 1, jsonData[i]);
		}
		for (int j = iPreLv; j <= MAXLEVEL; j++)
		{
			lv2Chapter[j] = jsonData.Count;
		}
	}
	
	public void SetGrid () {
		bInGame = false;
		// Seconds since SetGame stored lStartGameTime, reported only on a win.
		long lPass = AdsControllerInGame.GetTimestamp() / 1000 - lStartGameTime;
		
		int winID = PlayingCtrl.GetWinID();
		// A positive win ID means the puzzle was solved; the fade then plays the win effect on
		// that level's button.
		if (winID > 0)
		{
			SoundCtrl.instance.PlayInMenu();
			StartCoroutine(ShowCanvasGroupCoroutine(MENU, true, 0));
			GameAnalytics.NewProgressionEvent(GAProgressionStatus.Complete, activeImage.ToString());
			CompanySDKInterfaces.Statistics.Upload103Statistics("poly_game_time", lPass.ToString(), "", winID.ToString());
		}
		else
		{
			// Leaving without a win resets the rating panel's completion count.
			RatingPanel.ClearCompleteCount();
			GameAnalytics.NewProgressionEvent(GAProgressionStatus.Fail, activeImage.ToString());
			StartCoroutine(ShowCanvasGroupCoroutine(MENU));
		}
		PlayingCtrl.instance.CloseWinEffect();
		
		rotationCenter.DestroyParts();
		rotationCenter.StopLightEffect();

		AdCtrl.instance.HandleAdInWinDialog();
		AdCtrl.instance.ShowBannerAd();

		// Applies a VIP change that arrived during play and was held back by UpdateVIP.
		if (bUpdateVIP)
		{
			UpdateVIP();
		}
		
	}
	
	public void InitGrid () {
		// Shows the menu with the same fade, replaying a pending win if PlayingCtrl still reports
		// one.
		if (PlayingCtrl.GetWinID() > 0)
		{
			StartCoroutine(ShowCanvasGroupCoroutine(MENU, true));
		}
		else
		{
			StartCoroutine(ShowCanvasGroupCoroutine(MENU));
		}
		PlayingCtrl.instance.CloseWinEffect();
		rotationCenter.StopLightEffect();
		rotationCenter.DestroyParts();
	}

	void AutoScroll()
	{
		// Moves the content so the title of the highest finished level's chapter sits near the
		// top, 25 units off; chapters with no title line, such as those with zero amount, are not
		// scrolled to.
		int aimLv = PlayerInfo.GetMaxFinishLevel();
		int aimChapter = lv2Chapter[aimLv];
		if (titleObjDict.ContainsKey(aimChapter))
		{

			GameObject aimObj = titleObjDict[aimChapter];
			Vector3 vt1 = aimObj.transform.localPosition;
			Vector3 vt2 = contentObj.transform.localPosition;
			contentObj.transform.localPosition = new Vector3(vt2.x, -(vt1.y - 25), 0);
			Log.print(vt1.y, contentObj.transform.localPosition);

            // Calling the handler directly brings the header and loaded images in line with the
            // jump.
            OnScrollChange(Vector2.zero);
		}
	}
	
	IEnumerator ShowCanvasGroupCoroutine (CanvasGroup destinationCG, bool finished = false, int level = 0) {
		// Blocks input for the whole fade.
		fadeImage.raycastTarget = true;

		while (fadeImage.color.a < 1) {
			Color color = fadeImage.color;
			// Alpha changes by deltaTime × fadeSpeed per step; with fadeSpeed 2 at 60 fps that is
			// about 0.033 a frame, so roughly half a second each way.
			color.a += Time.deltaTime * fadeSpeed;
			fadeImage.color = color;
			yield return new WaitForSeconds(Time.deltaTime);
		}
		
		// Canvases are swapped and the puzzle built only while the screen is fully covered.
		GameUtils.HideAllCGs(canvases);
		GameUtils.EnableCG(destinationCG);
		if (level > 0)
		{
			rotationCenter.CreateTriangles(level);
		}
		
		while (fadeImage.color.a > 0) {
			Color color = fadeImage.color;
			color.a -= Time.deltaTime * fadeSpeed;
			fadeImage.color = color;
			yield return new WaitForSeconds(Time.deltaTime);
		}

		fadeImage.raycastTarget = false;
		if (finished)
		{
			int winID = PlayingCtrl.GetWinID();
			
			// winID must be a level present in gridBtnDict, or the lookup throws.
			GridButton gridBtn = gridBtnDict[winID];
			gridBtn.PlayEffect();
			gridBtn.UpdateData(winID);
			
			// Cleared after the effect so a later InitGrid or SetGrid does not replay it.
			PlayingCtrl.ClearWinID();
			
			if (RatingPanel.IsShouldShowPanel(winID))
			{
				yield return new WaitForSeconds(1);
				
				ratingPanel.gameObject.SetActive(true);
			}
			
		}
		yield return null;
	}


	/// ////////////////////////////////
	void AddDoubleItem(int index, int index2)
	{
		// Comes from the recycle list when it has one, else a fresh clone.
		GameObject dbObj = GetDoubleItem();

		dbObj.SetActive(true);
		dbObj.transform.SetParent(gridContainer.transform);
		dbObj.transform.localScale = Vector3.one;
		dbObj.transform.localPosition = Vector3.zero;
		// Appended last so rows and titles keep the order AddAllItems creates them in.
		dbObj.transform.SetAsLastSibling();

		GridButton gridBtn = dbObj.GetComponent<GameObjContainer>().GetGameObj(0).GetComponent<GridButton>();
		gridBtn.indexText.text = index.ToString();
		gridBtnDict.Add(index, gridBtn);
		// The level's resid value in the Level table picks its image.
		gridBtn.SetImage(int.Parse(lvData[index.ToString()]["resid"].ToString()));
		gridBtn.UpdateData(index);

		GridButton gridBtn2 = dbObj.GetComponent<GameObjContainer>().GetGameObj(1).GetComponent<GridButton>();
		// A second index of 0 marks a row holding one level; its right button is hidden.
		if (index2 > 0)
		{
			gridBtn2.indexText.text = index2.ToString();
			gridBtn2.SetImage(int.Parse(lvData[index2.ToString()]["resid"].ToString()));
			gridBtn2.AddClickEvent(() =>
			{
				SetGame(index2);
			});
			gridBtn2.UpdateData(index2);
			gridBtnDict.Add(index2, gridBtn2);
		}
		else
		{
			gridBtn2.gameObject.SetActive(false);
		}
	}

	void AddSingleItem(int index)
	{
		GameObject sbObj = GameObject.Instantiate(singleItem, Vector3.zero, Quaternion.identity);

		sbObj.SetActive(true);
		sbObj.transform.SetParent(gridContainer.transform);
		sbObj.transform.localScale = Vector3.one;

		GridButton gridBtn = sbObj.GetComponent<GridButton>();
		gridBtn.SetText("ID" + index);
		gridBtn.SetImage(int.Parse(lvData[index.ToString()]["resid"].ToString()));

		gridBtnDict.Add(index, gridBtn);
	}

	/// <summary>
	/// This function add Splitline prefab
	/// </summary>
	/// <param name="chapter"></param>
	void AddTitle(int chapter)
	{
		// Chapters with no levels get no title line and so are absent from titleObjDict.
		int iAmount = int.Parse(chapterDict[chapter]["amount"].ToString());
		if (iAmount <= 0) return;

		GameObject lineObj = GameObject.Instantiate(splitLineItem, Vector3.zero, Quaternion.identity);
		int iFinishAmount = PlayerInfo.GetFinishAmount();
		lineObj.SetActive(true);
		lineObj.transform.SetParent(gridContainer.transform);
		lineObj.transform.localPosition = Vector3.zero;
		lineObj.transform.localScale = Vector3.one;
		
		Text txt = lineObj.GetComponentInChildren<Text>();
		// Label shows finished count over chapter amount, such as "12/20".
		txt.text = "" + iFinishAmount + "/" + iAmount;

		titleObjDict[chapter] = lineObj;
	}

	/// <summary>
	/// This method is used for init all levels, this method should be called once
	/// </summary>
	void AddAllItems()
	{
		// Walks levels in pairs and adds a title when a level's chapter exceeds the last one
		// titled, before that level's row; with levels 19 and 20 in chapter 1 and 21 in chapter 2
		// the order is row 19/20, title 2, row 21/22.
		int iLength = lvData.Count;
		iEnd = 31;
		iFirstChapter = 1;
		for (int i = 1, j = 0; i <= iLength; )
		{
			JsonData jd = lvData[i.ToString()];
			int iTempLv = int.Parse(jd["id"].ToString());
			if (lv2Chapter[iTempLv] > j)
			{
				j++;
				AddTitle(j);
			}

			if (i + 1 > iLength)
			{
				AddDoubleItem(i, 0);
				i++;
			}
			else
			{
				JsonData jd2 = lvData[(i + 1).ToString()];
				// A missing next key makes the level a row of its own.
				if (jd2 != null)
				{
					AddDoubleItem(i, i + 1);
					i = i + 2;
				}
				else
				{
					AddDoubleItem(i, 0);
					i++;
				}
			}
		}

		//预加载资源
		for (int i = 1; i <= 40; i++)
		{
			if (gridBtnDict.ContainsKey(i))
			{
				gridBtnDict[i].ResetImage();
			}
		}
	}




	/// ////////////////////////////////////
	/// <summary>
	/// Call this method when player quit game, should free all sprites in list.
	/// </summary>
	public void ClearObjs()
	{
		// Frees images of paired rows from level 31 on, then empties the button index.
		for (int i = 31; i <= MAXLEVEL; i = i + 2)
		{
			if (gridBtnDict.ContainsKey(i))
			{
				gridBtnDict[i].DestroyImage();
				gridBtnDict[i + 1].DestroyImage();
			}
		}
		gridBtnDict.Clear();

		Resources.UnloadUnusedAssets();
	}




	/// ////////////发送统计
	public void SetGame (int spriteIndex) {

		CompanySDKInterfaces.Statistics.Upload103Statistics("poly_game_open", "", "", spriteIndex.ToString());

        // Start time in seconds, read back by SetGrid to compute play time.
        lStartGameTime = AdsControllerInGame.GetTimestamp() / 1000;

        ratingPanel.gameObject.SetActive(false);
		bInGame = true;
		activeImage = spriteIndex;
		gridBtnDict[spriteIndex].Roll();
		backButton.SetActive(true);
		SoundCtrl.instance.PlayInGame();
		// Passing the level builds its puzzle during the covered part of the fade.
		StartCoroutine(ShowCanvasGroupCoroutine(GAME, false, spriteIndex));
	}





	public void UpdateTitle()
	{
		// Refreshes each chapter title's finished count.
		foreach (KeyValuePair<int, GameObject> item in titleObjDict)
		{
			int iChapter = item.Key;
			GameObject lineObj = item.Value;

			int iAmount = int.Parse(chapterDict[iChapter]["amount"].ToString());
			if (iAmount <= 0) return;

			int iFinishAmount = PlayerInfo.GetFinishAmount();
			lineObj.GetComponentInChildren<Text>().text = "" + iFinishAmount + "/" + iAmount;
		}
		
	}

	public void UnlockChapter(int chapter)
	{
		// Refreshes the button of every level mapped to the chapter.
		foreach(KeyValuePair<int, int> item in lv2Chapter)
		{
			if (item.Value == chapter)
			{
				gridBtnDict[item.Key].UpdateData(item.Key);
			}
		}
	}

	bool bUpdateVIP = false;
	public void UpdateVIP()
	{
		// While a puzzle is open the refresh is only flagged; SetGrid runs it on return to the
		// menu.
		bUpdateVIP = false;
		if (bInGame)
		{
			bUpdateVIP = true;
			return;
		}

		bool hasVIP = VIPMgr.IsHasVIP();
		Log.print("UpdateVIP");
		foreach (KeyValuePair<int, GridButton> item in gridBtnDict)
		{
			GridButton gridBtn = item.Value;
			gridBtn.UpdateVip(hasVIP);
		}
	}


	public void PurchaseNoAds()
	{
		
	}

	void onRestore(string id)
	{
		// A restored remove-ads purchase takes the same path as a new one.
		if (id == "com.poly.sphere.polymatic.noads")
		{
			SettingCtrl.instance.OnBuyNoAdSuccess();
		}
	}


	void OnScrollChange(Vector2 ve)
	{
		float ty = titleObj.transform.localPosition.y;
		float cy = contentObj.transform.localPosition.y;

		int iChapter = 0;
		float anotherY = 0.0f;
		int space = 40;

		// Finds the last title that has scrolled up to within 40 units of the top; titles are
		// visited in chapter order and the loop stops at the first one still below.
		foreach (KeyValuePair<int, GameObject> item in titleObjDict)
		{
			GameObject obj = item.Value;
			if (obj.transform.localPosition.y + cy + space >= 0)
			{
				iChapter = item.Key;
				anotherY = obj.transform.localPosition.y + cy + space;
			}
			else
			{
				break;
			}
		}

		// Until the second chapter's title reaches the top, the header shows the gallery title.
		if (iChapter < 2)
		{
			topTitleObj.text = "My Gallery";

			GameObject txtObj1 = titleObj.GetComponent<GameObjContainer>().GetGameObj(0);
			GameObject txtObj2 = titleObj.GetComponent<GameObjContainer>().GetGameObj(1);
			txtObj1.transform.localPosition = new Vector3(0, 0, 0);
			txtObj2.transform.localPosition = new Vector3(0, 80, 0);
		}
		else
		{
			GameObject txtObj1 = titleObj.GetComponent<GameObjContainer>().GetGameObj(0);
			GameObject txtObj2 = titleObj.GetComponent<GameObjContainer>().GetGameObj(1);
			// The two header texts stand 80 units apart; past 80 the current chapter's text sits
			// alone in place.
			if (anotherY > 80)
			{
				txtObj1.transform.localPosition = new Vector3(0, 80, 0);
				txtObj2.transform.localPosition = new Vector3(0, 0, 0);

				if (iChapter <= 2)
				{
					txtObj1.GetComponentInChildren<Text>().text = "My Gallery";
				}
				else
				{
					txtObj1.GetComponentInChildren<Text>().text = titleObjDict[iChapter - 1].GetComponentInChildren<Text>().text;
				}
				
				txtObj2.GetComponentInChildren<Text>().text = titleObjDict[iChapter].GetComponentInChildren<Text>().text;
			}
			else
			{
				// Both ride with the incoming title so it pushes the previous one out: at anotherY
				// 30 the old text is at 30 and the new at -50, and at 80 they reach the positions
				// of the branch above.
				txtObj1.transform.localPosition = new Vector3(0, anotherY, 0);
				txtObj2.transform.localPosition = new Vector3(0, anotherY - 80, 0);

				if (iChapter <= 2)
				{
					txtObj1.GetComponentInChildren<Text>().text = "My Gallery";
				}
				else
				{
					txtObj1.GetComponentInChildren<Text>().text = titleObjDict[iChapter - 1].GetComponentInChildren<Text>().text;
				}
				txtObj2.GetComponentInChildren<Text>().text = titleObjDict[iChapter].GetComponentInChildren<Text>().text;
			}
		}

		OnLoopUseItem(ve);

	}

	void OnLoopUseItem(Vector2 ve)
	{
		// Samples every tenth level (1, 11, 21…) and takes the first whose row y plus content y
		// plus Screen.height is at most 200, the first sampled row near or past the bottom of the
		// view.
		float curCY = contentObj.transform.localPosition.y + Screen.height;
		int testPos = 200;
		int actPos = 0;
		for (int i = 1; i < MAXLEVEL; i = i + 10)
		{
			if (gridBtnDict.ContainsKey(i))
			{
				Transform dbTrans = gridBtnDict[i].transform.parent;
				if (dbTrans.localPosition.y + curCY <= testPos)
				{
					actPos = i;
					break;
				}
			}
		}

		// Nothing reloads while the anchor is unchanged or no sampled row qualifies.
		if (actPos == iEnd || actPos == 0) return;
		
		iEnd = actPos;
        // With actPos 61 this loads images for levels 31 to 70 and frees those from 1 to 30 and
        // from 71 while below MAXLEVEL.
        for (int i = actPos - 30; i < actPos + 10; i++)
        {
            if (i > 0 && gridBtnDict.ContainsKey(i))
            {
                gridBtnDict[i].ResetImage();
            }
        }
        for (int i = 1; i < actPos - 30; i++)
        {
            if (gridBtnDict.ContainsKey(i))
            {
                gridBtnDict[i].DestroyImage();
            }
        }
        for (int i = actPos + 10; i < MAXLEVEL; i++)
        {
            if (gridBtnDict.ContainsKey(i))
            {
                gridBtnDict[i].DestroyImage();
            }
        }

        // Releases the assets of the freed sprites.
        Resources.UnloadUnusedAssets();
	}




	void AddEndItems(int iAmount)
	{
		// iX starts at 1, so only the first call appends; later calls log and return.
		if (iX <= 0)
		{
			Log.print(">>>>>????");
			return;
		}
		iX--;

		int iMaxLv = lvData.Count;
		// Appends iAmount levels after iEnd in pairs, adding the next chapter title when a level's
		// chapter passes iEndChapter.
		for (int i = 1; i <= iAmount; i = i + 2)
		{
			int idx = iEnd + i;
			JsonData jd = lvData[idx.ToString()];
			int iTempLv = int.Parse(jd["id"].ToString());
			if (lv2Chapter[iTempLv] > iEndChapter)
			{
				iEndChapter++;
				AddTitle(iEndChapter);
			}

			AddDoubleItem(idx, idx + 1);
		}

		iEnd = iEnd + iAmount;
	}

	void DelBeginItem(int iAmount)
	{
		// Moves rows of levels iBegin to iBegin + iAmount into the recycle list and drops both of
		// each pair's levels from the index.
		for (int i = iBegin; i <= iBegin + iAmount; i = i + 2)
		{
			if (gridBtnDict.ContainsKey(i))
			{
				Transform tempTrans = gridBtnDict[i].transform.parent;
				destroyDoubleItems.Add(tempTrans.gameObject);

				gridBtnDict.Remove(i);
				gridBtnDict.Remove(i + 1);
			}
		}

		iBegin = iBegin + iAmount;
	}


	GameObject GetDoubleItem()
	{
		// Hands out the oldest recycled row first.
		if (destroyDoubleItems.Count > 0)
		{
			GameObject tempObj = destroyDoubleItems[0];
			destroyDoubleItems.RemoveAt(0);
			return tempObj;
		}
		else
		{
			return GameObject.Instantiate(doubleItem, Vector3.zero, Quaternion.identity);
		}

	}


	/////////////====['Time']
	public static int GetGameSecond()
	{
		
		// ResetGameSecond must have run first, as InitOther does from Start, or parsing the unset
		// value throws; returns whole seconds since the last mark and moves the mark to now, so
		// back-to-back calls measure separate spans.
		DateTime date1 = new DateTime(long.Parse(dLastExitTime));
		dLastExitTime = DateTime.Now.Ticks.ToString();
		return (int)DateTime.Now.Subtract(date1).TotalSeconds;
	}

	public static void ResetGameSecond()
	{
		dLastExitTime = DateTime.Now.Ticks.ToString();
	}

	static string dLastExitTime;

	/// <summary>
	/// Regaining focus restarts the session clock; losing it reports the seconds since then and the
	/// highest finished level.
	/// </summary>
	void OnApplicationFocus(bool focus)
	{
		if (focus)
		{
			Log.print("reset time");
			ResetGameSecond();
		}
		else
		{
			//record time
			int iPassSecond = GetGameSecond();

			//statistic
			CompanySDKInterfaces.Statistics.Upload103Statistics("poly_quit", "" + iPassSecond, "", "");
			CompanySDKInterfaces.Statistics.Upload103Statistics("poly_level", "" + PlayerInfo.GetMaxFinishLevel(), "", "");
		}
	}
	
}
