using UnityEngine;

// A foal training activity button; Id is the activity's TrainingId ("training01".."training08").
public class TrainingButton : MonoBehaviour
{
	public string Id;
}
