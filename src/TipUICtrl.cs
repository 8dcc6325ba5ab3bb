/*
 * Drives the five hint rating rows: ChangeTip splits one level number into a 0 to 3 value per row,
 * and ChangeLv turns each value into a star pattern. ChangeLv finds each row's stars through that
 * row's GameObjContainer.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TipUICtrl : MonoBehaviour
{

    /// <summary>
    /// Set in Start, so it stays null until this component has started.
    /// </summary>
    public static TipUICtrl instance = null;

    public List<GameObject> sprList = new List<GameObject>();

    // Use this for initialization
    void Start()
    {
        instance = this;
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Fills rows from the top slot down. A slot takes whatever lv exceeds its threshold i*3, and
    /// the rest falls to lower slots. For lv=7, slots 4 and 3 get 0; slot 2 gets 1, leaving 6; slot
    /// 1 gets 3, leaving 3; slot 0 gets 3. That gives [3,3,1,0,0].
    /// </summary>
    public void ChangeTip(int lv)
    {
        int iLevel = lv;

        int[] iLvTbl = new int[5];

        // For lv up to 15, every slot stays within 0 to 3. For lv of 0 or less, every slot is 0.
        for (int i = 4; i >= 0; i--)
        {
            if (iLevel > i * 3)
            {
                iLvTbl[i] = iLevel - i*3;

                iLevel -= iLvTbl[i];
            }
            else
            {
                iLvTbl[i] = 0;
            }
        }

        for (int i = 0; i < 5; i++)
        {
            // sprList must hold at least five rows.
            ChangeLv(sprList[i], iLvTbl[i]);
        }

    }

    /// <summary>
    /// Each row needs at least three container entries, or a star is null. A value outside 0 to 3
    /// matches no branch, so the stars keep their previous state.
    /// </summary>
    private void ChangeLv(GameObject obj, int iLevel)
    {
        GameObjContainer objContainer = obj.GetComponent<GameObjContainer>();

        GameObject star1 = objContainer.GetGameObj(0);
        GameObject star2 = objContainer.GetGameObj(1);
        GameObject star3 = objContainer.GetGameObj(2);


        if (iLevel == 0)
        {
            star1.SetActive(true);
            star2.SetActive(false);
            star3.SetActive(false);
        }
        else if (iLevel == 1)
        {
            star1.SetActive(false);
            star2.SetActive(false);
            star3.SetActive(true);
        }
        else if (iLevel == 2)
        {
            star1.SetActive(false);
            star2.SetActive(true);
            star3.SetActive(true);

            // Level 2 shows the same star as level 3, but at 60% size.
            star2.transform.localScale = 0.6f * Vector3.one;

        }
        else if (iLevel == 3)
        {
            star1.SetActive(false);
            star2.SetActive(true);
            star3.SetActive(true);

            star2.transform.localScale = 1f * Vector3.one;
        }
    }
}
