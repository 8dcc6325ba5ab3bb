/*
 * Shows a pop-up message. ShowMessage activates the background, restarts the FloatMsg animation
 * and sets the text, and the frame is resized on the second Update after that. The static ShowMsg
 * depends on instance, which is set only in Start.
 */
using UnityEngine;
using UnityEngine.UI;

public class FloatMsgCtrl : MonoBehaviour {
	public static FloatMsgCtrl instance;
	public GameObject bgObj;
	public Image frameImg;
	public Text msgTxt;
	int iResize;
	// Use this for initialization
	void Start () {
		instance = this;
	}

	public static void ShowMsg(string msg)
	{
		instance.ShowMessage(msg);
	}

	public void ShowMessage(string msg)
	{
		bgObj.SetActive(true);
		GetComponent<Animator>().Rebind();
		GetComponent<Animator>().Play("FloatMsg");
		msgTxt.text = msg;
		iResize = 2;
	}

	// Update is called once per frame
	protected virtual void Update () {
		if (iResize > 0)
		{
			if (iResize == 1)
			{
				ResetSize();
			}
			iResize--;
		}
	}

	void ResetSize()
	{
		float w = msgTxt.rectTransform.sizeDelta.x;
		float h = msgTxt.rectTransform.sizeDelta.y;
		// The frame is 140 wider than the text, with a minimum of 700, and 215 taller. For
		// example, text of 400x100 gives a frame of 700x315.
		frameImg.rectTransform.sizeDelta = new Vector2(Mathf.Max(w+140,700), h + 215);
	}


	public void OnClose()
	{
		bgObj.SetActive(false);
    }
}
