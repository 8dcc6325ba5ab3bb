/*
 * Runs the end-of-level sequence. ShowResult is called once the puzzle is aligned. It records a
 * first-time completion (count, chapter unlocks by exact count, win id, finished flag), then
 * starts a coroutine that reveals the result animators in timed steps and finally starts the light
 * sweep on RotationCenter. CloseWinEffect stops and hides all of it. SaveFinishImg writes the
 * level's source sprite to a PNG under the persistent data path.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class PlayingCtrl : MonoBehaviour {
    // [ GameObjects ], manage these game objects.
    public static PlayingCtrl instance;
    
    public Image resultImg;
    public GameObject resultObj;     // the result object.
    public GameObject resultEffect1; // the firts effect at the begin.
    public GameObject resultEffect2; // the second effect of the result.
    public GameObject newbieObj; // guide
    public Animator frameBG;
    public Animator frameObj;
    public Animator frameObj2;
    public Animator nextAni;
    public Animator amazingAni;

    /// <summary>
    /// Static and shared; holds the last newly finished level and is 0 after ClearWinID.
    /// </summary>
    static int winID;

    /// <summary>
    /// Handle of the running reveal sequence, so restarting or closing it can stop it first.
    /// </summary>
    Coroutine effectCor;
    //---------------------------------------------
    void Start () {
        instance = this;
	}

    void Update () {
		
	}
    //---------------------------------------------
    
	// Set data...
	public void SetData(int resid)
    {
        // The id is not used; this only hides the effects left from the previous result.
        resultEffect1.SetActive(false);
        resultEffect2.SetActive(false);
    }

    public static void SetWinID(int id)
    {
        winID = id;
    }

    public static int GetWinID()
    {
        return winID;
    }

    public void CloseNewBieTip()
    {
        newbieObj.SetActive(false);
    }


    public void OpenNewBieTip()
    {
        newbieObj.SetActive(true);
    }

    public static void ClearWinID()
    {
        winID = 0;
    }
    // To show the result.
    public void ShowResult()
    {
        bool isFinished = PlayerInfo.IsLevelFinished(GameController.activeImage);
        // A replayed level skips all bookkeeping and only plays the effects, so the count cannot
        // grow twice for one level.
        if (!isFinished)
        {
            PlayerInfo.AddFinishAmount();
            RatingPanel.AddCompleteCount();

            int finishAmount = PlayerInfo.GetFinishAmount();
            GameController.instance.UpdateTitle();
            foreach (var data in GameController.instance.chapterDict)
            {
                int needFinishNum = int.Parse(data.Value["amount"].ToString());
                // Compared with == against the new count, so a chapter unlocks only on the
                // completion that reaches its amount exactly, e.g. amount "5" on the fifth
                // distinct level.
                if (needFinishNum == finishAmount)
                {
                    GameController.instance.UnlockChapter(data.Key);
                }
            }
            SetWinID(GameController.activeImage);
            PlayerInfo.SaveFinishLevel(GameController.activeImage);
        }

        resultEffect1.SetActive(true);
        resultEffect2.SetActive(true);
        PlayEffect();
    }

    public void CloseWinEffect()
    {
        // Stopping the coroutine first keeps a pending step from reactivating objects after they
        // are hidden below.
        if (effectCor != null)
        {
            StopCoroutine(effectCor);
            effectCor = null;
        }

        resultEffect1.SetActive(false);
        resultEffect2.SetActive(false);
        amazingAni.gameObject.SetActive(false);
        frameObj.gameObject.SetActive(false);
        frameObj2.gameObject.SetActive(false);
        frameBG.gameObject.SetActive(false);
        nextAni.gameObject.SetActive(false);
    }

    void PlayEffect()
    {
        if (effectCor != null)
        {
            StopCoroutine(effectCor);
        }
        effectCor = StartCoroutine(DoEffect());
    }

    IEnumerator DoEffect()
    {
        amazingAni.gameObject.SetActive(true);
        // Rebind resets the animator so the clip restarts from its first frame on every result.
        amazingAni.Rebind();
        amazingAni.Play("Amazing");
        // Timeline from the start: Amazing at 0 s, frames at 1.3 s, next button at 2.1 s, light
        // sweep at 3.6 s.
        yield return new WaitForSeconds(1.3f);
        frameObj.gameObject.SetActive(true);
        frameBG.gameObject.SetActive(true);
        frameBG.Play("FrameBG");
        frameObj.Play("Frame");
        yield return new WaitForSeconds(0.8f);
        nextAni.gameObject.SetActive(true);
        nextAni.Play("NextBtn");
        yield return new WaitForSeconds(1.5f);
        RotationCenter.instance.DoLightEffect();
    }


    public void SaveFinishImg()
    {
        if (GameController.activeImage > 0)
        {
            saveMainTextureToPng(GameController.activeImage);
            SoundCtrl.instance.PlayDoScreen();
            frameObj2.gameObject.SetActive(true);
            frameObj2.Rebind();
            frameObj2.Play("CameraCircle");
            // Invoked by method name, so renaming ShowSaveMsg silently drops the message.
            Invoke("ShowSaveMsg", 1.5f);
        }
    }

    void ShowSaveMsg()
    {
        FloatMsgCtrl.ShowMsg("Saved to your photo library");
    }

    public static bool saveMainTextureToPng(int level)
    {
        CompanySDKInterfaces.Statistics.Upload103Statistics("poly_level_photo", string.Empty, string.Empty, level.ToString());
        // Sprites are named by the level zero-padded to three digits, e.g. level 7 loads
        // "Img/007"; the PNG below uses the same name.
        Sprite main = Resources.Load<Sprite>("Img/" + string.Format("{0:000}", level));

        string path = Application.persistentDataPath + "/" + "FinishPNG/" + string.Format("{0:000}", level) + ".png";
        string save_path = Application.persistentDataPath + "/" + "FinishPNG/";
        if (!System.IO.Directory.Exists(save_path))
        {
            System.IO.Directory.CreateDirectory(save_path);
        }
        Texture2D main_texture = main.texture;

        try
        {
            // The sprite's texture is copied into a new uncompressed RGBA32 texture, which is then
            // encoded and destroyed.
            Texture2D tex2d = new Texture2D(main_texture.width, main_texture.height, TextureFormat.RGBA32, false);
            tex2d.SetPixels(0, 0, main_texture.width, main_texture.height, main_texture.GetPixels());
            tex2d.Apply();

            byte[] byt = tex2d.EncodeToPNG();
            Destroy(tex2d);
            // Returns true even when nothing was written; only an IOException yields false.
            if (byt != null && byt.Length > 0)
            {
                System.IO.File.WriteAllBytes(path, byt);
            }
        }
        catch (System.IO.IOException ex)
        {
            Debug.Log("转换PNG失败：" + ex.ToString());
            return false;
        }
        return true;
    }
}
