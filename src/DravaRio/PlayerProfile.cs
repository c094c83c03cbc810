/*
 * Holds the player's profile fields plus a dictionary of custom properties, and turns them into
 * string maps for analytics. The tracker saves the fixed fields as a whole through JsonUtility.
 * The custom dictionary, which JsonUtility does not store, is kept here as MiniJSON text under its
 * own PlayerPrefs key.
 */
using System.Collections.Generic;
using HSMiniJSON;
using UnityEngine;

// ReSharper disable once CheckNamespace

namespace DravaRio
{
	public class PlayerProfile
	{
		/// <summary>
		/// The lowercased member names serve as event keys, e.g. Age gives "age".
		/// </summary>
		public enum Properties
		{
			InGameName,
			Dob,
			Age,
			Gender,
			Country,
			City,
			LanguageCode,
			GamecenterId,
			GoogleplayId,
			FacebookId
		}

		public enum PlayerGenders
		{
			Unknow,
			Male,
			Female,
			Other
		}

		public string PlayerName;
		public string FirstName;
		public string LastName;
		public string Email;
		public string Dob;
		public int Age = -1; // since zero is a valid age, we set this to -1 by default
		public PlayerGenders Gender;
		public string Country;
		public string City;
		public string LanguageCode;
		public string GamecenterId;
		public string GoogleplayId;
		public string FbId;
		public string MaxLevelReached;

		/// <summary>
		/// Null until a property is added or read from storage.
		/// </summary>
		public Dictionary<string, string> CustomProperties { get; private set; }

		/// <summary>
		/// Adds or replaces a value in memory only; PersistCustomProfileProps must be called to
		/// keep it.
		/// </summary>
		public void AddCustomProperty(string propertyName, string propertyValue)
		{
			if (CustomProperties == null)
			{
				CustomProperties = new Dictionary<string, string>();
			}

			CustomProperties[propertyName] = propertyValue;
		}

		/// <summary>
		/// Unlike adding, removal saves at once; when there is no dictionary, nothing is saved.
		/// </summary>
		public void RemoveCustomProperty(string propertyName)
		{
			if (CustomProperties != null && CustomProperties.ContainsKey(propertyName))
			{
				CustomProperties.Remove(propertyName);
			}

			PersistCustomProfileProps();
		}

		/// <summary>
		/// Returns false only when the key exists with an equal value; a missing key or a null
		/// dictionary counts as changed.
		/// </summary>
		public bool HasPropertyChangedValue(string propertyName, string propertyValue)
		{
			if (CustomProperties != null && CustomProperties.ContainsKey(propertyName) && CustomProperties[propertyName] == propertyValue)
			{
				return false;
			}
			return true;
		}

		public void PersistCustomProfileProps()
		{
			if (CustomProperties != null)
			{
				string json = Json.Serialize(CustomProperties);
				PlayerPrefs.SetString("tp.omniata.custom.playerprofile", json);
			}
		}

		/// <summary>
		/// Replaces the dictionary with the stored one when present and turns each value back into
		/// a string; a stored null stays null. When nothing is stored, the current dictionary is kept.
		/// </summary>
		public void ReadPersistedCustomProfileProps()
		{
			string jsonString = PlayerPrefs.GetString("tp.omniata.custom.playerprofile", string.Empty);
			if (!string.IsNullOrEmpty(jsonString))
			{
				CustomProperties = new Dictionary<string, string>();
				Dictionary<string, object> customProperties = Json.Deserialize(jsonString) as Dictionary<string, object>;
				foreach (var kvp in customProperties)
				{
					CustomProperties.Add(kvp.Key, kvp.Value == null ? null : kvp.Value.ToString());
				}
			}
		}

		/// <summary>
		/// Includes every field even when unset, so Age goes out as "-1" and Gender as "Unknow".
		/// </summary>
		public Dictionary<string, string> ToDictionary()
		{
			return new Dictionary<string, string>
			{
				{ "ingame_name", PlayerName },
				{ "first_name", FirstName },
				{ "last_name", LastName },
				{ "email", Email },
				{ Properties.Dob.ToString().ToLower(), Dob },
				{ Properties.Age.ToString().ToLower(), "" + Age },
				{ Properties.Gender.ToString().ToLower(), "" + Gender },
				{ Properties.Country.ToString().ToLower(), Country },
				{ Properties.City.ToString().ToLower(), City },
				{ "language_code", LanguageCode },
				{ "gamecenter_id", GamecenterId },
				{ "googleplay_id", GoogleplayId },
				{ "fb_id", FbId },
				{ "max_level_reached", MaxLevelReached }
			};
		}
	}
}
