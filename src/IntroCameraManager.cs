/*
 * Plays the race intro as a chain of CameraMover shots. Each completion raised through the static
 * CameraMover.OnCameraMoveComplete moves on to the next camera, and after the last one it wraps
 * back to the first, so the shots loop until the race starts. Warmup races show a single online
 * camera instead. Major Events play their camera list forward or reversed with even odds, and
 * other races play IntroCameras after a short delay. Finish unsubscribes, stops every mover and
 * destroys this object.
 */
using System.Collections;
using UnityEngine;

public class IntroCameraManager : MonoBehaviour
{
	public static IntroCameraManager Instance;

	public CameraMover[] IntroCameras;

	public CameraMover[] MajorRaceIntroCameras;

	[Header("Online Camera Stuff")]
	public GameObject OnlineCamera;

	public HandHeldCam Handheld;

	public TargetFieldOfView TargetFov;

	private bool _introSequenceRunning;

	private int _curCamera;

	private CameraMover[] _camerasForRaceType;

	public GameObject RainEffect;

	private void Awake()
	{
		Instance = this;
		OnlineCamera.SetActive(false);
		CameraMover.OnCameraMoveComplete += HandleOnCameraMoveComplete;
		_introSequenceRunning = true;
	}

	private void Start()
	{
		if (UserDataManager.Instance._activeMission.type == "Warmup Race")
		{
			OnlineCamera.SetActive(true);
		}
		else if (UserDataManager.Instance._activeMission.type == "Major Event")
		{
			// A float in 0 to 100 above 50 gives roughly even odds of playing the list reversed.
			if (Random.Range(0f, 100f) > 50f)
			{
				_camerasForRaceType = Reversed(MajorRaceIntroCameras);
				StartCurCamera();
			}
			else
			{
				_camerasForRaceType = MajorRaceIntroCameras;
				StartCurCamera();
			}
		}
		else
		{
			_camerasForRaceType = IntroCameras;
			StartCoroutine(DelayedStart());
		}
	}

	/// <summary>
	/// Builds a new array, so the inspector array is left as it is: [A, B, C] becomes [C, B, A].
	/// </summary>
	private CameraMover[] Reversed(CameraMover[] cams)
	{
		CameraMover[] reversed = new CameraMover[cams.Length];
		for (int i = 0; i < cams.Length; i++)
		{
			reversed[cams.Length - i - 1] = cams[i];
		}
		return reversed;
	}

	private IEnumerator DelayedStart()
	{
		yield return new WaitForSeconds(0.02f);
		StartCurCamera();
	}

	public void LookAtHorseController(HorseController controller)
	{
		Handheld.SetTarget(controller.nose.transform);
		TargetFov.SetTarget(controller.nose.transform);
	}

	public void OnRaceStart()
	{
		// The flag makes sure Finish runs only once through this path.
		if (_introSequenceRunning)
		{
			_introSequenceRunning = false;
			Finish();
		}
	}

	private void HandleOnCameraMoveComplete(CameraMover mover)
	{
		// Runs for the completion event of any CameraMover, not just the current one.
		_curCamera++;
		StartCurCamera();
	}

	public void MoveRainToCurCamera()
	{
		if (RainEffect != null && _camerasForRaceType[_curCamera] != null)
		{
			RainEffect.transform.SetParent(_camerasForRaceType[_curCamera].transform);
			// The rain is parented 25 units above the active camera so it follows that camera's
			// moves.
			RainEffect.transform.localPosition = new Vector3(0f, 25f, 0f);
		}
	}

	private void StartCurCamera()
	{
		// Wraps the index: with 3 cameras, index 3 resets to 0.
		if (_camerasForRaceType.Length <= _curCamera)
		{
			_curCamera = 0;
		}
		CameraMover cameraMover = _camerasForRaceType[_curCamera];
		if (cameraMover != null)
		{
			MoveRainToCurCamera();
			cameraMover.gameObject.SetActive(true);
			cameraMover.StartMoving();
			HexBokeh bokeh = cameraMover.gameObject.GetComponent<HexBokeh>();
			if (bokeh != null)
			{
				bokeh.enabled = false;
			}
		}
	}

	private void OnDestroy()
	{
		// Removing the handler here stops the static event from calling into a destroyed manager;
		// removing it again after Finish has no effect.
		CameraMover.OnCameraMoveComplete -= HandleOnCameraMoveComplete;
	}

	public void Finish()
	{
		if (CameraMover.OnCameraMoveComplete != null)
		{
			CameraMover.OnCameraMoveComplete -= HandleOnCameraMoveComplete;
		}
		if (_camerasForRaceType != null)
		{
			foreach (CameraMover cameraMover in _camerasForRaceType)
			{
				if (gameObject != null && gameObject.activeSelf && cameraMover != null)
				{
					cameraMover.StopAndKill();
				}
			}
		}
		if (gameObject != null)
		{
			Destroy(gameObject);
		}
	}
}
