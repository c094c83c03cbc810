/*
 * Turns this object about its local up axis at RotateSpeed degrees per second, but only while
 * _rotate is true; StartRotate and StopRotate set that flag.
 */
using UnityEngine;

public class RotateAround : MonoBehaviour
{

	public bool _rotate;
	public float RotateSpeed = 0.5f;

	public void StartRotate()
	{
		_rotate = true;
	}

	public void StopRotate()
	{
		_rotate = false;
	}

	// Update is called once per frame
	void Update () {
		if(_rotate)
		{
			transform.Rotate(Vector3.up,RotateSpeed*Time.deltaTime );
		}


	}
}
