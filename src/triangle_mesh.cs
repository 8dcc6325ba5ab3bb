/*
 * Draws one coloured triangle as a mesh that faces the camera and turns with the rotation centre.
 * OnDraw builds the mesh and keeps the base colour. While rotation runs with colour tips on,
 * Update brightens the triangle by the reported angle distance. DoEffect lightens it for 0.1 s,
 * and then Update restores the base colour.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
public class triangle_mesh : MonoBehaviour {
    public Transform mainCamera;
    private bool bFirstShow = true;
    private bool bEffect = false;
    private Color co;
    private int step;
    float effectTime = 0;
    bool bClose = true;

    // Use this for initialization
    void Start () {
        bEffect = false;
    }
	
	// Update is called once per frame
	void Update () {

        transform.forward = mainCamera.forward;

        float x = transform.localEulerAngles.x;
        float y = transform.localEulerAngles.y;
        float z = transform.localEulerAngles.z;
        // The rotation centre's z angle is added after aligning with the camera, so the triangle
        // spins with it around the view axis.
        transform.localEulerAngles = new Vector3(x, y, z + RotationCenter.instance.transform.localEulerAngles.z);
        if (RotationCenter.instance.IsStartRotation() && GameInit.IsShowColorTip())
        {
            UpdateColor(RotationCenter.instance.GetAngleDistance());
        }

        if (effectTime > 0)
        {
            effectTime -= Time.deltaTime;
        }
        if (effectTime <= 0 && !bClose)
        {
            CloseEffect();
        }
    }

    private float h(float a)
    {
        float b = a / 360;
        float t = 0.2f;
        if (b > t && b < 1 - t)
        {
            return 1;
        }
        else if (b <= t)
        {
            return b / t;
        }
        else
        {
            return (1 - b) / t;
        }
    }

    /// <summary>
    /// Vertices are local to the object, and the index order 0,1,2 decides which side faces front.
    /// With colour tips on, the triangle starts at a fifth of its colour.
    /// </summary>
    public void OnDraw(Vector3 a, Vector3 b, Vector3 c, Color co)
    {
        MeshFilter meshFilter = GetComponent<MeshFilter>();
        Mesh mesh = new Mesh();
        Vector3[] vertices = new Vector3[] { a, b, c };
        this.co = co;
        int[] triangles = new int[] {
            0,1,2,
        };
        Vector2[] uv = new Vector2[vertices.Length];
        for (int i = 0; i < uv.Length; i++)
        {
            uv[i] = Vector2.zero;
        }
        mesh.vertices = vertices;
        mesh.triangles = triangles;
        mesh.uv = uv;
        meshFilter.mesh = mesh;
        if (GameInit.IsShowColorTip())
        {
            GetComponent<MeshRenderer>().material.color = 0.2f*co;
        }
        else
        {
            GetComponent<MeshRenderer>().material.color = co;
        }
    }

    public void UpdateColor(int i)
    {
        if (step != i)
        {
            step = i;
            // The brightness factor runs from 0.2 at step 0 to 1.0 at step 150. For example, step
            // 75 gives 0.2 + 0.8*0.5 = 0.6 times the base colour.
            GetComponent<MeshRenderer>().material.color = (0.2f +0.8f * step/150f) * co;
        }
    }

    public bool IsDoEffect()
    {
        return bEffect;
    }

    public void ResetEffect()
    {
        bEffect = false;
    }

    public void DoEffect()
    {
        // On the first call the flash happens on only half of calls, chosen at random. Every later
        // call always flashes.
        if (bFirstShow)
        {
            if (Random.Range(0, 2) == 0)
            {
                bEffect = true;
                bClose = false;
                OpenEffect();
            }
            bFirstShow = false;
        }
        else
        {
            bEffect = true;
            bClose = false;
            OpenEffect();
        }
    }

    void OpenEffect()
    {
        GetComponent<MeshRenderer>().material.color = co*2/3 +  0.33333334f*Color.white ;
        effectTime = 0.1f;
    }

    void CloseEffect()
    {
        bClose = true;
        GetComponent<MeshRenderer>().material.color = co ;
    }
}
