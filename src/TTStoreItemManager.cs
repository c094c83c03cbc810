/*
 * Keeps a catalog of store items keyed by id, built from the "iap_data" entry of dynamic data.
 * Awake loads the local copy and then subscribes, so each later download replaces the whole
 * catalog; OnDestroy unsubscribes. Lookups go by key or scan the values by product id, category or
 * past spend. While no catalog is loaded they return null, an empty array or an empty list.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class TTStoreItemManager : MonoBehaviour
{
	public static TTStoreItemManager Instance;	
	private Dictionary<string, TTStoreItem> _ttStoreItems;
	
	private void Awake()
	{
		Instance = this;
		OnDataDownloaded(TTDynamicData.GetLocalDynamicData());
		TTDynamicData.OnDataDownloaded += OnDataDownloaded;
	}

	private void OnDataDownloaded(Dictionary<string, JObject> friendlyDictionary)
	{
		Logger.Info("OnDataDownloaded ...", "cyan");
		if (friendlyDictionary.ContainsKey("iap_data"))
		{
			Logger.Info("OnDataDownloaded ... found iap_data", "cyan");
			try
			{
				// If the conversion throws, the assignment never happens, so the previous catalog
				// stays in use.
				_ttStoreItems = friendlyDictionary["iap_data"].ToObject<Dictionary<string, TTStoreItem>>();
			}
			catch (Exception e)
			{
				Logger.Exception(e);
			}
		}
		else
		{
			Logger.Warning("No iap_data found.");
		}
	}

	public string[] GetAllProductItemIds()
	{
		// Starts empty so callers get a zero-length array, not null, before any catalog loads.
		string[] productIds = new string[0];
		if (_ttStoreItems != null && _ttStoreItems.Values != null && _ttStoreItems.Values.Count > 0)
		{
			productIds = new string[_ttStoreItems.Count];
			int i = 0;
			foreach (var storeItem in _ttStoreItems.Values)
			{
				productIds[i] = storeItem.productId;
				i++;
			}
		}
		return productIds;
	}
	
	public TTStoreItem GetTTStoreItemByProductId(string id)
	{
		TTStoreItem ttStoreItem = null;
		if (_ttStoreItems != null && _ttStoreItems.Values != null && _ttStoreItems.Values.Count > 0)
		{
			foreach (var storeItem in _ttStoreItems.Values)
			{
				// Takes the first match in the dictionary's enumeration order when two items share
				// a productId. It logs an error when no item matches.
				if(storeItem.productId == id)
				{
					ttStoreItem = storeItem;
					break;
				}
			}
		}

		if (ttStoreItem == null)
		{
			Logger.Error("Error on GetTTStoreItemByProductId id = " + id);
		}

		return ttStoreItem;
	}

	public TTStoreItem GetTTStoreItemById(string id)
	{
		TTStoreItem ttStoreItem = null;
		if (_ttStoreItems != null && id != null && _ttStoreItems.ContainsKey(id) && _ttStoreItems[id] != null)
		{
			ttStoreItem = _ttStoreItems[id];
		}
		else
		{
			Logger.Error("Error on GetTTStoreItemById id = " + id);
		}
		
		return ttStoreItem;
	}

	public TTStoreItem GetTargetedTTStoreItem()
	{
		// Picks the most expensive "targeted_bundle" whose costUsd does not exceed the player's
		// highest spend. With a spend of 10 and bundles costing 5, 10 and 20, the 20 is excluded
		// and the 10 wins. On equal costs the later item wins because of the <= test. With no
		// eligible bundle, it falls back to the first "premium" item.
		int userHighestIAPSpend = UserDataManager.Instance.userData.highestIAPSpend;
		TTStoreItem targetedStoreItem = null;

		if (_ttStoreItems != null && _ttStoreItems.Values != null && _ttStoreItems.Values.Count > 0)
		{
			foreach (var storeItem in _ttStoreItems.Values)
			{
				if (storeItem.category == "targeted_bundle" && userHighestIAPSpend >= storeItem.costUsd)
				{
					if (targetedStoreItem == null)
					{
						targetedStoreItem = storeItem;
					}
					else if (targetedStoreItem != null && targetedStoreItem.costUsd <= storeItem.costUsd)
					{
						targetedStoreItem = storeItem;
					}
				}
			}

			if (targetedStoreItem == null)
			{
				targetedStoreItem = GetFirstStoreItemOfCategory("premium");
			}

			Logger.Info("Targeted item = " + targetedStoreItem.productId, "cyan");
		}

		return targetedStoreItem;
	}

	public List<TTStoreItem> GetTTStoreItemsOfCategory(string category)
	{
		List<TTStoreItem> ttStoreItems = new List<TTStoreItem>();

		if (_ttStoreItems != null && _ttStoreItems.Values != null && _ttStoreItems.Values.Count > 0)
		{
			foreach (var storeItem in _ttStoreItems.Values)
			{
				// Exact, case-sensitive string match.
				if (storeItem.category == category)
				{
					ttStoreItems.Add(storeItem);
				}
			}
		}

		return ttStoreItems;
	}
	
	/// <summary>
	/// Returns the first match in enumeration order, or null when no item has that category.
	/// </summary>
	public TTStoreItem GetFirstStoreItemOfCategory(string category)
	{
		TTStoreItem ttStoreItem = null;

		if (_ttStoreItems != null && _ttStoreItems.Values != null && _ttStoreItems.Values.Count > 0)
		{
			foreach (var storeItem in _ttStoreItems.Values)
			{
				if (storeItem.category == category)
				{
					ttStoreItem = storeItem;
					break;
				}
			}
		}
		
		return ttStoreItem;
	}

	private void OnDestroy()
	{
		TTDynamicData.OnDataDownloaded -= OnDataDownloaded;	
	}
}
