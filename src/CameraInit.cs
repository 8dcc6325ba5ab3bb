/*
 * Raises the camera viewport's bottom by f = 605/3630 = 1/6 of the screen and sets the rotation
 * centre's scale to 0.2/(1-f) = 0.24.
 */
using UnityEngine;

public class CameraInit : MonoBehaviour {
	// Use this for initialization
	void Start () {
        float f = (605f/3630f);
        GetComponent<Camera>().rect = new Rect(0,f,1,1);
        float scale = 0.2f * (1/(1-f));
        RotationCenter.fMainRootScale = scale;
        RotationCenter.instance.transform.localScale = scale*Vector3.one;
    }
	
	// Update is called once per frame
	void Update () {
		
	}
}
