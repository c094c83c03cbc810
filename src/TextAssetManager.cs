/*
 * Supplies the dynamic-data JSON, preferring a copy cached in the persistent data folder over the
 * copy shipped as a text asset. SaveCachedData writes the JSON along with the current local time
 * and a SHA-1 digest of both. GetDynamicData uses the cache only when the recomputed digest
 * matches; a missing, mismatched or undeserializable file yields the shipped text. Awake must run
 * first, because both paths hash with the SHA-1 instance it creates.
 */
using UnityEngine;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using Newtonsoft.Json;
using System;

public class TextAssetManager : MonoBehaviour 
{
	public static TextAssetManager Instance;

	public TextAsset TRAINING_ACTIVITY_DATA;
	public TextAsset UPGRADE_DATA;
	public TextAsset MYSTERYBOX_DATA;
	public TextAsset MISSION_DATA;
	public TextAsset BASE_DYNAMIC_DATA;
	public TextAsset DEBUG_RACE_SIM_DATA;
	public TextAsset BOAT_COLOR_DATA;
	public TextAsset BOAT_COLOR_PRESETS;
	public TextAsset BOAT_NAMES;

	private SHA1 _sha1;
	
	void Awake()
	{
		Instance = this;

		_sha1 = SHA1.Create();
	}
	
	#region DynamicData

	public string GetDynamicData()
	{
		var dynamicJson = BASE_DYNAMIC_DATA.text; // default data shipping w/ the game

		// check for any data in the shash
		var shash = new FileInfo(Path.Combine(Application.persistentDataPath, "trashstash"));
		if (shash.Exists)
		{
			Logger.Info("Loading file! " + shash.FullName, "yellow");
			using (StreamReader reader = shash.OpenText())
			{
				var jsonString = reader.ReadToEnd();

				try
				{
					LocalDynamicData localData = JsonConvert.DeserializeObject<LocalDynamicData>(jsonString);
					// The digest is recomputed from the stored date, so editing either rawJson or
					// date breaks the match.
					string myHash = ComputeHash(localData.rawJson, localData.date);
					if (myHash != localData.hash)
					{
						Logger.Error("Unexpected hash. Not going to use locally cached dynamic data, falling back to default.");
					}
					else
					{
						Logger.Info("Hash matches, using dynamic data!", "cyan");
						dynamicJson = localData.rawJson;
					}
				}
				catch
				{
					Logger.Error("Failed to deserialize dynamic data object");
				}
			}
		}

		return dynamicJson;
	}

	public void SaveCachedData(string rawJson)
	{
		var shash = new FileInfo(Path.Combine(Application.persistentDataPath, "trashstash"));
		if (shash.Exists)
		{
			shash.Delete();
		}

		LocalDynamicData localData = new LocalDynamicData();
		// The date is only fed back into the hash and is never parsed, so its culture-dependent
		// format does not matter.
		localData.date = System.DateTime.Now.ToString();
		localData.rawJson = rawJson;
		localData.hash = ComputeHash(rawJson, localData.date);
		localData.version = "1";

		string jsonString = JsonConvert.SerializeObject(localData);
		Logger.Info("Saving file! " + shash.FullName, "yellow");
		StreamWriter writer = new StreamWriter(shash.FullName);
		writer.WriteLine(jsonString);
		writer.Close();
		writer.Dispose();
	}

	private string ComputeHash(string jsonString, string dateString)
	{
		// The hashed text is the JSON, its length, the date and its length, joined: JSON "{}" with
		// date "d" hashes "{}2d1". The 20 digest bytes become 40 uppercase hex characters.
		var bytes = _sha1.ComputeHash(Encoding.UTF8.GetBytes(jsonString + jsonString.Length + dateString + dateString.Length));
		StringBuilder sb = new StringBuilder();
		foreach (byte b in bytes)
		{
			sb.Append(b.ToString("X2"));
		}
		return sb.ToString();
	}

	#endregion
}

public class LocalDynamicData
{
	public string rawJson;
	public string hash;
	public string date;
	public string version;
}
