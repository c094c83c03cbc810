// Sets up a scene's environment effects; IsLoadingComplete turns true once that is done
// (the frame after the scene's objects have started), which ScreenManager waits for after a load.
using System.Collections;
using UnityEngine;

public class EnvironmentEffectsManager : MonoBehaviour
{
	public static EnvironmentEffectsManager Instance;

	public bool IsLoadingComplete { get; private set; }

	void Awake()
	{
		Instance = this;
		IsLoadingComplete = false;
	}

	IEnumerator Start()
	{
		yield return null;
		IsLoadingComplete = true;
	}

	void OnDestroy()
	{
		if (Instance == this)
		{
			Instance = null;
		}
	}
}
