using UnityEngine;

// A little clock shown while something is cooling down: its hand ticks round once a second.
// PlayStaticTimer starts it ticking from the next second, PlayTimerImmediate ticks at once.
public class WaitTimer : MonoBehaviour
{
	public Transform Hand;
	public float DegreesPerTick = 30f;

	private bool _isPlaying;
	private float _elapsed;

	public void PlayStaticTimer()
	{
		_isPlaying = true;
		_elapsed = 0f;
	}

	public void PlayTimerImmediate()
	{
		_isPlaying = true;
		_elapsed = 1f;
	}

	void Update()
	{
		if (!_isPlaying)
		{
			return;
		}
		_elapsed += Time.deltaTime;
		while (_elapsed >= 1f)
		{
			_elapsed -= 1f;
			if (Hand != null)
			{
				Hand.Rotate(new Vector3(0f, 0f, -DegreesPerTick));
			}
		}
	}
}
