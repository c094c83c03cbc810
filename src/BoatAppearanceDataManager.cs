using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

// The boat paint catalogue: the swatches of each part (TextAssetManager.BOAT_COLOR_DATA) and the
// ready-made looks given to CPU boats (BOAT_COLOR_PRESETS). Both are JSON arrays of the
// [JsonProperty] classes BoatAppearanceData / BoatAppearancePreset. Loaded on first use.
public class BoatAppearanceDataManager
{
	private static BoatAppearanceDataManager _instance;
	public static BoatAppearanceDataManager Instance
	{
		get
		{
			if (_instance == null)
			{
				TextAssetManager assets = TextAssetManager.Instance;
				_instance = new BoatAppearanceDataManager(
					(assets != null && assets.BOAT_COLOR_DATA != null) ? assets.BOAT_COLOR_DATA.text : null,
					(assets != null && assets.BOAT_COLOR_PRESETS != null) ? assets.BOAT_COLOR_PRESETS.text : null);
			}
			return _instance;
		}
	}

	private List<BoatAppearanceData> _appearances;
	private List<BoatAppearancePreset> _presets;

	public BoatAppearanceDataManager(string appearanceJson, string presetJson)
	{
		_appearances = Parse<BoatAppearanceData>(appearanceJson, "BOAT_COLOR_DATA");
		_presets = Parse<BoatAppearancePreset>(presetJson, "BOAT_COLOR_PRESETS");
	}

	// Reads a JSON array, or the first array inside a JSON object; bad entries are logged and skipped.
	private static List<T> Parse<T>(string json, string name)
	{
		List<T> result = new List<T>();
		if (string.IsNullOrEmpty(json))
		{
			Logger.Error("No boat appearance data in " + name);
			return result;
		}

		JToken root;
		try
		{
			root = JToken.Parse(json);
		}
		catch (JsonException e)
		{
			Logger.Error("Bad JSON in " + name + ": " + e.Message);
			return result;
		}

		JArray items = root as JArray;
		if (items == null && root is JObject)
		{
			foreach (JProperty p in ((JObject)root).Properties())
			{
				items = p.Value as JArray;
				if (items != null)
				{
					break;
				}
			}
		}
		if (items == null)
		{
			Logger.Error("No array in " + name);
			return result;
		}

		foreach (JToken item in items)
		{
			try
			{
				result.Add(item.ToObject<T>());
			}
			catch (JsonException e)
			{
				Logger.Error("Skipping entry of " + name + ": " + e.Message);
			}
		}
		return result;
	}

	public List<BoatAppearanceData> GetBoatAppearanceDataByCategory(BoatAppearanceCategory category)
	{
		return _appearances.FindAll(a => a.category == category);
	}

	// n looks for the CPU boats: distinct presets in random order while they last, then repeated.
	// Without presets each look is put together from random swatches of every part.
	public List<BoatAppearancePreset> GetNRandomAppearancePresets(int n)
	{
		List<BoatAppearancePreset> result = new List<BoatAppearancePreset>();
		List<BoatAppearancePreset> pool = new List<BoatAppearancePreset>();
		while (result.Count < n)
		{
			if (_presets.Count == 0)
			{
				result.Add(ComposePreset());
				continue;
			}
			if (pool.Count == 0)
			{
				pool.AddRange(_presets);
			}
			int idx = Random.Range(0, pool.Count);
			result.Add(pool[idx]);
			pool.RemoveAt(idx);
		}
		return result;
	}

	private BoatAppearancePreset ComposePreset()
	{
		BoatAppearancePreset preset = new BoatAppearancePreset();
		preset.shelltexture = PickSwatch(BoatAppearanceCategory.Hull, "Shell_Plain", out preset.shellcolor);
		preset.trimtexture = PickSwatch(BoatAppearanceCategory.Trim, "Trim_Plain", out preset.trimcolor);
		preset.oartexture = PickSwatch(BoatAppearanceCategory.Oars, "Oars_Plain", out preset.oarcolor);
		preset.teamtexture = PickSwatch(BoatAppearanceCategory.Jersey, "Team_Plain", out preset.teamcolor);
		return preset;
	}

	private string PickSwatch(BoatAppearanceCategory category, string plainTexture, out string color)
	{
		List<BoatAppearanceData> swatches = GetBoatAppearanceDataByCategory(category);
		if (swatches.Count == 0)
		{
			color = TTUtils.ColorToRGBAString(Color.white);
			return plainTexture;
		}
		BoatAppearanceData swatch = swatches[Random.Range(0, swatches.Count)];
		color = TTUtils.ColorToRGBAString(swatch.GetRGBColor());
		return swatch.textureName;
	}
}
