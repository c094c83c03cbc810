/*
 * Small helpers for the SDK: the current Unix time in whole seconds (FTUE timing) and the two-letter ISO 639-1
 * code of the device language (Application.systemLanguage, matched by its English name; "en" when unknown).
 */
using System;
using System.Globalization;
using UnityEngine;

namespace DravaRio
{
	public static class TPUtils
	{
		public static long GetCurrentEpocTime()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}
	}

	public static class LanguageHelper
	{
		public static string Get2LetterISOCodeFromSystemLanguage()
		{
			string language = Application.systemLanguage.ToString();
			if (language.StartsWith("Chinese")) return "zh";
			foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.NeutralCultures))
			{
				if (culture.EnglishName == language) return culture.TwoLetterISOLanguageName;
			}
			return "en";
		}
	}
}
