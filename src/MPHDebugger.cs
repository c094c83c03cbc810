using UnityEngine;

public class MPHDebugger : MonoBehaviour {

	public Vector3 previous;
	public float velocity;

	public float TIME_ELAPSED = 0;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

		velocity = (transform.position - previous).magnitude / Time.deltaTime;
		previous = transform.position;
		if (velocity > 0) {
			TIME_ELAPSED += Time.deltaTime;
		}
	}
}
