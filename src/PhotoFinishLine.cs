/*
 * While active, any collider entering this trigger moves the in-game flow from Race to
 * PhotoFinish; other states are left unchanged.
 */
using UnityEngine;

public class PhotoFinishLine : MonoBehaviour {
	
	public static PhotoFinishLine Instance;
	bool isActive = true;
	// Use this for initialization
	void Awake () {
		Instance = this;
	}

	public void Activate() {
		isActive = true;
	}

	public void Deactivate() {
		isActive = false;
	}

	void OnTriggerEnter(Collider collider) {
		if (isActive)
			DoPhotoFinish ();
	}

	void DoPhotoFinish() {
		if (InGameFlowManager.Instance.GetState() == InGameFlowManager.FlowState.Race) {
			InGameFlowManager.Instance.SetState(InGameFlowManager.FlowState.PhotoFinish);
		}
	}
}
