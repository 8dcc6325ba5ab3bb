/*
 * Loads a TextAsset by name from Resources under Table/ or Data/ and parses its text with LitJson.
 * A name with no asset makes Resources.Load return null, so reading its text throws.
 */
using UnityEngine;
using LitJson;

public class DataMgr {
    public static JsonData LoadTableJsonData(string name)
    {
        string path = "Table/" + name;
        TextAsset txtAsset = (TextAsset)Resources.Load(path, typeof(TextAsset));
        JsonData data = JsonMapper.ToObject(txtAsset.text);
        return data;
    }

    public static JsonData LoadJsonData(string name)
    {
        string path = "Data/" + name;
        TextAsset txtAsset = (TextAsset)Resources.Load(path, typeof(TextAsset));
        JsonData data = JsonMapper.ToObject(txtAsset.text);
        return data;
    }
}
