/*
 * Wraps a string dictionary. Add silently skips a null key or value. When a key repeats, it logs
 * the duplicate and keeps the first value. Keys or values of 255 or more characters are logged but
 * stored unchanged.
 */
using System.Collections.Generic;
using UnityEngine;

public class OmniataDictionary
{
	private Dictionary<string, string> _dictionary = new Dictionary<string, string>();

	public OmniataDictionary()
	{
	}

	public void Add(string key, string val)
	{
		if (key != null && val != null)
		{
			if (_dictionary.ContainsKey(key))
			{
				Logger.Error(key + " added to this dictionary already, stupid");
			}
			else
			{
				if (key.Length >= 255)
				{
					Logger.Error("Key " + key + " is too long for omniata and will be truncated.");
				}
				if (val.Length >= 255)
				{
					Logger.Error("Value " + val + " is too long for omniata and will be truncated.");
				}
				_dictionary.Add(key, val);
			}
		}
	}
	
	public Dictionary<string, string> Dictionary
	{
		get { return _dictionary; }
	}
}
