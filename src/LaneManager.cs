/*
 * Keeps per-lane data set in the inspector and looks lanes up by zero-based number. Callers can
 * get a lane's path transforms or record which horse is in that lane. The first manager to awaken
 * becomes Instance, and any later one leaves it unchanged.
 */
using UnityEngine;

public class LaneManager : MonoBehaviour
{
	public static LaneManager Instance;

	public LaneData[] LaneDataList;

	private void Awake()
	{
		if (Instance == null)
		{
			Instance = this;
		}
	}

	private LaneData GetLaneDataFromNumber(int lane)
	{
		// The increment and the minus one cancel out, so the index equals the lane passed in (lane
		// 0 uses the first entry). Only the error message uses the incremented, one-based number.
		lane++;
		int index = lane - 1;
		LaneData laneData = null;
		if (LaneDataList.Length - 1 >= index)
		{
			laneData = LaneDataList[index];
		}
		else
		{
			Logger.Error("Not enough lanes defined, didn't find lane " + lane);
		}
		return laneData;
	}

	public Transform[] GetLaneTransformsFromLaneNumber(int lane)
	{
		LaneData laneDataFromNumber = GetLaneDataFromNumber(lane);
		if (laneDataFromNumber == null)
		{
			Logger.Error("No transforms in lane " + lane);
			return null;
		}
		return laneDataFromNumber.LaneTransforms;
	}

	public void SetHorseToLaneNumber(int lane, Transform horse)
	{
		LaneData laneDataFromNumber = GetLaneDataFromNumber(lane);
		// A missing lane or a null horse is only logged, and the lane keeps its current horse.
		if (laneDataFromNumber != null && horse != null)
		{
			laneDataFromNumber.CurHorseInLane = horse;
		}
		else
		{
			Logger.Error("No lane data to add horse to!");
		}
	}
}
