/*
 * Loads a JSON document whose content array holds objects of named entries and flattens it into
 * one dictionary keyed by entry name. Local data is parsed once and kept in memory. A fetch from
 * an SDK channel raises OnDataDownloaded with the flattened result and saves the data as the new
 * local copy. A failed fetch falls back to the locally stored data and replays it through the same
 * completion path.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using DravaRio;

public class TTDynamicData
{
    public delegate void DataDownloadHandler(Dictionary<string, JObject> friendlyDictionary);
    public static event DataDownloadHandler OnDataDownloaded;

    /// <summary>
    /// Invokes the event only when at least one handler is subscribed.
    /// </summary>
    public static void RaiseDataDownloaded(Dictionary<string, JObject> friendlyDictionary){if (OnDataDownloaded != null) { OnDataDownloaded.Invoke(friendlyDictionary); }}

    /// <summary>
    /// Parsed local data, filled by the first GetLocalDynamicData call or by a failed web fetch. A
    /// successful fetch does not replace it.
    /// </summary>
    private static TTDynamicDataObject _cachedData;
    private static int _dataChannelId = 43;

    public static void Initialize()
    {
        GetLocalDynamicData();
    }

    public static Dictionary<string, JObject> GetLocalDynamicData()
    {    
        // A parse failure is logged and leaves the cache null. The call then returns an empty
        // dictionary, and the next call tries to parse again.
        if (_cachedData == null)
        {
            try
            {
                string json = TextAssetManager.Instance.GetDynamicData();
                _cachedData = JsonConvert.DeserializeObject<TTDynamicDataObject>(json);
            }
            catch(Exception ex)
            {
                Logger.Exception(ex);
            }
        }

        return GetFriendlyDictionaryFromDynamicDataObject(_cachedData);
    }

    public static void GetDynamicDataFromWeb()
    {
        Logger.Debug("[TTDynamicData] Sending Omniata channel request");
        // The callback may run later, and any deserialization error in it goes to the fallback
        // path.
        DravaRioSDK.Instance.GetChannelData(_dataChannelId, (json) => {
            try
            {
                TTDynamicDataObject dataObj = JsonConvert.DeserializeObject<TTDynamicDataObject>(json);
                OnWebRequestComplete(dataObj);
            }
            catch (Exception ex)
            {
                Logger.Warning("Exception " + ex.Message);
                OnWebRequestFailure();
            }
        });
    }

    private static void OnWebRequestComplete(TTDynamicDataObject dataObj)
    {
        // Subscribers are notified before the data is saved, so a failed save does not stop the
        // notification.
        RaiseDataDownloaded(GetFriendlyDictionaryFromDynamicDataObject(dataObj));

        try
        {
            string outJson = JsonConvert.SerializeObject(dataObj);
            TextAssetManager.Instance.SaveCachedData(outJson);
        }
        catch (Exception ex)
        {
            Logger.Exception(ex);
        }
    }

    private static void OnWebRequestFailure()
    {
        Logger.Warning(string.Format("Error downloading omniata channel {0}", _dataChannelId.ToString()));

        //attempt to read from cached version, which was the last good version (web > cache > native)
        string json = TextAssetManager.Instance.GetDynamicData();

        try
        {
            _cachedData = JsonConvert.DeserializeObject<TTDynamicDataObject>(json);
            // The fallback data goes through the completion path, which notifies subscribers and
            // writes the same data back to the saved copy.
            OnWebRequestComplete(_cachedData);
        }
        catch (Exception ex)
        {
            Logger.Exception(ex);
        }
    }

    /// <summary>
    /// Given TTDynamicDataObject (with DravaRio.json "content" section), organize the data into a friendly dictionary
    /// </summary>
    /// <param name="dataObj">Data object.</param>
    /// <returns>The friendly dictionary from dynamic data object.</returns>
    public static Dictionary<string, JObject> GetFriendlyDictionaryFromDynamicDataObject(TTDynamicDataObject dataObj)
    {
        Dictionary<string, JObject> retVal = new Dictionary<string, JObject>();

        if (dataObj != null && dataObj.content != null && dataObj.content.Count > 0)
        {
            foreach (JObject eachJObject in dataObj.content)
            {
                //loop through all key/values in this JObject 
                foreach (KeyValuePair<string, JToken> kvp in eachJObject)
                {
                    string keyId = kvp.Key;
                    JToken objVal = kvp.Value;

                    // The first object that defines a key wins, and later duplicates are only
                    // logged. For example, content [{a:…},{b:…,a:…}] gives a from the first object
                    // and b from the second.
                    if (!retVal.ContainsKey(keyId))
                    {
                        retVal.Add(keyId, objVal.ToObject<JObject>());
                    }
                    else
                    {
                        Logger.Warning("Warning, trying to add " + keyId + " twice to friendly dictionary");
                    }
                }
            }
        }

        return retVal;
    }
}

public class TTDynamicDataObject
{
    /// <summary>
    /// Filled from the JSON content array; each element maps entry names to object values.
    /// </summary>
    public List<JObject> content;
}
