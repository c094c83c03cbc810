using UnityEngine;

// A tab of the boat appearance screen. The screen selects it (moving the shared highlight onto it)
// and deselects the others.
public class TabButton : MonoBehaviour
{
	public bool IsSelected { get; private set; }

	public void OnSelected(GameObject highlight)
	{
		IsSelected = true;
		if (highlight != null)
		{
			highlight.SetActive(true);
			highlight.transform.position = transform.position;
		}
	}

	public void OnDeselected()
	{
		IsSelected = false;
	}
}
