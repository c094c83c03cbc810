// Zooms the camera it sits on so that a target keeps about the same size on screen: each frame the field
// of view eases towards the angle that frames FrameHeight world units at the target's distance.
using System;
using UnityEngine;

public class TargetFieldOfView : MonoBehaviour
{
	public Transform Target;
	public float FrameHeight = 8f;	// world units to keep in frame around the target
	public float MinFov = 5f;
	public float MaxFov = 60f;
	public float ZoomSpeed = 2f;

	private Camera _camera;

	public void SetTarget(Transform target)
	{
		Target = target;
	}

	void LateUpdate()
	{
		if (Target == null)
		{
			return;
		}
		if (_camera == null)
		{
			_camera = GetComponent<Camera>();
			if (_camera == null)
			{
				return;
			}
		}
		float distance = Vector3.Distance(transform.position, Target.position);
		if (distance <= 0f)
		{
			return;
		}
		float fov = (float)(2.0 * Math.Atan(FrameHeight * 0.5 / distance) * 180.0 / Math.PI);
		fov = Mathf.Clamp(fov, MinFov, MaxFov);
		_camera.fieldOfView = Mathf.Lerp(_camera.fieldOfView, fov, Mathf.Clamp(ZoomSpeed * Time.deltaTime, 0f, 1f));
	}
}
