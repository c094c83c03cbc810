using UnityEngine;
using System.Collections;

public class TTScreenshotMaker : MonoBehaviour {

	public static TTScreenshotMaker Instance;
	
	void Awake()
	{
		Instance = this;
	}
	
	public void GetScreenshot(System.Action<Texture2D> onComplete){
		StartCoroutine(CaptureScreenshot(onComplete));
	}
	
	IEnumerator CaptureScreenshot(System.Action<Texture2D> onComplete) {
		yield return new WaitForEndOfFrame();
		// we should only read the screen buffer after rendering is complete		
		yield return new WaitForEndOfFrame();
		
		int width = Screen.width;
		int height= Screen.height;
		// create a texture to pass to encoding		
		Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		
		tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);

		tex.Apply();
		
		yield return new WaitForEndOfFrame();
		// we should only read the screen buffer after rendering is complete		
		yield return new WaitForEndOfFrame();
		
		// send it back to whatever called us		
		onComplete(tex);
	}
}
