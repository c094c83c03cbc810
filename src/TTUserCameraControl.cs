using UnityEngine;

// Free camera of the barn scene: the stable screen switches it on while open and off when it closes.
public class TTUserCameraControl : MonoBehaviour
{
	public void Activate()
	{
		enabled = true;
	}

	public void Deactivate()
	{
		enabled = false;
	}
}
