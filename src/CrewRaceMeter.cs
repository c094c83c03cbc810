// The race HUD's progress track: one marker per lane slides from the start to the finish end of the track
// as GameplayHudScript reports each boat's share of the distance (a label under a marker shows it in percent);
// the user's boat marker is tinted.
using UnityEngine;

public class CrewRaceMeter : MonoBehaviour
{
	public UISprite[] Boats;		// Boats0..Boats5, one per lane (index = lane - 1)
	public float StartX = -250f;	// marker x at the start line
	public float EndX = 250f;		// marker x at the finish line
	public Color UserBoatColor = new Color(1f, 0.85f, 0f);

	public void SetUserBoat(int laneNumber)
	{
		int idx = laneNumber - 1;
		if (Boats == null || idx < 0 || idx >= Boats.Length || Boats[idx] == null)
		{
			return;
		}
		Boats[idx].color = UserBoatColor;
		Boats[idx].depth += Boats.Length;		// draw the user's marker above the others
	}

	// pcts[i]: distance travelled / race distance for the boat in lane i + 1
	public void UpdatePositions(float[] pcts)
	{
		if (Boats == null || pcts == null)
		{
			return;
		}
		for (int i = 0; i < Boats.Length && i < pcts.Length; i++)
		{
			if (Boats[i] == null)
			{
				continue;
			}
			Transform marker = Boats[i].transform;
			float x = Mathf.Lerp(StartX, EndX, Mathf.Clamp(pcts[i], 0f, 1f));
			marker.localPosition = new Vector3(x, marker.localPosition.y, marker.localPosition.z);
			UILabel pct = marker.GetComponentInChildren<UILabel>();
			if (pct != null)
			{
				pct.text = Mathf.FloorToInt(100f * Mathf.Clamp(pcts[i], 0f, 1f)) + "%";
			}
		}
	}
}
