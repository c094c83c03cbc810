// Stand-in for the cheat-resistant "unbiased" clock: this machine's clock at start, moved on by the
// game time the player has run since (so `wait` moves it); TTDateTime.Now reads it while playing.
using System;

public class UnbiasedTime
{
	private static UnbiasedTime _instance;
	private readonly DateTime _start = DateTime.Now.AddSeconds(-UnityEngine.Time.unscaledTime);

	public static UnbiasedTime Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new UnbiasedTime();
			}
			return _instance;
		}
	}

	public DateTime Now()
	{
		return _start.AddSeconds(UnityEngine.Time.unscaledTime);
	}
}
