using UnityEngine;

// Main menu shortcut to foal training: shown only while the player has a foal.
public class FoalPoppitComponent : MonoBehaviour
{
	public void ShowIfFoalExists()
	{
		gameObject.SetActive(UserHorseManager.GetFoalIfExists() != null);
	}
}
