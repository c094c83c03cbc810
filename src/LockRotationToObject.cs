using UnityEngine;

public class LockRotationToObject : MonoBehaviour {

	public Transform parentObj;
	public bool lockY;
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		if ( lockY ) {
			transform.rotation = Quaternion.Euler (0, 180 - parentObj.localEulerAngles.y, 0);
		}
	}
}
