using UnityEngine;

// The upgrades screen's boost line: shows the attribute boosts of the upgrade the screen has selected.
public class UpgradeBoostLabel : MonoBehaviour
{
	void OnEnable()
	{
		UpgradesScreenScript.OnUpgradeSelected += HandleUpgradeSelected;
	}

	void OnDisable()
	{
		UpgradesScreenScript.OnUpgradeSelected -= HandleUpgradeSelected;
	}

	private void HandleUpgradeSelected(Upgrade u, string buttonId)
	{
		string text = string.Empty;
		if (u != null)
		{
			text = Boost("SPEED", u.boost_attr1) + Boost("ACCELERATION", u.boost_attr2) + Boost("STAMINA", u.boost_attr3) + Boost("FINISH", u.boost_attr4);
		}
		GetComponent<UILabel>().text = text.Trim();
	}

	private static string Boost(string attribute, float amount)
	{
		return amount > 0f ? " +" + amount + " " + iLoc.T(attribute) : string.Empty;
	}
}
