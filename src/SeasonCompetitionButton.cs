using System;
using UnityEngine;

// Main menu button into the online season competition: punches itself, then lets the menu go on.
public class SeasonCompetitionButton : MonoBehaviour
{
	public void OnButtonPressed(Action onContinue)
	{
		UIUtils.PunchScale(gameObject, Vector3.zero, 0.3f, onContinue);
	}
}
