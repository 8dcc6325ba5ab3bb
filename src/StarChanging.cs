/*
 * Shows a row of star objects for a grade from 1 to 5 and enables the OK button once a grade is
 * picked; disabling the object hides every star and locks the button again.
 */
using UnityEngine;
using UnityEngine.UI;

public class StarChanging : MonoBehaviour
{
    public GameObject[] Stars;
    public Button OKBtn;
    [HideInInspector]
    public int Grade;
    private int iTimer = 0;
    void OnDisable()
    {
        foreach (var item in Stars)
        {
            item.SetActive(false);
        }
        OKBtn.interactable = false;
    }

    public void ChangeStar(int grade)
    {
        if (grade < 1 || grade > 5)
        {
            Debug.LogError("Grade Error:" + grade);
        }
        Grade = grade;

        // Stars needs at least five entries. Indices below grade are shown, so grade 3 shows stars
        // 0 to 2; an out-of-range grade is logged, and the loop still runs.
        for (int i = 0; i < 5; i++)
        {
            if (i < grade)
            {
                Stars[i].SetActive(true);
            }
            else
            {
                Stars[i].SetActive(false);
            }
        }
        OKBtn.interactable = true;
    }
}
