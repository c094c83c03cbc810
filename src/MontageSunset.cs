using UnityEngine;
using System.Collections;

/// <summary>
/// Controls the starting sunset
/// </summary>
public class MontageSunset : MonoBehaviour
{	
	// This enables others to set up callback functions
	public delegate void FinishHandler();
	public static event FinishHandler OnComplete;

	/// <summary>
	/// Raises the montage complete event.
	/// </summary>
	public static void RaiseMontageComplete()
	{
		if( OnComplete != null )
			OnComplete();
	}
	
	public CanvasGroup BlackCanvas;
	public AudioSource MusicSource;
	private Color		_origAmbientColor;
	
	void Awake () 
	{
		_origAmbientColor = RenderSettings.ambientLight;
		
		BlackCanvas.alpha = 0;
		
		if( AudioManager.instance != null )
			AudioManager.instance.StopBackgroundMusic();
		
		MusicSource.volume = 0;
		if( AudioManager.IsMusicEnabled() )
			MusicSource.Play();
		
		HUDScript.Instance.DisableBackButton();
		HUDScript.Instance.HideHUD();
        InputThief.Instance.ActivateHidden(); // Prevent user from advancing
		StartCoroutine(StartScene());
	}

	/// <summary>
	/// This does the fading stuff and plays the montage sequence
	/// </summary>
	IEnumerator StartScene()
	{
		// Fade from black
		float FADE_SPEED = 0.35f;
		float alpha = 0;
		while( alpha < 1.0f ) {
			alpha += Time.deltaTime * FADE_SPEED;
			BlackCanvas.alpha = Mathf.Clamp( alpha, 0, 1 );
			MusicSource.volume = Mathf.Clamp( alpha, 0, 1 );
			yield return new WaitForEndOfFrame();
		}
		MusicSource.volume = 1;

		// make sure the barn starts off-screen
		if( BarnHelpers.Instance != null )
			BarnHelpers.Instance.Disable3dCameras();
		
		RenderSettings.ambientLight = Color.black;
		
		// reveal the sunset backdrop
		yield return StartCoroutine(LoadSunsetPrefab());

		// Fade back in
		while( alpha > 0.0f ) {
			alpha -= Time.deltaTime * FADE_SPEED;
			BlackCanvas.alpha = Mathf.Clamp( alpha, 0, 1 );
			yield return new WaitForEndOfFrame();
		}
		
		// Wait a bit
		float _elapsed = 0;
		while( _elapsed < 15.0f ) {
			_elapsed += Time.deltaTime;

			// allow the user to break out of the intro as well
			if (Input.GetKey(KeyCode.Escape))
			{
				ExitScene();
				break;
			}

			yield return new WaitForEndOfFrame();
		}

		// Fade out
		while( alpha < 1.0f ) {
			alpha += Time.deltaTime * FADE_SPEED;
			BlackCanvas.alpha = Mathf.Clamp( alpha, 0, 1 );
			MusicSource.volume = Mathf.Clamp( 1 - alpha, 0, 1 );
			yield return new WaitForEndOfFrame();
		}
		ExitScene();
	}

	private void ExitScene()
	{
		MusicSource.volume = 0;
		BlackCanvas.alpha = 1;
		
		// call this event to let others know this process is done
		RaiseMontageComplete();
		
		// cleanup
		RenderSettings.ambientLight = _origAmbientColor;
		
		InputThief.Instance.Deactivate();
		HUDScript.Instance.ShowHUD();
		Destroy(this.gameObject);
	}

	IEnumerator LoadSunsetPrefab()
	{
		GameObject sunset = Instantiate( Resources.Load("Prefabs/CheesySunset") ) as GameObject;
		if( sunset != null ) {
			sunset.transform.SetParent( this.transform );
			TTUtils.ResetToZero( sunset.transform );
		}
		yield return null;
	}
}
