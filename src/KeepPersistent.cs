/*
 * Keeps the attached GameObject alive across scene loads.
 */
using UnityEngine;

public class KeepPersistent : MonoBehaviour
{
	private void Awake()
	{
		Object.DontDestroyOnLoad(base.gameObject);
	}
}
