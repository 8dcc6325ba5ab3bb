/*
 * Joins any number of values with spaces into one Unity log line.
 */
using System;
using UnityEngine;

public class Log
{

    public static void print(params System.Object[] o)
    {
        string a = string.Empty;
        for (int i = 0; i < o.Length; i++)
        {
            // Every value, the last included, is followed by a space.
            a += o[i]+" ";
        }

        Debug.Log(a);
    }

}
