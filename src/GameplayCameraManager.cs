/*
 * Drives the gameplay camera's field of view and reacts to race flow changes. Start subscribes
 * HandleOnStateChanged to InGameFlowManager.OnStateChanged, and OnDestroy unsubscribes it. Each
 * flow state either sets targetFov or hands work to other managers: the intro camera, the
 * broadcast camera switch, the fade, and the horses-done call. Update eases the camera's field of
 * view toward targetFov every frame. It also lets the arrow keys nudge the transform and the shift
 * keys step targetFov.
 */
using UnityEngine;

public class GameplayCameraManager : MonoBehaviour
{
	public delegate void CamSwipeHandler ();
	public static event CamSwipeHandler OnCameraSwiped;
	/// <summary>
	/// Raises OnCameraSwiped only when it has subscribers, because invoking a null event delegate
	/// throws.
	/// </summary>
	public static void RaiseCameraSwiped() {
		if(OnCameraSwiped != null) {
			OnCameraSwiped();
		}
	}


	public static GameplayCameraManager Instance;
	public Camera GameplayCamera;
	public GameObject FollowTarget;
	public Transform Parent;

	//dragging vars
	bool _isBeingPressed;
	Vector3 _pressTouchPos;
	float _dragAmount;

	void Awake() {
		// Static singleton reference; if several instances wake, the last one to run Awake wins.
		Instance = this;
	}
	
	// Use this for initialization
	void Start () {
		SetShakeIntensity(0.00f);

		// Subscribes to a static event, so OnDestroy must remove this handler or the event keeps
		// calling a destroyed component.
		InGameFlowManager.OnStateChanged += HandleOnStateChanged;
	}

	void HandleOnStateChanged (InGameFlowManager.FlowState newState)
	{
		if(newState == InGameFlowManager.FlowState.Countdown) {
			IntroCameraManager.Instance.OnRaceStart();
			MoveIntoPosition();
			InGameCameraManager.Instance.SwitchToBroadcastCamera();
		}

		if(newState == InGameFlowManager.FlowState.Race) {
		    SetShakeIntensity(0.005f);
		}

		if(newState == InGameFlowManager.FlowState.PhotoFinish) {
			DoPhotoFinishZoom();
		}

		if(newState == InGameFlowManager.FlowState.RaceEnd) {
			ResetZoom();
		}

		if(newState == InGameFlowManager.FlowState.PostRace) {
			CameraFade.StartAlphaFade(Color.black, false, 0.3f);
			// The results camera runs 0.2s into the 0.3s fade. Invoke looks the method up by its
			// string name, so renaming DoResultsScreenCamera stops this call with no compile
			// error.
			Invoke("DoResultsScreenCamera", 0.2f);
		}
	}

	void OnDestroy() {
		InGameFlowManager.OnStateChanged -= HandleOnStateChanged;
	}

	void DoFancyPostRaceCamera() {
		SetShakeIntensity(0f);
		targetFov = 20;

		HorseManager.Instance.SetAllHorsesDone();
	}

	public void DoResultsScreenCamera() {
		SetShakeIntensity(0f);
		targetFov = 20;
		HorseManager.Instance.SetAllHorsesDone();
	}

	public void MoveIntoPosition() {
	}

	public float SHAKE_INTENSITY = 0.003f;
	public void SetShakeIntensity(float intensity = 0.005f) {
		SHAKE_INTENSITY = 0;
	}

	/// <summary>
	/// Target field of view in degrees that Update eases toward: 40 at start, 18 for the photo
	/// finish, 30 at race end and 20 for results.
	/// </summary>
	float targetFov = 40f;
	public void DoPhotoFinishZoom() {
		targetFov = 18f;
	}
	public void ResetZoom() {
		targetFov = 30f;
	}

	// Update is called once per frame
	void Update () {
		// The interpolation factor is 20 × deltaTime. At 60 fps that is about 0.33, so each frame
		// closes a third of the gap. Once deltaTime reaches 0.05, the factor clamps to 1 and the
		// view snaps to the target.
		GameplayCamera.fieldOfView = Mathf.Lerp(GameplayCamera.fieldOfView, targetFov, 20f * Time.deltaTime);

		if(Input.GetKey(KeyCode.UpArrow)) {
			transform.Translate(new Vector3(0, 0.08f, 0), Space.Self);
		}
		if(Input.GetKey(KeyCode.DownArrow)) {
			transform.Translate(new Vector3(0, -0.08f, 0), Space.Self);
		}
		if(Input.GetKey(KeyCode.LeftArrow)) {
			transform.Translate(new Vector3(-0.05f, 0, 0), Space.Self);
		}
		if(Input.GetKey(KeyCode.RightArrow)) {
			transform.Translate(new Vector3(0.05f, 0, 0), Space.Self);
		}

		// Each key press (GetKeyDown, not held) moves the target by one degree, with no lower or
		// upper clamp.
		if(Input.GetKeyDown(KeyCode.LeftShift)) {
			targetFov--;
		}
		if(Input.GetKeyDown(KeyCode.RightShift)) {
			targetFov++;
		}


	}
	void LateUpdate() {
	}


}
