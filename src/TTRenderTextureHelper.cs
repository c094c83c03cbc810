/*
 * Points the Camera on this object at ScreenManager's engine render texture. It does this on
 * Awake, again whenever OnScreenResChanged fires, and again when Update finds the assigned texture
 * no longer created. _hasBeenAssigned gates that per-frame check, so an object without a camera
 * logs one error and is not retried every frame.
 */
using UnityEngine;


public class TTRenderTextureHelper : MonoBehaviour
{
	private RenderTexture _renderTexture;
	private bool _hasBeenAssigned;
	
	private void Awake()
	{
		AssignRenderTexture();
        ScreenManager.OnScreenResChanged += OnScreenResChanged;
	}

	private void AssignRenderTexture()
	{
		Camera cam = gameObject.GetComponent<Camera>();
		
		if(cam != null)
		{
			_renderTexture = ScreenManager.Instance.GetEngineTexture();
			cam.targetTexture = _renderTexture;

			_hasBeenAssigned = true;
		}
		else
		{
			Logger.Error("Tried to set a render texture on a camera with no camera object " + gameObject.name);
		}
	}

	void OnScreenResChanged(RenderTexture rt)
	{
		_hasBeenAssigned = false;
		// The texture passed with the event is ignored. GetEngineTexture is asked again instead.
		AssignRenderTexture();
	}
	
	void OnDestroy()
	{
		ScreenManager.OnScreenResChanged -= OnScreenResChanged;
	}
	
	void Update()
	{
		// Catch the render texture if it has been destroyed.
		if(_hasBeenAssigned && !_renderTexture.IsCreated())
		{
			AssignRenderTexture();
		}
	}
}
