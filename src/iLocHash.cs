/*
 * Turns alternating key/value arguments into T's replacement table, wrapping bare keys in braces:
 * ("coins", "5") maps "{coins}" to "5". An odd count leaves Table null.
 */
using System;
using System.Collections.Generic;

public class iLocHash
{
	public Dictionary<string, string> Table;

	public iLocHash(params string[] list)
	{
		if (list.Length %2 != 0)
		{
			Logger.Error("Invalid number of strings passed through");
			return;
		}
		
		Table = new Dictionary<string, string>();
		for (int i = 0; i < list.Length; i+=2)
		{
			string key = list[i];
			if (!key.Contains("{") && !key.Contains("}"))
			{
				key = "{" + key + "}";
			}
			
			string val = list[i + 1];
			Table.Add(key, val);
		}
	}
}
