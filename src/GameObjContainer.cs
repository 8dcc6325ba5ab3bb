/*
 * Holds an inspector-assigned list of objects and fetches them by index. An out-of-range index
 * returns null instead of throwing.
 */
using System.Collections.Generic;

using UnityEngine;

public class GameObjContainer : MonoBehaviour
{

    public List<GameObject> GameObjList;


    // Use this for initialization
    void Start()
    {

    }

    public GameObject GetGameObj(int idx)
    {
        if (idx >= GameObjList.Count || idx < 0)
        {
            return null;
        }

        return GameObjList[idx];
    }

    public Component GetGameObj(int idx, string classname)
    {
        if (idx >= GameObjList.Count || idx < 0)
        {
            return null;
        }

        // Looks up the component by type name string; returns null if the object lacks it.
        return GameObjList[idx].GetComponent(classname);
    }
}
