using UnityEngine;

public class LookAt : MonoBehaviour {

	public Transform lookTarget;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (lookTarget != null) {
			transform.LookAt (lookTarget.position);
		}
	}
}
