using System.Collections.Generic;
using Newtonsoft.Json;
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
				_instance = new BoatAppearanceDataManager(assets.BOAT_COLOR_DATA.text, assets.BOAT_COLOR_PRESETS.text);
			}
			return _instance;
		}
	}

	private List<BoatAppearanceData> _appearances;
	private List<BoatAppearancePreset> _presets;

	public BoatAppearanceDataManager(string appearanceJson, string presetJson)
	{
		_appearances = JsonConvert.DeserializeObject<List<BoatAppearanceData>>(appearanceJson);
		_presets = JsonConvert.DeserializeObject<List<BoatAppearancePreset>>(presetJson);
	}

	public List<BoatAppearanceData> GetBoatAppearanceDataByCategory(BoatAppearanceCategory category)
	{
		return _appearances.FindAll(a => a.category == category);
	}

	// n looks for the CPU boats: distinct presets in random order while they last, then repeated.
	public List<BoatAppearancePreset> GetNRandomAppearancePresets(int n)
	{
		List<BoatAppearancePreset> result = new List<BoatAppearancePreset>();
		List<BoatAppearancePreset> pool = new List<BoatAppearancePreset>();
		while (result.Count < n)
		{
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
}
