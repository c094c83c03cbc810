// A hand-held camera look: keeps the camera it sits on pointed at a target and adds a slow sway, as if the
// camera were held by an operator (the online race intro looks at the user's boat with it).
using System;
using UnityEngine;

public class HandHeldCam : MonoBehaviour
{
	public float SwayDegrees = 0.8f;	// largest sway away from the target direction
	public float SwaySpeed = 0.6f;		// sway cycles per second, roughly

	private Transform _target;

	public void SetTarget(Transform target)
	{
		_target = target;
	}

	void LateUpdate()
	{
		if (_target == null)
		{
			return;
		}
		transform.LookAt(_target.position);
		double t = Time.time * SwaySpeed * 2.0 * Math.PI;
		float pitch = (float)(Math.Sin(t * 0.7) * SwayDegrees);
		float yaw = (float)(Math.Sin(t * 0.43 + 1.3) * SwayDegrees);
		transform.Rotate(new Vector3(pitch, yaw, 0f));
	}
}
