/*
 * Sets the UISprite on this GameObject to a currency sprite chosen from the reward type and, for
 * the two currencies, a six-step tier by amount.
 */
using UnityEngine;

public class CurrencyRewardIcon : MonoBehaviour {
	private UISprite _image;

	public enum RewardType {
		HORSEBUCKS,
		HORSESHOES,
		BUNDLE
	}
	private void Awake () {
		_image = GetComponent<UISprite>();
	}

	public void SetRewardIcon (RewardType rewardType, int amount) {
		// The UISprite is looked up in Awake, so the call does nothing when none was found.
		if (_image == null) return;

		string spriteName = "Cash01";
		if (rewardType == RewardType.HORSEBUCKS) {
			spriteName = "Cash";
			// Thresholds are strict: 5000 gives Cash01, 5001 gives Cash02 and 500001 gives Cash06.
			if (amount > 500000) {
				spriteName += "06";
			} else if (amount > 250000) {
				spriteName += "05";
			} else if (amount > 100000) {
				spriteName += "04";
			} else if (amount > 10000) {
				spriteName += "03";
			} else if (amount > 5000) {
				spriteName += "02";
			} else {
				spriteName += "01";
			}
		}
		
		if (rewardType == RewardType.HORSESHOES) {
			spriteName = "Gold";
			// Same six tiers at one thousandth the scale, e.g. 11 gives Gold03.
			if (amount > 500) {
				spriteName += "06";
			} else if (amount > 250) {
				spriteName += "05";
			} else if (amount > 100) {
				spriteName += "04";
			} else if (amount > 10) {
				spriteName += "03";
			} else if (amount > 5) {
				spriteName += "02";
			} else {
				spriteName += "01";
			}
		}

		if (rewardType == RewardType.BUNDLE) {
			// Bundles ignore the amount.
			spriteName = "GoldAndCash01";
		}
		_image.spriteName = spriteName;  


	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
