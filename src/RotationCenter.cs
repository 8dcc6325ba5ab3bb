/*
 * Builds a level as a scrambled 3D puzzle and runs the drag-to-align play. Each polygon from the
 * level data is cut into random triangles; their corners get random depths and a depth-based
 * scale, and the whole transform starts at an offset rotation. Dragging rotates it about a fixed
 * pivot. When the X and Y parts of the rotation come near identity, input locks, Update eases it
 * to identity and hands over to PlayingCtrl.ShowResult. Children from index 2 on are treated as
 * the pieces, and the first two are left alone. It also keeps a 0–150 alignment score and runs a
 * repeating diagonal light sweep.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using System.Globalization;

public class RotationCenter : MonoBehaviour {
    [Header(" GameObjects ")]
    public GameObject mainRoot;
    public GameObject mainCamera;
    public triangle_mesh triangleObj; 
    
    [Header(" Control ")]
	public float rotationSpeed;
    public float smooth; 
    /// <summary>
    /// Per-frame Slerp factor used to ease back to identity after the lock.
    /// </summary>
    public float finishSmooth;    
    /// <summary>
    /// Per-frame Lerp factor by which the spin decays toward zero after release.
    /// </summary>
    public float inertia;     
    
	/// <summary>
	/// Pivot for all drag and guide rotations, 990 units along Z rather than the origin.
	/// </summary>
	Vector3 oriPoint = new Vector3(0, 0, 990);
	Vector3 vRY = new Vector3(1, 0, 0);
	Vector3 pressedPos;
    Vector3 actualPos;
    float targetRotX;    
    float targetRotY;
    bool canRotate;
    /// <summary>
    /// Also scales each triangle's vertices and feeds CalcRatio.
    /// </summary>
    public static float fMainRootScale = 0.18f;

    bool started;
    [Header(" Image Management ")]
    public SpriteRenderer imageSR;  // the spriteRenderer of main image.
    public Animator imageAnimator;      // the animator of main image.

    //--
    public static RotationCenter instance;

    float fRotationZ;
    /// <summary>
    /// Chosen at random per level; selects which half GetRotationZ folds into.
    /// </summary>
    bool bLeftSide;
    /// <summary>
    /// Running max and min of y and -x over all flat corners of the level, used as the start and
    /// end of the light sweep.
    /// </summary>
    float lineBUp;      // the border of two, up, down lines
    float lineBDown;
    Coroutine lightEffect;
    int angleDistance;

    //---------------------------------------------
    void Start () {
        instance = this;
        transform.localScale = fMainRootScale * Vector3.one;
    }
    //-------
	void Update () {		
        // started stays false until SplitImageCoroutine has built and posed the pieces, and again
        // once the result is shown.
        if (started)
        {              
            if (canRotate)
            { 
                // manage the control
                ManageControl();
            }
            else
            {                
                transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.identity, finishSmooth);

                // Within 1 degree the rotation snaps to identity and started is cleared, so the
                // result is shown only once.
                if (Quaternion.Angle(Quaternion.identity, transform.rotation) < 1)
                {
                    transform.rotation = Quaternion.Slerp(transform.rotation, Quaternion.identity, finishSmooth*3);
                    // the level is finished.
                    started = false;
                    transform.rotation = Quaternion.identity;

                    PlayingCtrl.instance.CloseNewBieTip();
                    PlayingCtrl.instance.ShowResult();
                }                
            }
            UpdateTips();
        }
    }
    /// <summary>
    /// Destroy All Parts
    /// </summary>
    public void DestroyParts()
    {
        // Each child is detached before Destroy because Destroy only takes effect at the end of
        // the frame; without that, childCount would not drop and the loop would never end.
        while (transform.childCount > 2) {
            Transform childObj = transform.GetChild(2);
            childObj.parent = null;
            GameObject.Destroy(childObj.gameObject);
        }
        started = false;
        transform.rotation = Quaternion.identity;
    }

    public void ActiveAll()
    {
        for (int i = 2; i < transform.childCount; i++)
        {
            Transform childObj = transform.GetChild(i);
            if (childObj != null)
            {
                childObj.gameObject.SetActive(true);
            }
        }
    }
    /// <summary>
    /// touch, mouse control
    /// </summary>
    private void ManageControl()
    {
        // While the settings panel is open the pieces freeze entirely, including any inertia.
        if (SettingCtrl.instance.IsOpen())
        {
            
            return;
        }
        //catch touch start position
        if (Input.GetMouseButtonDown(0))
        {
            // Positions are relative to the screen center; targets are zeroed so a new press
            // starts without leftover spin.
            pressedPos = GetCorrectedMousePos();
            actualPos = pressedPos;
            targetRotX = 0;
            targetRotY = 0;
        }
        else if (Input.GetMouseButton(0))
        {
            // Only the quaternion's x and y parts are tested against 0.02, about 2.3 degrees, so
            // any Z spin still counts as solved; the check runs only while the button is held.
            if (Mathf.Abs(transform.rotation.x - Quaternion.identity.x) < 0.02f)
            {
                if (Mathf.Abs(transform.rotation.y - Quaternion.identity.y) < 0.02f)
                {
                    canRotate = false;
                    SoundCtrl.instance.PlayShowResult();
                }
            }

            // Direction is this frame's movement only, since pressedPos is reset to the current
            // position after rotating.
            actualPos = GetCorrectedMousePos();
            float directionX = actualPos.x - pressedPos.x;
            float directionY = actualPos.y - pressedPos.y;
            
            //compare start and end position, normalize to screen size
            float horizontalValue = directionX / Screen.width * -rotationSpeed;
            float verticalValue   = directionY / Screen.height * rotationSpeed;

            // The smoothed value is scaled by deltaTime and stored, so next frame's Lerp starts
            // from this frame-sized value.
            targetRotX = Mathf.Lerp( targetRotX, horizontalValue, smooth) * Time.deltaTime;
            targetRotY = Mathf.Lerp( targetRotY, verticalValue, smooth) * Time.deltaTime;
            
            transform.RotateAround(oriPoint, vRY, targetRotY);
			transform.RotateAround(oriPoint, Vector3.up, targetRotX);

            //set start position of next frame to current frame             
            pressedPos = GetCorrectedMousePos();
        }
        else
        {
            // After release, the last per-frame values decay by inertia each frame, giving a
            // coasting spin not tied to deltaTime.
            targetRotX = Mathf.Lerp( targetRotX, 0, inertia);
            targetRotY = Mathf.Lerp( targetRotY, 0, inertia);         
            transform.RotateAround(oriPoint, vRY, targetRotY);
			transform.RotateAround(oriPoint, Vector3.up, targetRotX);
        }
    }

    public float GetRotationZ()
    {
        // Folds Z into 0–180 on the left side and 180–360 on the right, e.g. 270 gives 90 on the
        // left and 90 gives 270 on the right.
        float fz = instance.transform.localEulerAngles.z;
        if (bLeftSide)
        {
            if (fz < 0)
            {
                fz += 360;
            }
            fz = 180 - Mathf.Abs(fz - 180);
        }
        else
        {
            if (fz < 0)
            {
                fz += 360;
            }
            fz = 180 + Mathf.Abs(fz - 180);
        }
        return fz;
    }
	
	private Vector3 GetCorrectedMousePos(){
		float x = Screen.width;
		float y = Screen.height;
		// Shifts mouse coordinates so the screen center is (0, 0).
		var correctedNewPos = new Vector3(Input.mousePosition.x - x / 2, Input.mousePosition.y - y/2, 0);
		return correctedNewPos;
	}

    /// <summary>
    /// Creates the triangles.
    /// </summary>
    /// <param name="level">Level id</param>
    public void CreateTriangles(int level)
    {
        started = false;
        PlayingCtrl.instance.CloseNewBieTip();
		bLeftSide = Random.Range (0, 2) == 0;        
        // The coroutine waits for the end of the frame before building; started is false
        // meanwhile, so Update ignores input.
        StartCoroutine(SplitImageCoroutine(level));
    }

    IEnumerator SplitImageCoroutine(int level)
    {
        yield return new WaitForEndOfFrame();
        // With the color tip shown, the start pose is fixed except for Z; otherwise all three
        // angles are random.
        transform.localEulerAngles = new Vector3(40, 150, Random.Range(-360f, 360f));
        if (!GameInit.IsShowColorTip())
        {
            transform.localEulerAngles = new Vector3(Random.Range(-360f, 360f), Random.Range(-360f, 360f), Random.Range(-360f, 360f)); 
        }
        angleDistance = 150;
        // A player with no completed levels gets the guide and an unrotated start.
        if (PlayerInfo.GetFinishAmount() == 0)
        {
            PlayingCtrl.instance.OpenNewBieTip();
            angleDistance = 0;
            transform.localEulerAngles = Vector3.zero;
        }

        // A finished level starts aligned and is locked below, so Update shows its result at once.
        if (PlayerInfo.IsLevelFinished(level))
        {
            transform.localEulerAngles = Vector3.zero;
        }
        CreateAllTriangle(level);// poly logo views
        canRotate = true;
        // Guide demo: from identity, it turns 10 degrees about X, then 10 about Y, in 0.5-degree
        // steps one per frame, leaving the offset the player must undo.
        if (PlayerInfo.GetFinishAmount() == 0)
        {
            PlayingCtrl.instance.OpenNewBieTip();
            angleDistance = 150;
            transform.localEulerAngles = Vector3.zero;
            yield return new WaitForSeconds(1);
            float moveCount = 0;
            float step = 0.5f;
            while (moveCount < 10)
            {
                transform.RotateAround(oriPoint, vRY, step);
                moveCount += step;
                yield return null;
            }
            moveCount = 0;
            while (moveCount < 10)
            {
                transform.RotateAround(oriPoint, Vector3.up, step);
                moveCount += step;
                yield return null;
            }
            
        }
        started = true;

        if (PlayerInfo.IsLevelFinished(level))
        {
            canRotate = false;
            SoundCtrl.instance.PlayShowResult();
        }
        yield return null;
    }

    private void CreateAllTriangle(int level)
    {
        // The Level table maps the level key to a resource id that names the polygon data.
        JsonData jsonLevel = DataMgr.LoadTableJsonData("Level");
        int id = int.Parse(jsonLevel[level.ToString()]["resid"].ToString());
        // Zero-padded to three digits, e.g. 7 gives "007"; ids of 100 and up come out unchanged
        // either way.
        string name = string.Format("{0:000}", id);
        if (id >= 100)
        {
            name = id.ToString();
        }
        JsonData worldArray = DataMgr.LoadJsonData(name);
        // update chapter
        PlayingCtrl.instance.SetData(id);
        // Reset so each level's bounds come only from its own corners.
        lineBUp = -700;
        lineBDown = 700;

        for (int i = 0; i < worldArray.Count; i++)
        {
            // Each entry has amount corners under borders keys "1" to amount, plus a color
            // "r,g,b". Values are parsed with the invariant culture, so a decimal point reads the
            // same in any locale.
            int amount = int.Parse(worldArray[i]["amount"].ToString());
            string[] tempcolors = worldArray[i]["color"].ToString().Split(',');
            Color tempColor = new Color(float.Parse(tempcolors[0], CultureInfo.InvariantCulture), float.Parse(tempcolors[1], CultureInfo.InvariantCulture), float.Parse(tempcolors[2], CultureInfo.InvariantCulture));

            // Polygons with more than three corners are split into amount - 2 triangles that share
            // the polygon's color and the name obj_ plus its index; entries with fewer than three
            // corners are skipped.
            if (amount > 3)
            {
                int[] segIndex = new int[amount];
                for (int j = 1; j <= amount; j++)
                {
                    segIndex[j-1] = j;
                }

                List<int[]> listBorders = GetSepTriangle(segIndex);
                
                for (int j = 0; j < listBorders.Count; j++)
                {
                    Vector2[] tempPoints = new Vector2[3];
                    for (int k = 0; k < 3; k++)
                    {
                        int nPos = listBorders[j][k];
                        string[] temppoint = worldArray[i]["borders"][nPos.ToString()].ToString().Split(',');
                        Vector2 newpoint = new Vector2(float.Parse(temppoint[0], CultureInfo.InvariantCulture), float.Parse(temppoint[1], CultureInfo.InvariantCulture));
                        tempPoints[k] = newpoint;
                    }
                    CreateTriangle(tempPoints[0], tempPoints[1], tempPoints[2], tempColor, i);
                }

            }
            else if (amount == 3)
            {
                Vector2[] tempPoints = new Vector2[3];
                for (int j = 1; j <= 3; j++)
                {
                    string[] temppoint = worldArray[i]["borders"][j.ToString()].ToString().Split(',');
                    Vector2 newpoint = new Vector2(float.Parse(temppoint[0], CultureInfo.InvariantCulture), float.Parse(temppoint[1], CultureInfo.InvariantCulture));
                    tempPoints[j - 1] = newpoint;
                }
                CreateTriangle(tempPoints[0], tempPoints[1], tempPoints[2], tempColor, i);
            }
        }

    }

    /// <summary>
    /// Creates the triangle.
    /// </summary>
    /// <param name="a">First corner.</param>
    /// <param name="b">Second corner.</param>
    /// <param name="c">Third corner.</param>
	void CreateTriangle(Vector3 a, Vector3 b, Vector3 c, Color co, int id = 0){
        // Bounds are taken from the flat corners, before depth is added, over both y and -x.
        lineBUp = Mathf.Max(a.y, -a.x, lineBUp);
        lineBUp = Mathf.Max(b.y, -b.x, lineBUp);
        lineBUp = Mathf.Max(c.y, -c.x, lineBUp);

        lineBDown = Mathf.Min(a.y, -a.x, lineBDown);
        lineBDown = Mathf.Min(b.y, -b.x, lineBDown);
        lineBDown = Mathf.Min(c.y, -c.x, lineBDown);
        float fOriScale = fMainRootScale;
        Vector3[] vo3 = RandomPoint(a, b, c);
        a = vo3[0];
        b = vo3[1];
        c = vo3[2];

        // triangle center
        Vector3 gravity = (a + b + c) / 3;
        // Each piece sits at the displaced centroid, with its corners given relative to it and
        // scaled by fMainRootScale.
        triangle_mesh tempObj = Instantiate(triangleObj, Vector3.zero, Quaternion.identity);
        tempObj.name = "obj_" + id;
        tempObj.transform.parent = mainRoot.transform;
        tempObj.transform.localPosition = gravity;
        // Corners are handed to OnDraw in one winding: kept when IsClockWise is false, reversed
        // otherwise; Z is dropped for the test.
        if (!IsClockWise(a, b, c))
        {
            tempObj.OnDraw(fOriScale * (a - gravity), fOriScale * (b - gravity), fOriScale * (c - gravity), co);
        }
        else
        {
            tempObj.OnDraw(fOriScale * (c - gravity), fOriScale * (b - gravity), fOriScale * (a - gravity), co);         
        }
    } 

    float CalcRatio(float z)
    {
        // Example with scale 0.18: z = -400 gives 0.928 and z = 400 gives 1.072.
        return (z * fMainRootScale + 1000) / 1000;
    }

    Vector3[] RandomPoint(Vector3 a, Vector3 b, Vector3 c)
    {
        Vector3[] vo3 = new Vector3[3];
        
        float baseZ = -400;
        float baseMax = 300;
        float cornerSpread = 100;
        // One base depth per triangle in -400..300, with each corner adding up to 100, so a
        // triangle's corners stay within 100 of each other.
        float zS = Random.Range(baseZ, baseMax);
        float ratio;
        float zA = zS + Random.Range(0, cornerSpread);
        ratio = CalcRatio(zA);
        a = ratio * a + Vector3.forward * zA;
        float zB = zS + Random.Range(0, cornerSpread);
        ratio = CalcRatio(zB);
        b = ratio * b + Vector3.forward * zB;
        float zC = zS + Random.Range(0, cornerSpread);
        ratio = CalcRatio(zC);
        c = ratio * c + Vector3.forward * zC;
        vo3[0] = a;
        vo3[1] = b;
        vo3[2] = c;
        return vo3;
    }

    Vector3[] RandomPoint2(Vector3 a, Vector3 b, Vector3 c)
    {
        Vector3[] vo3 = new Vector3[3];

        float baseZ = -400;
        float baseMax = 300;
        float cornerSpread = 100;
        float zS = Random.Range(baseZ, baseMax);
        // Same depths as RandomPoint, but x and y are left unscaled.
        float ratio = 1;
        float zA = zS + Random.Range(0, cornerSpread);
        a = ratio * a + Vector3.forward * zA;
        float zB = zS + Random.Range(0, cornerSpread);
        b = ratio * b + Vector3.forward * zB;
        float zC = zS + Random.Range(0, cornerSpread);
        c = ratio * c + Vector3.forward * zC;
        vo3[0] = a;
        vo3[1] = b;
        vo3[2] = c;
        return vo3;
    }

    /// <summary>
    /// Determines whether the triangle a b c is ordered clockwise.
    /// </summary>
    /// <returns><c>true</c> if the points a b c are clockwise; otherwise, <c>false</c>.</returns>
    /// <param name="a">First corner.</param>
    /// <param name="b">Second corner.</param>
    /// <param name="c">Third corner.</param>
    bool IsClockWise(Vector2 a, Vector2 b, Vector2 c)
    {
        // Z of the cross product of edges ab and bc; zero, i.e. collinear corners, counts as
        // clockwise.
        float disA = (b.x - a.x) * (c.y - b.y)- (b.y - a.y)* (c.x - b.x);
        if (disA >= 0)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Gets the sep triangle.
    /// </summary>
    /// <returns>The sep triangle.</returns>
    /// <param name="borders">Borders.</param>
    List<int[]> GetSepTriangle(int[] borders)
    {
        List<int[]> listBorders = new List<int[]>();
        if (borders.Length <= 3)
        {
            listBorders.Add(borders);
        }
        else
        {
            List<int[]> listSep = new List<int[]>();
            listSep.Add(borders);
            // Works in rounds. Each pending polygon is rotated at random, then cut along the
            // diagonal from its first corner to corner r, giving [0..r] and [r..end, 0]. E.g.
            // [3,4,5,1,2] with r = 2 gives [3,4,5] and [5,1,2,3]. Pieces of three go to the
            // result, so an n-corner polygon ends as n - 2 triangles.
            while (listSep.Count > 0)
            {
                List<int[]> listTemp = new List<int[]>();

                for (int i = 0; i < listSep.Count; i++)
                {
                    int[] randomBorder = listSep[i];
                    randomBorder = GetRandomBorder(randomBorder);
                    if (randomBorder.Length <= 3)
                    {
                        listBorders.Add(randomBorder);
                    }
                    else
                    {
                        int rIndex = GetRandomIndex(randomBorder);
                        int[] b1 = new int[rIndex + 1];
                        int[] b2 = new int[randomBorder.Length - rIndex + 1];
                        for (int j = 0; j <= rIndex; j++)
                        {
                            b1[j] = randomBorder[j];
                        }
                        for (int j = rIndex; j < randomBorder.Length; j++)
                        {
                            b2[j - rIndex] = randomBorder[j];
                        }
                        b2[randomBorder.Length - rIndex] = randomBorder[0];
                        listTemp.Add(b1);
                        listTemp.Add(b2);
                    }
                }

                listSep = listTemp;
            }
        }

        return listBorders;
    }

    int GetRandomIndex(int[] a)
    {
        // Integer Range excludes the top, so r is 2..n-2 and both pieces keep at least three
        // corners; for n = 4 it is always 2.
        return Random.Range(2, a.Length - 1);
    }

    int[] GetRandomBorder(int[] a)
    {
        // Three reversals rotate the array left by rNum + 1 in place, e.g. [1,2,3,4] with rNum 1
        // becomes [3,4,1,2]; rNum = n - 1 leaves it unchanged.
        int rNum = Random.Range(0, a.Length);
        Reverse(a, 0, rNum);
        Reverse(a, rNum + 1, a.Length - 1);
        Reverse(a, 0, a.Length - 1);
        return a;
    }

    void Reverse(int[] a, int start, int end)
    {
        // Reverses a[start..end] in place, both ends inclusive.
        while (start < end)
        {
            int t = a[end];
            a[end] = a[start];
            a[start] = t;
            start++;
            end--;
        }
    }

    #region Light Effect
    public void DoLightEffect()
    {
        lightEffect = StartCoroutine(IEffect());
    }

    public void StopLightEffect()
    {
        if (lightEffect != null)
        {
            StopCoroutine(lightEffect);
        }
        lightEffect = null;
    }

    IEnumerator IEffect()
    {
        while (true)
        {
            float y = lineBUp;
            // delta is negative since lineBDown is the minimum, so y falls from the top bound in
            // about ten steps 0.08 s apart.
            float delta = (lineBDown - lineBUp) / 10;
            while (y > lineBDown)
            {
                int objNum = 0;
                for (int i = 2; i < transform.childCount; i++)
                {
                    Transform childObj = transform.GetChild(i);
                    if (childObj.GetComponent<triangle_mesh>().IsDoEffect())
                    {
                        continue;
                    }
                    // Pieces whose center lies above the line y = x + current y start their
                    // effect; IsDoEffect skips those already lit.
                    if (childObj.transform.localPosition.y > childObj.transform.localPosition.x + y)
                    {
                        objNum++;
                        childObj.GetComponent<triangle_mesh>().DoEffect();
                    }
                }
                y += delta;
                yield return new WaitForSeconds(0.08f);
            }
            for (int i = 2; i < transform.childCount; i++)
            {
                Transform childObj = transform.GetChild(i);
                childObj.GetComponent<triangle_mesh>().ResetEffect();
            }
            // After a sweep all pieces are reset, and the sweep repeats every five seconds until
            // StopLightEffect.
            yield return new WaitForSeconds(5.0f);
        }        
    }
    #endregion

    void UpdateTips()
    {
        // Z is dropped so only the X/Y misalignment counts; angleDistance runs 0..150, reaching
        // 150 at alignment.
        Quaternion n1 = Quaternion.Euler(transform.localEulerAngles.x, transform.localEulerAngles.y, 0);
        float angle = Quaternion.Angle(Quaternion.identity, n1);
        angle = Mathf.Max(0, angle);
        angle = Mathf.Min(150, angle);
        // E.g. 30 degrees off gives 120; anything past 150 gives 0.
        angleDistance = (int) (150 - angle);
    }

    public int GetAngleDistance()
    {
        return angleDistance;
    }

    public bool IsStartRotation()
    {
        // True from the end of the build until alignment is reached.
        return started;
    }
}
