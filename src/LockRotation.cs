/*
 * Each LateUpdate resets the local rotation to its Awake value, undoing that frame's rotation
 * changes.
 */
using UnityEngine;

public class LockRotation : MonoBehaviour
{
	private Quaternion rotation;

	private void Awake()
	{
		rotation = transform.localRotation;
	}

	private void LateUpdate()
	{
		transform.localRotation = rotation;
	}
}
