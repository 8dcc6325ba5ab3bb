/*
 * Traces triangles over an image. Each click adds a point, and every third click closes an
 * outline, samples the image colour under that point and adds a list entry with a delete button.
 * Outlines, entries and colours share one running index across three dictionaries. The whole set
 * is rewritten to JSON after every add or delete. At start, the stored triangle set is read back
 * and each triangle is placed at a random depth.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;
using LitJson;
using System.Globalization;

public class UIMgr : MonoBehaviour
{
    public Camera UICamera;
    public RectTransform imgRootTransform;
    public LineRenderer cloneLine;
    public GameObject mainRoot;
    public Image mainImg;
    public GameObject cloneItemObj;
    public triangle_mesh triangleObj;

    private Texture2D theTexture;
    private float imgH;
    private float imgW;

    private List<Vector2> drawLine = new List<Vector2>();
    private Dictionary<int, LineRenderer> lineDict = new Dictionary<int, LineRenderer>();
    private Dictionary<int, GameObject> itemDict = new Dictionary<int, GameObject>();
    private Dictionary<int, Color> colorDict = new Dictionary<int, Color>();
    private float width;
    private float height;
    private int curIdx = 0;
    private LineRenderer tempLine;
    private FileInfo file;
    void Start()
    {
        // Clicks come in the image root's units and are sampled from the texture's pixels.
        theTexture = mainImg.sprite.texture;
        imgW = theTexture.width;
        imgH = theTexture.height;
        width = imgRootTransform.rect.width;
        height = imgRootTransform.rect.height;
        CreateAllTriangle();
    }
    

    void Update()
    {
    }

    public void OnClick()
    {

        Vector2 point;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(imgRootTransform, Input.mousePosition, UICamera, out point);
        Log.print("mouse", Input.mousePosition, point);

        DrawLine(point);
    }

    void DrawLine(Vector2 point)
    {
        // A triangle's first point creates a new outline with all four positions at that point, so
        // the corners not yet placed draw only zero-length segments.
        if (drawLine.Count == 0)
        {
            tempLine = Instantiate(cloneLine, Vector3.zero, Quaternion.identity);
            tempLine.gameObject.SetActive(true);
            tempLine.transform.parent = cloneLine.transform.parent;
            tempLine.transform.localScale = Vector3.one;
            tempLine.positionCount = 4;
            for (int i = 0; i < 4; i++)
            {
                tempLine.SetPosition(i, point);
            }
        }
        tempLine.SetPosition(drawLine.Count, point);
        drawLine.Add(point);
        if (drawLine.Count == 3)
        {
            // The fourth position repeats the first corner, which closes the outline.
            tempLine.SetPosition(drawLine.Count, drawLine[0]);
            lineDict.Add(curIdx,tempLine);
            // The local point is mapped to a texture pixel with the pivot taken as the centre. For
            // example, width 800 and imgW 400 map point.x 0 to pixel 200 and point.x -400 to pixel
            // 0.
            int x = (int)((point.x + width / 2) / width * imgW);
            int y = (int)((point.y + height / 2) / height * imgH);
            Color co = theTexture.GetPixel(x,y);
            OnAddPoint(curIdx, tempLine, co);
            Vector2 centerPoint = Vector2.zero;
            for (int i = 0; i < 3; i++)
            {
                centerPoint += drawLine[i];
            }
            centerPoint /= 3;
            tempLine.GetComponentInChildren<Text>().text = curIdx.ToString();
            tempLine.GetComponentInChildren<Text>().transform.localPosition = centerPoint;
            // Indices only increase, so a deleted index is never reused and the dictionary keys
            // stay unique.
            curIdx++;
            drawLine.Clear();
        }
    }

    void OnAddPoint(int idx,LineRenderer line,Color co)
    {
        GameObject obj = Instantiate(cloneItemObj, Vector3.zero, Quaternion.identity);
        obj.SetActive(true);
        obj.transform.parent = cloneItemObj.transform.parent;
        obj.transform.localScale = Vector3.one;
        itemDict.Add(idx, obj);
        colorDict.Add(idx, co);
        Text labelText = obj.GetComponent<GameObjContainer>().GetGameObj(0).GetComponent<Text>();
        string s = string.Format("id:{0:}", idx);
        labelText.text = s;
        Button btn = obj.GetComponent<GameObjContainer>().GetGameObj(1).GetComponent<Button>();
        // The lambda captures this call's idx, so each delete button removes only its own
        // triangle.
        btn.onClick.AddListener(() =>
        {
            OnDelPoint(idx);
        }
        );
        obj.GetComponent<GameObjContainer>().GetGameObj(2).GetComponent<Image>().color = co;
        OnSave();
    } 

    void OnDelPoint(int idx)
    {
        // idx must be present in lineDict and itemDict, otherwise the indexer throws
        // KeyNotFoundException.
        LineRenderer l = lineDict[idx];
        Destroy(l.gameObject);
        GameObject obj = itemDict[idx];
        Destroy(obj.gameObject);
        lineDict.Remove(idx);
        itemDict.Remove(idx);
        colorDict.Remove(idx);
        OnSave();
    }

    public void OnSave()
    {
        // The path is fixed on the first save from the image's name. After that, CreateText
        // truncates the file and rewrites it in full each time.
        if (file == null)
        {
            string path = Application.dataPath + "/../Assets/OutputFile/" + mainImg.name + ".json";
            file = new FileInfo(path);
        }
        StreamWriter sw = file.CreateText();
        sw.WriteLine(GetSaveStr());
        sw.Close();
    }

    /// <summary>
    /// Builds the JSON by hand, one object per index. Corners are written as "x,y" strings and the
    /// colour as "r,g,b,a". The .00 format omits a zero integer part, so 0.5 is written as .50,
    /// which float.Parse still reads.
    /// </summary>
    string GetSaveStr()
    {
        List<string> strList = new List<string>();
        strList.Add("{");
        foreach(var kv in lineDict)
        {
            Color co = colorDict[kv.Key];
            strList.Add(string.Format("    \"{0:D}\":{{",kv.Key));
            strList.Add(string.Format(CultureInfo.InvariantCulture, "        \"a\": \"{0:.00},{1:.00}\",", kv.Value.GetPosition(0).x, kv.Value.GetPosition(0).y));
            strList.Add(string.Format(CultureInfo.InvariantCulture, "        \"b\": \"{0:.00},{1:.00}\",", kv.Value.GetPosition(1).x, kv.Value.GetPosition(1).y));
            strList.Add(string.Format(CultureInfo.InvariantCulture, "        \"c\": \"{0:.00},{1:.00}\",", kv.Value.GetPosition(2).x, kv.Value.GetPosition(2).y));
            strList.Add(string.Format(CultureInfo.InvariantCulture, "        \"color\": \"{0:0.00},{1:0.00},{2:0.00},{3:0.00}\"",co.r, co.g, co.b,co.a));
            strList.Add("    },");
        }
        // Drops the last entry's closing line with its trailing comma, and the next line adds it
        // back without one; with no entries the object is left empty.
        if (lineDict.Count > 0)
        {
            strList.RemoveAt(strList.Count - 1);

            strList.Add("    }");
        }
        strList.Add("}");
        string str = string.Join("\n", strList.ToArray());
        return str;
    }

    void CreateAllTriangle()
    {
        // Reads Resources/Data/1003, not the file that OnSave writes. Any alpha in the colour
        // string is ignored.
        JsonData data = DataMgr.LoadJsonData("1003");
        for (int i = 0; i < data.Count; i++)
        {
            string[] l = data[i]["a"].ToString().Split(',');
            Vector2 pa = new Vector2(float.Parse(l[0], CultureInfo.InvariantCulture), float.Parse(l[1], CultureInfo.InvariantCulture));
            l = data[i]["b"].ToString().Split(',');
            Vector2 pb = new Vector2(float.Parse(l[0], CultureInfo.InvariantCulture), float.Parse(l[1], CultureInfo.InvariantCulture));
            l = data[i]["c"].ToString().Split(',');
            Vector2 pc = new Vector2(float.Parse(l[0], CultureInfo.InvariantCulture), float.Parse(l[1], CultureInfo.InvariantCulture));
            l = data[i]["color"].ToString().Split(',');
            Color co = new Color(float.Parse(l[0], CultureInfo.InvariantCulture), float.Parse(l[1], CultureInfo.InvariantCulture), float.Parse(l[2], CultureInfo.InvariantCulture));
            CreateTriangle(pa, pb, pc, co);
        }
    }

    void CreateTriangle(Vector3 a, Vector3 b, Vector3 c,Color co)
    {
        float scale = 0.1f;
        Vector3[] r = RandomPoint(a, b, c);
        a = r[0];
        b = r[1];
        c = r[2];
        Vector3 centerPoint = (a + b + c) / 3;
        triangle_mesh triangle = Instantiate(triangleObj, Vector3.zero, Quaternion.identity);
        Log.print("centerPoint", centerPoint);
        triangle.transform.parent = mainRoot.transform;
        triangle.transform.localPosition = centerPoint;
        // When IsClockWise returns true, a and c are swapped so that OnDraw always gets the same
        // winding.
        if (!IsClockWise(a, b, c))
        {
            triangle.OnDraw(scale * (a - centerPoint), scale * (b - centerPoint), scale * (c - centerPoint),co);
        }
        else
        {
            triangle.OnDraw(scale * (c - centerPoint), scale * (b - centerPoint), scale * (a - centerPoint),co);
        }
    }

    float CalcRatio(float z)
    {
        // Maps depth to a size factor: z -1000 gives 0.9, z 0 gives 1.0 and z 1000 gives 1.1.
        return (z * 0.1f + 1000) / 1000;
    }

    Vector3[] RandomPoint(Vector3 a, Vector3 b, Vector3 c)
    {
        Vector3[] r = new Vector3[3];
        float mi = -1000;
        float ma = 1000;
        // With step 0, Random.Range(0, step) returns 0, so all three corners share depth p. For
        // example, p 500 gives ratio 1.05 and moves corner (10,20) to (10.5,21,500).
        float step = 0 ;
        float p = Random.Range(mi, ma);
        float za = p+Random.Range(0,step);
        float ra = CalcRatio(za);
        a = ra * a + Vector3.forward *za;
        float zb = p +Random.Range(0, step);
        float rb = CalcRatio(zb);
        b = rb * b + Vector3.forward * zb;
        float zc = p+Random.Range(0, step);
        float rc = CalcRatio(zc);
        c = rc * c + Vector3.forward * zc;
        r[0] = a;
        r[1] = b;
        r[2] = c;
        return r;
    }

    bool IsClockWise(Vector2 a, Vector2 b, Vector2 c)
    {
        // This is the z component of the cross product of edges ab and bc. For example, a(0,0),
        // b(1,0), c(1,1) gives 1, so the method returns true. Collinear corners give 0 and also
        // return true.
        float value = (b.x - a.x) * (c.y - b.y) - (b.y - a.y) * (c.x - b.x);
        if (value >= 0.0)
        {
            return true;
        }
        return false;
    }
}
