using UnityEngine;

public class LaneDataCreator : MonoBehaviour {

	public string prefix; 
	public int TURN_1A_START = 65; // 65 for turn 1A
	public int TURN_1A_END = 135;

	public int TURN_1B_START = 229; // 229
	public int TURN_1B_END = 160;  // 160

	public int TURN_2A_START = 428; // 428
	public int TURN_2A_END = 497;   // 497

	public int TURN_2B_START = 403; // 403
	public int TURN_2B_END = 333;   // 333

	public int START_POS = 332; // 332

	public bool isHackLane = false;

	public void CreateLane() {
		PopulateLanes();
	}

	private void PopulateLanes() {

		Transform[] LaneTransforms = new Transform[280 + 3 + (isHackLane ? 4 : 0)];
		int curIndex = 0;
		int i = 0;
		// FIRST SPOT 332
		LaneTransforms [curIndex] = transform.FindChild (prefix + START_POS);
		curIndex++;
		i++;
		// CURVE TURN TIME 
		// 1A 65 - 135
		i = TURN_1A_START;
		for ( ; i <= TURN_1A_END; i++) {
			LaneTransforms [curIndex] = transform.FindChild (prefix + i);
			curIndex++;

			if (isHackLane) {
				if (i == 74) { // insert a gap here so lane starts to curve out
					LaneTransforms [curIndex] = null;
					curIndex++;
				}
			}
		}

		// 1B 229 - 160
		i = TURN_1B_START;
		for ( ; i >= TURN_1B_END; i--) {
			LaneTransforms [curIndex] = transform.FindChild (prefix + i);
			curIndex++;

			if (isHackLane) {
				if (i == 169) { // insert a gap here so lane starts to curve out
					LaneTransforms [curIndex] = null;
					curIndex++;
				}
			}
		}

		// 2A 428 - 497
		i = TURN_2A_START;
		for ( ; i <= TURN_2A_END; i++) {
			LaneTransforms [curIndex] = transform.FindChild (prefix + i);
			curIndex++;

			if (isHackLane) {
				if (i == 434) { // insert a gap here so lane starts to curve out
					LaneTransforms [curIndex] = null;
					curIndex++;
				}
			}
		}
		// 2B 403 - 333
		i = TURN_2B_START;
		for ( ; i >= TURN_2B_END; i--) {
			LaneTransforms [curIndex] = transform.FindChild (prefix + i);
			curIndex++;

			if (isHackLane) {
				if (i == 339) { // insert a gap here so lane starts to curve out
					LaneTransforms [curIndex] = null;
					curIndex++;
				}
			}
		}


		LaneData ld = gameObject.AddComponent<LaneData>();
		ld.LaneTransforms = LaneTransforms;
		ld.FINISH_SPOT = transform.FindChild(prefix + (TURN_1A_START-3));

	}

}
