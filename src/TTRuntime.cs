/*
 * Holds remotely configurable runtime variables in a single TTRuntimeVars object. Awake installs
 * defaults, then applies the locally cached dynamic data, then subscribes to fresh downloads. Each
 * download that contains a "runtime_vars" entry replaces Variables and sets IsReady.
 */
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System;
using UnityEngine;

public class TTRuntime : MonoBehaviour
{
    public static TTRuntime Instance;

    public TTRuntimeVars Variables;
    public TTRuntime()
    {
        
    }
    public bool IsReady { get; set; }

    private void Awake()
    {
        TTRuntime.Instance = this;

        Variables = new TTRuntimeVars();

        // Cached data is applied before subscribing, so Variables has a value even if no download
        // ever arrives.
        OnDataDownloaded(TTDynamicData.GetLocalDynamicData());

        TTDynamicData.OnDataDownloaded += OnDataDownloaded;
    }

    /// <summary>
    /// A payload that is missing or cannot be converted leaves the previous Variables in place.
    /// IsReady becomes true only after a successful conversion.
    /// </summary>
    private void OnDataDownloaded(Dictionary<string, JObject> friendlyDictionary)
    {
        if (friendlyDictionary.ContainsKey("runtime_vars"))
        {
            Logger.Info("OnDataDownloaded ... found runtime_vars", "cyan");

            try {
                this.Variables = friendlyDictionary["runtime_vars"].ToObject<TTRuntimeVars>();
                IsReady = true;
            } catch (Exception e) {
                Logger.Exception(e);
            }
        }
        else
        {
            Logger.Warning("No runtime_vars found in OnDataDownloaded");
        }
    }

    private void OnDestroy()
    {
        TTDynamicData.OnDataDownloaded -= OnDataDownloaded;
    }

    /// <summary>
    /// Returns the parsed date, or the fallback when strVal cannot be parsed by
    /// TTDateTime.TryParse.
    /// </summary>
    public TTDateTime GetRuntimeDateTime(string strVal, TTDateTime fallback) {
        TTDateTime parsedTime = new TTDateTime(DateTime.Now);
        bool hasParsed = TTDateTime.TryParse(strVal, out parsedTime);
        if (!hasParsed) {
            parsedTime = fallback;
        }
        return parsedTime;
    }
}
