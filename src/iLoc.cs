/*
 * Unity component that holds the active language's string table and translates keys through the
 * static T. Awake publishes the instance and loads English, ReadRecord restores a saved language
 * from MainRecord, and WriteRecord saves it. Each change reloads the table from that language's
 * TextAsset, prompts FontManager, then raises OnLanguageChanged. T looks up the key, fills {nl},
 * {userhorse} and iLocHash parameters, and reshapes Arabic last.
 */
using UnityEngine;

using System;
using System.Collections.Generic;

public class iLoc : MonoBehaviour, RecordWriter
{
	public static class LanguagePrefix { public const Language en = Language.English; }

	public enum Language
	{
		English,
		French,
		Italian,
		German,
		Spanish,
		Chinese,
		Japanese,
		Arabic,
		Portuguese,
        Russian,
        Turkish
	}
		
	public delegate void LanguageChangedHandler(Language newLanguage);
	/// <summary>
	/// Raised after the new table is loaded, so handlers calling T already get the new language.
	/// </summary>
	public static event LanguageChangedHandler OnLanguageChanged;
	
	/// <summary>
	/// Set in Awake; until then T returns the uppercased key.
	/// </summary>
	public static iLoc Instance = null;
	
	public TextAsset TextEnglish;
	public TextAsset TextFrench;
	public TextAsset TextItalian;
	public TextAsset TextGerman;
	public TextAsset TextSpanish;
	public TextAsset TextChinese;
	public TextAsset TextJapanese;
	public TextAsset TextArabic;
	public TextAsset TextPortuguese;
    public TextAsset TextRussian;
    public TextAsset TextTurkish;

    public Language CurLanguage
    {
        get { return _curLanguage; }
    }
		
	private Dictionary<string, string> _locDict = null;
	private Language _curLanguage = Language.English;
			
	public static void RaiseLanguageChanged(Language newLanguage)
	{
		if (OnLanguageChanged != null)
		{
			OnLanguageChanged (newLanguage);
		}
	}
	
	void Awake()
	{
		Instance = this;			
		// GetFromSystem always returns English, so a saved language takes effect only once
		// ReadRecord runs.
		Instance.LoadLanguageAssets(GetFromSystem());
	}
			
	public void WriteRecord(MainRecord mainRecord)
	{
		LocalizationRecord locRecord = new LocalizationRecord();
		
		locRecord.language = _curLanguage.ToString();
		mainRecord.localization = locRecord;	
	}
	
	public void ReadRecord(MainRecord mainRecord)
	{
		LocalizationRecord locRecord = mainRecord.localization;
		if (null == locRecord)
		{
			return;
		}
		
		// Enum.Parse is case-sensitive and also accepts numeric text. A rejected name falls back
		// to English, while an out-of-range number loads English text through the default branch
		// but stays stored as the language.
		string language = RecordUtils.GetValueOrDefault(locRecord.language, _curLanguage.ToString());
		try
		{
			_curLanguage = (Language) Enum.Parse(typeof(Language), language);
		}
		catch (ArgumentException)
		{
			_curLanguage = Language.English;
		}
		
		_SetLanguage(_curLanguage);
	}
	
	void _SetLanguage(Language language)
	{
		LoadLanguageAssets(language);
		RaiseLanguageChanged(language);
	}
	
	public void SetLanguage(Language language)
	{
		_SetLanguage(language);

		// Looks like we want to undo the dirty flag tripped by language selection in main menu
		// That means we can't set dirty on language or it will piss off players
        PhotoFinish.Storage.PersistentData.SetDirty(false);
	}
			
	void LoadLanguageAssets(Language language)
	{
		// Recorded even for values the switch doesn't list, which load English text.
		_curLanguage = language;
		switch (language)
		{
			case Language.English:
				_locDict = LoadDictionary(TextEnglish);
				break;
			case Language.French:
				_locDict = LoadDictionary(TextFrench);
				break;
			case Language.Italian:
				_locDict = LoadDictionary(TextItalian);
				break;
			case Language.German:
				_locDict = LoadDictionary(TextGerman);
				break;
			case Language.Spanish:
				_locDict = LoadDictionary(TextSpanish);
				break;
			case Language.Chinese:
				_locDict = LoadDictionary(TextChinese);
				break;
			case Language.Japanese:
				_locDict = LoadDictionary(TextJapanese);
				break;
			case Language.Arabic:
				_locDict = LoadDictionary(TextArabic);
				break;
			case Language.Portuguese:
				_locDict = LoadDictionary(TextPortuguese);
				break;
            case Language.Russian:
                _locDict = LoadDictionary(TextRussian);
                break;
            case Language.Turkish:
                _locDict = LoadDictionary(TextTurkish);
                break;
			default:
				_locDict = LoadDictionary(TextEnglish);
				break;
		}
		
		// Only do this if the FontManager is around
		if (FontManager.Instance != null)
		{
			FontManager.Instance.CheckForLocalizedTextFieldSwap();
		}
	}
	
	static Language GetFromSystem()
	{
		return Language.English;
	}
	
	private Dictionary<string, string> LoadDictionary(TextAsset textDatabase)
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		
		// Splits on '\n' only, so with CRLF line endings a '\r' stays at the end of each value.
		string[] locLines = textDatabase.text.Split("\n"[0]);
		foreach (string line in locLines)
		{
			// Only the text between the first and second '=' becomes the value, so "a=b=c" stores
			// "b"; lines without '=' are skipped.
			string[] parts = line.Split("="[0]);
			if (parts.Length > 1)
			{
				// Keys are lowercased to match LocalizationKey; values keep their case.
				string key = parts[0].ToLower();
				string val = parts[1];
					
				// On a repeated key the first line wins and the later one is only logged.
				if(!dict.ContainsKey(key))
         	    {
					dict[key] = val;
				}
				else
				{
					Logger.Error("ERROR! KEY " + key +" ALREADY EXISTS IN LOCALIZED DICTIONARY.");
				}
			}
		}
		
		return dict;
	}
    	
	public static LocalizedString T(LocalizationKey key, iLocHash hash = null)
	{
		string str;

		if (Instance != null)
		{
			// The key converts to its lowercased string for this lookup.
			if (Instance._locDict.ContainsKey(key))
			{
				str = Instance._locDict[key];
			}
			else
			{
				// A missing key logs a warning, sends a no_loc analytics event, and shows the
				// uppercased key.
				Logger.Warning("Missing localization: '" + key + "'");

                TTAnalyticsManager.Instance.TrackCustomEvent(TTAMEventType.Info, "no_loc", key);

				str = key.ToString().ToUpper();
			}
			
			// Built-in wildcards are filled before hash parameters, so a hash value containing
			// {nl} is inserted as is.
			str = ReplaceWildcards(str);

			if (hash != null && hash.Table != null)
			{
				foreach (KeyValuePair<string, string> pair in hash.Table)
				{
					str = str.Replace(pair.Key, pair.Value);
				}
			}

            // A brace left after every substitution is logged, but the text is still returned.
            if (str.Contains("{") || str.Contains("}"))
            {
                Logger.Error(str + " has an unlocalized parameter!");
            }

			// Arabic needs some special reversal love
			if (Instance.CurLanguage == Language.Arabic)
			{
				// Runs after every substitution, so inserted values are reshaped along with the
				// rest.
				str = ArabicSupport.ArabicFixer.Fix(str);
			}
		}
		else
		{
			// Without an instance the uppercased key is returned with no substitutions.
			str = key.ToString().ToUpper();
		}
			
		return new LocalizedString(str);
	}
	
	private static string ReplaceWildcards(string orig)
	{
		string newStr = orig;

        if (newStr.Contains("{nl}"))
        {
            newStr = newStr.Replace("{nl}", "\n");
        }

		// {userhorse} stays in place when there is no UserDataManager or active horse, and then
		// trips the brace check in T.
		if (newStr.Contains("{userhorse}") && UserDataManager.Instance != null && UserHorseManager.GetActiveHorse() != null)
		{
			newStr = newStr.Replace("{userhorse}", UserHorseManager.GetActiveHorse().name);
		}
		
		return newStr;
	}
}
