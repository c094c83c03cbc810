using UnityEngine;

// GameObject shortcuts: go.PunchScale() gives a button the standard UIUtils punch.
public static class GameObjectExtensions
{
	public static void PunchScale(this GameObject go)
	{
		UIUtils.PunchScale(go);
	}
}
