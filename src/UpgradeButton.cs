using UnityEngine;

// One upgrade category button ("Upgrade01".."Upgrade07") of the upgrades screen: a tap selects the
// category, and the button stays highlighted while its category is the one shown.
public class UpgradeButton : MonoBehaviour
{
	public string UpgradeId;
	public GameObject Highlight;

	void Awake()
	{
		if (string.IsNullOrEmpty(UpgradeId))
		{
			UpgradeId = gameObject.name;
		}
	}

	void OnEnable()
	{
		UpgradesScreenScript.OnUpgradeSelected += HandleUpgradeSelected;
	}

	void OnDisable()
	{
		UpgradesScreenScript.OnUpgradeSelected -= HandleUpgradeSelected;
	}

	void OnClick()
	{
		UpgradesScreenScript screen = GetComponentInParent<UpgradesScreenScript>();
		if (screen != null)
		{
			screen.OnUpgradeClick(this);
		}
	}

	private void HandleUpgradeSelected(Upgrade u, string buttonId)
	{
		// An empty id means the category is maxed out; the highlight stays where it is.
		if (Highlight != null && !string.IsNullOrEmpty(buttonId))
		{
			Highlight.SetActive(buttonId == UpgradeId);
		}
	}
}
