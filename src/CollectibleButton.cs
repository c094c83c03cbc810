/*
 * A collectible grid cell: Initialize names the object and icon after a sprite and shows a fixed
 * 0/1 count, and clicks only log.
 */
using UnityEngine;

public class CollectibleButton : MonoBehaviour {

	public UISprite ColIcon;
	public UILabel ColLabel;

	public bool IsActive = false;

	// Use this for initialization
	void Start () {
	
	}
		
	public void Initialize(string name) {
		gameObject.name = name;
		ColIcon.spriteName = name;
		ColLabel.text = "0/1";
	}

	public void OnButtonClicked() {
		Logger.Debug(gameObject.name + " clicked");
	}
}
