/*
 * RecordUtils fills in defaults for missing values, logging a warning whenever a non-null default
 * is used, and turns TTDateTime values and string lists into stored form. TTDateTime wraps a
 * DateTime held in UTC and provides value equality, arithmetic, comparisons and implicit
 * conversions to and from DateTime. Its text form is the "u" pattern, which
 * GetValueOrDefault(string, TTDateTime) parses back. Now reads UnbiasedTime.Instance while the
 * game is playing and the system UTC clock otherwise.
 */
using System;
using System.Collections.Generic;

public static class RecordUtils
{
	public static bool GetValueOrDefault(bool? n, bool defaultValue)
	{
		if (!n.HasValue)
		{
			Logger.Warning("Detected missing value, using override: " + defaultValue);
		}
		return n.GetValueOrDefault(defaultValue);
	}
	
	public static int GetValueOrDefault(int? n, int defaultValue)
	{
		if (!n.HasValue)
		{
			Logger.Warning("Detected missing value, using override: " + defaultValue);
		}
		return n.GetValueOrDefault(defaultValue);
	}
	
	public static uint GetValueOrDefault(uint? n, uint defaultValue)
	{
		if (!n.HasValue)
		{
			Logger.Warning("Detected missing value, using override: " + defaultValue);
		}
		return n.GetValueOrDefault(defaultValue);
	}
	
	public static float GetValueOrDefault(float? n, float defaultValue)
	{
		if (!n.HasValue)
		{
			Logger.Warning("Detected missing value, using override: " + defaultValue);
		}
		return n.GetValueOrDefault(defaultValue);
	}
	
	public static string GetValueOrDefault(string n, string defaultValue)
	{
		if (n == null)
		{
			// A null default is returned without a warning.
			if (defaultValue != null)
			{
				Logger.Warning("Detected missing value, using override: " + defaultValue);
			}
			return defaultValue;
		}
		return n;
	}
	
	public static TTDateTime GetValueOrDefault(string n, TTDateTime defaultValue)
	{
		if (n == null)
		{
			if (defaultValue != null)
			{
				Logger.Warning("Detected missing value, using override: " + defaultValue.ToString());
			}
			return defaultValue;
		}
		else
		{
			TTDateTime converted;
			// A null string logs a warning and returns the default, but an unparseable string
			// returns the default with no warning.
			bool converts = TTDateTime.TryParse(n, out converted);
			if (converts)
			{
				return converted;
			}
			else
			{
				return defaultValue;
			}
		}
	}
	
	/// <summary>
	/// The "u" pattern has whole seconds only, so 10:00:00.750 UTC is written as 10:00:00Z and
	/// parses back without the fraction.
	/// </summary>
	public static string Serialize(TTDateTime dt)
	{
		if (dt == null)
		{
			return null;
		}
		return dt.ToString();
	}

	public static List<string> Serialize(List<string> list)
	{
		if (list == null)
		{
			// A null list becomes an empty list; any other list is returned as the same object.
			return new List<string>();
		}
		return list;
	}
}

public class TTDateTime
{
	public TTDateTime ()
	{
		_dt = new DateTime().ToUniversalTime();
	}

	/// <summary>
	/// Utc values are kept as they are; Local and Unspecified values are treated as local time and
	/// shifted to UTC.
	/// </summary>
	public TTDateTime (DateTime dt)
	{
		_dt = dt.ToUniversalTime();
	}

	public TTDateTime (int year, int month, int day)
	{
		_dt = new DateTime(year, month, day, 0, 0, 0, DateTimeKind.Utc);
	}

	public static TTDateTime Now
	{
		get
		{
			if (UnityEngine.Application.isPlaying)
			{
				return new TTDateTime(UnbiasedTime.Instance.Now());
			}
			return new TTDateTime(DateTime.UtcNow);
		}
	}

	public static TTDateTime MinValue
	{
		get
		{
			return new TTDateTime(DateTime.MinValue);
		}
	}

	public static TTDateTime MaxValue
	{
		get
		{
			return new TTDateTime(DateTime.MaxValue);
		}
	}

	public static TTDateTime Yesterday
	{
		get
		{
			// Only 23 h 50 min is subtracted from local now, so local 12:00 gives 12:10 on the
			// previous day; the constructor then converts the result to UTC.
			DateTime yesterday = DateTime.Now.Subtract (new TimeSpan(23, 50, 0)); //TimeSpan (hours, minutes, seconds)
			return new TTDateTime(yesterday);
		}
	}

	public long UnixTime
	{
		get
		{
			// The cast truncates toward zero, dropping fractions of a second.
			return (long)(_dt - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
		}
	}

	public static TTDateTime FromUnixTime(long secondsSinceEpoch)
	{
		// The implicit conversion below turns the DateTime into a TTDateTime.
		TTDateTime t = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		return t.AddSeconds(secondsSinceEpoch);
	}

	public int Year
	{
		get { return _dt.Year; }
	}
	
	public int Month
	{
		get { return _dt.Month; }
	}
	
	public int Day
	{
		get { return _dt.Day; }
	}
	
	public int Hour
	{
		get { return _dt.Hour; }
	}
	
	public override bool Equals(object other)
	{
		if (object.ReferenceEquals(this, other))
			return true;

		if (object.ReferenceEquals(other, null))
			return false;

		// Requires an exact type match, so an instance of a derived class never equals a base
		// TTDateTime.
		if (this.GetType() != other.GetType())
			return false;

		return _dt.Equals(((TTDateTime)other)._dt);
	}
	
	public override int GetHashCode()
	{
		return _dt.GetHashCode();
	}
	
	public override string ToString()
	{
		return _dt.ToString("u");
	}

	public string ToShortDateString()
	{
		return _dt.ToShortDateString();
	}
	
	public static TTDateTime Parse(string s)
	{
		return new TTDateTime(DateTime.Parse(s));
	}
	
	public static bool TryParse(string s, out TTDateTime ttdt)
	{
		DateTime dt;
		// DateTime.TryParse uses the current culture. On failure, ttdt is null and the method
		// returns false.
		bool succeeded = DateTime.TryParse(s, out dt);
		if (succeeded)
		{
			ttdt = new TTDateTime(dt);
		}
		else
		{
			ttdt = null;
		}
		return succeeded;
	}
	
	public TTDateTime AddHours(double hours)
	{
		return new TTDateTime(_dt.AddHours(hours));
	}

	public TTDateTime AddMinutes(double minutes)
	{
		return new TTDateTime(_dt.AddMinutes(minutes));
	}

	public TTDateTime AddSeconds(double seconds)
	{
		return new TTDateTime(_dt.AddSeconds(seconds));
	}
	
	/// <summary>
	/// Determines whether this instance is nearly equal to another (within a certain number of sec)
	/// </summary>
	public bool IsNearlyEqualTo(TTDateTime other, double marginSeconds = 1)
	{
		// The margin is inclusive and symmetric: with the default margin, times 1 s apart count as
		// equal and times 1.5 s apart do not.
		return Math.Abs((this - other).TotalSeconds) <= marginSeconds;
	}
	
	public static implicit operator TTDateTime(DateTime dt)
	{
		return new TTDateTime(dt);
	}

	public static implicit operator DateTime(TTDateTime ttdt)
	{
		// Rebuilt field by field with Utc kind, so ticks below one millisecond are lost.
		return new DateTime(ttdt._dt.Year, ttdt._dt.Month, ttdt._dt.Day, ttdt._dt.Hour, ttdt._dt.Minute, ttdt._dt.Second, ttdt._dt.Millisecond, DateTimeKind.Utc);
	}
	
	public static TimeSpan operator -(TTDateTime lhs, TTDateTime rhs)
	{
		return lhs._dt - rhs._dt;
	}
	
	public static TTDateTime operator +(TTDateTime lhs, TimeSpan rhs)
	{
		return new TTDateTime(lhs._dt + rhs);
	}
	
	public static bool operator ==(TTDateTime lhs, TTDateTime rhs)
	{
		// Two nulls compare equal through ReferenceEquals, and one null against a value compares
		// unequal.
		if (object.ReferenceEquals(lhs, rhs))
			return true;

		if ((object)lhs == null || (object)rhs == null)
			return false;

		return lhs._dt == rhs._dt;
	}
	
	public static bool operator !=(TTDateTime lhs, TTDateTime rhs)
	{
		return !(lhs == rhs);
	}
	
	public static bool operator <(TTDateTime lhs, TTDateTime rhs)
	{
		// Like the minus operator, these read _dt on both sides, so both operands must be
		// non-null.
		return lhs._dt < rhs._dt;
	}
	
	public static bool operator >(TTDateTime lhs, TTDateTime rhs)
	{
		return lhs._dt > rhs._dt;
	}
	
	public static bool operator <=(TTDateTime lhs, TTDateTime rhs)
	{
		return lhs._dt <= rhs._dt;
	}
	
	public static bool operator >=(TTDateTime lhs, TTDateTime rhs)
	{
		return lhs._dt >= rhs._dt;
	}

	DateTime _dt;
}
