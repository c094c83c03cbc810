using UnityEngine;

// A bar of segments (HUD energy, race crowns): the first N segments are lit. Newly lit segments
// punch when animated. GetNextInactiveSegment gives where the next segment will light up.
public class SegmentBar : MonoBehaviour
{
	public GameObject[] Segments;

	private int _activeCount;

	public void SetActiveSegments(int count, bool animate = false)
	{
		if (Segments == null)
		{
			return;
		}

		count = Mathf.Clamp(count, 0, Segments.Length);
		for (int i = 0; i < Segments.Length; i++)
		{
			if (Segments[i] == null)
			{
				continue;
			}
			bool isActive = i < count;
			Segments[i].SetActive(isActive);
			if (animate && isActive && i >= _activeCount)
			{
				UIUtils.PunchScale(Segments[i]);
			}
		}
		_activeCount = count;
	}

	public Transform GetNextInactiveSegment()
	{
		if (Segments == null || Segments.Length == 0)
		{
			return transform;
		}
		return Segments[Mathf.Clamp(_activeCount, 0, Segments.Length - 1)].transform;
	}
}
