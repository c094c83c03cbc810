/*
 * Switches between a user camera and one broadcast camera. Each switch applies matching shadow
 * distance and fog range, moves the rain effect onto the active view, and raises OnCameraSwitched.
 * In broadcast mode, Update keeps the broadcast camera's z position 3 units behind the horse in
 * controller slot 5.
 */
using UnityEngine;

public class InGameCameraManager : MonoBehaviour
{
	public delegate void SwitchHandler(bool isBroadcast);
	public static event SwitchHandler OnCameraSwitched;
	public static void RaiseCameraSwitched(bool isBroadcast) {
		if(OnCameraSwitched != null) {
			OnCameraSwitched( isBroadcast);
		}
	}

	public static InGameCameraManager Instance;
	public Camera DefaultUserCamera;

	[Header("Broadcast Camera")]
	public Camera BroadcastCameraOne;
	private Camera _activeBroadcastCamera;

	[Header("Effects")]
	public PhotoFinishEffectScript FinishEffect;

	public GameObject RainEffect;

	bool _isBroadcast = false;
	bool _isTurnStart = false;
	bool _isFinalTurn = false;
	bool _isHomeStretch = false;

	Vector3 _targetPos = Vector3.zero;

	/// <summary>
	/// The broadcast camera starts disabled, and _activeBroadcastCamera is fixed to it here.
	/// </summary>
	void Awake() {
		Instance = this;

		BroadcastCameraOne.enabled = false;

		this._activeBroadcastCamera = BroadcastCameraOne;
	}
	

	public void SwitchToUserCamera() {
		this.DefaultUserCamera.enabled = true; 
		this.BroadcastCameraOne.enabled = false; 
		// The flag is cleared before MoveRainToCamera because that method reads IsBroadcastMode to
		// choose the rain placement.
		_isBroadcast = false;
		RaiseCameraSwitched(false);
		
		this.MoveRainToCamera(DefaultUserCamera);

		// set the shadow distance to be a bit longer since we're higher up and farther away
		QualitySettings.shadowDistance = 200f;

		this.SetUserFogSettings();
	}

	public void SetUserFogSettings() {
		RenderSettings.fogStartDistance = 375f;
		RenderSettings.fogEndDistance = 845f;
	}

	public void SetBroadcastFogSettings() {
		RenderSettings.fogStartDistance = 120f;
		RenderSettings.fogEndDistance = 243f;
	}

	public void SwitchToBroadcastCamera(bool sway = true) {
		this.DefaultUserCamera.enabled = false; 
		this._activeBroadcastCamera.enabled = true; 
		// The flag is set before MoveRainToCamera so the rain gets its broadcast placement.
		_isBroadcast = true;

		this.MoveRainToCamera(_activeBroadcastCamera);

		RaiseCameraSwitched(true);

		QualitySettings.shadowDistance = 400f;

		this.SetBroadcastFogSettings();
	}

	void Update() {

		if(_isBroadcast) {
			// Follows slot 5, where HorseManager places the user's horse.
			TTUtils.SetWorldPosZ(BroadcastCameraOne.transform, HorseManager.Instance.HorseControllers[5].HorseTransform.position.z - 3f);
		}
	}


	void LateUpdate() {
	}

	/// <summary>
	/// Chooses the direction of the switch by whether the user camera is currently enabled.
	/// </summary>
	public void ToggleCameras() {
		if(DefaultUserCamera.enabled) {
			SwitchToBroadcastCamera();
		} else {
			SwitchToUserCamera();
		}
	}

	public void DoCameraFlash() {
		FinishEffect.DoEffect();
	}

	public bool IsBroadcastMode() {
		return this._isBroadcast;
	}

	/// <summary>
	/// First parents the rain to the camera. In broadcast mode it moves the rain under the camera's
	/// TargetFieldOfView target with a fixed offset and scale, or otherwise places it 200 units
	/// ahead. The scale is only set in the target branch, so it persists after later switches.
	/// </summary>
	public void MoveRainToCamera(Camera camera) {
		if(RainEffect != null) {
			RainEffect.transform.SetParent(camera.transform);
			if(IsBroadcastMode()) {

					if(camera.GetComponent<TargetFieldOfView>() != null 
						&& camera.GetComponent<TargetFieldOfView>().Target != null
					   ) {
						RainEffect.transform.SetParent(camera.GetComponent<TargetFieldOfView>().Target);
						RainEffect.transform.localPosition = new Vector3(0, 25, 0);
						RainEffect.transform.localScale = new Vector3(4.166667f, 0.1547988f, 5f);
					}
					else {
						RainEffect.transform.localPosition = new Vector3(0, 25, 200);
					}

			} else {
				RainEffect.transform.localPosition = new Vector3(0, 25, 0);
			}
		}
	}

	/// <summary>
	/// Leaves _isBroadcast unchanged, so Update keeps moving the broadcast camera while it is
	/// disabled.
	/// </summary>
	public void DisableAllCameras() {
		DefaultUserCamera.enabled = false;
		BroadcastCameraOne.enabled = false;
	}

}
