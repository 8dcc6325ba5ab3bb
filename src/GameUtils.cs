/*
 * Shows and hides whole canvas groups: a hidden group is transparent and takes no input, a shown
 * one is opaque and takes input.
 */
using UnityEngine;

public class GameUtils
{
    public static void HideAllCGs(CanvasGroup[] cgs)
    {
        foreach (CanvasGroup cg in cgs)
        {
            cg.alpha = 0;
            cg.interactable = false;
            cg.blocksRaycasts = false;
        }
    }

    public static void EnableCG(CanvasGroup cg)
    {
        cg.alpha = 1;
        cg.interactable = true;
        cg.blocksRaycasts = true;
    }
}
