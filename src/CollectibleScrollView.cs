/*
 * Fills Container with up to twelve collectible buttons, one per sprite in CollectibleAtlas, in a
 * grid of 3 columns by 4 rows spaced 134 by 136 units. Sprites beyond twelve get no button. The
 * names are copied to an array first so they can be indexed by cell.
 */
using UnityEngine;


public class CollectibleScrollView : MonoBehaviour {

	public GameObject CollectibleButtonPrefab;
	public Transform Container;
	public UIAtlas CollectibleAtlas;

	// Use this for initialization
	void Awake () {

		int xPos = -134;
		int yPos = 136;

		var namesIter = CollectibleAtlas.GetListOfSprites();
		string[] names = new string[namesIter.size];
		int cNum = 0;
		foreach (var name in namesIter) {
			names[cNum] = name;
			cNum++;
		}


		cNum = 0;
		for (int y = 0; y < 4; y++) {
			for (int x = 0; x < 3; x++) {
				if (cNum < names.Length) {
					GameObject go = GameObject.Instantiate(CollectibleButtonPrefab);
					go.transform.SetParent(this.Container);
					go.transform.localScale = Vector3.one;
					// For example, the fifth sprite lands in row 1, column 1, at (0, 0).
					go.transform.localPosition = new Vector3(xPos, yPos, 0);
					xPos += 134;

					CollectibleButton cb = go.GetComponent<CollectibleButton>();
					cb.Initialize(names[cNum]);
					cNum++;
				}
			}
			xPos = -134;
			yPos -= 136;
		}

	}

	void Start () {	
	}
}
