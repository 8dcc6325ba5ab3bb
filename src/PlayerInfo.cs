/*
 * Keeps player progress in PlayerPrefs: a completed-level count cached in a static field after
 * Init, per-level finished flags under "Image" plus the level number, and the highest finished
 * level; debug makes every level read as finished.
 */
using UnityEngine;

public class PlayerInfo {
    static int finishAmount;

    public static bool debug = false;

    public PlayerInfo()
    {

    }

    public static void Init()
    {
        // Falls back to the current static value, which is 0 on a fresh start.
        finishAmount = PlayerPrefs.GetInt("FinishAmount", finishAmount);
        if (debug)
        {
            finishAmount = 1000;
        }
    }

    public static int GetFinishAmount()
    {
        return finishAmount;
    }

    public static void AddFinishAmount(int amount = 1)
    {
        finishAmount += amount;
        PlayerPrefs.SetInt("FinishAmount", finishAmount);
        PlayerPrefs.Save();
    }

    public static bool IsLevelFinished(int level)
    {
        if (debug)
        {
            return true;
        }
        return PlayerPrefs.GetInt("Image" + level, 0) == 1;

    }

    public static void SaveFinishLevel(int level)
    {
        PlayerPrefs.SetInt("Image" + level, 1);
        // MaxLevel only ever rises.
        if (PlayerPrefs.GetInt("MaxLevel", 0) < level)
        {
            PlayerPrefs.SetInt("MaxLevel", level);
        }
        PlayerPrefs.Save();
    }

    public static int GetMaxFinishLevel()
    {
        return PlayerPrefs.GetInt("MaxLevel", 0);
    }
     
}
