using UnityEngine;

public class LaneData : MonoBehaviour {

	public Transform FINISH_SPOT; // 1A turn
	public Transform[] LaneTransforms;
	public Transform CurHorseInLane;

	/// <summary>
	/// Returns a float value indicating the distance from the Horse to the finish line
	/// </summary>
	public float GetDistanceToFinishFromCurHorse(){
		float distance = -1;
		if(CurHorseInLane != null){
			distance = Vector3.Distance(FINISH_SPOT.position, CurHorseInLane.position);
		}
		return distance;
	}

}
