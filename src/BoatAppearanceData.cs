/*
 * One cosmetic boat option read from JSON. Newtonsoft.Json rejects any record that lacks category
 * or textureName, while the other fields fall back to their defaults. GetRGBColor turns colorRGB
 * into a Unity Color.
 */
using UnityEngine;
using Newtonsoft.Json;

public class BoatAppearanceData       
{
    [JsonProperty(Required = Required.Always)]
    public BoatAppearanceCategory category;
    public string id = null;
    [JsonProperty(Required = Required.Default)]
    public string colorRGB = null;
    [JsonProperty(Required = Required.Always)]
    public string textureName = null;
    [JsonProperty(Required = Required.Default)]
    public string spriteName = null;
    [JsonProperty(Required = Required.Default)]
    public int costPremium = 0;
    [JsonProperty(Required = Required.Default)]
    public int costCash = 0;
    [JsonProperty(Required = Required.Default)]
    public int costUsd = 0;
    [JsonProperty(Required = Required.Default)]
    public string description = null;

    
    /// <summary>
    /// Parses "r,g,b" with components from 0 to 255; for example, "255,128,0" gives (1, 0.502, 0).
    /// Null or empty input gives white. A part count other than three logs an error and gives
    /// white. A non-numeric part throws from float.Parse.
    /// </summary>
    public Color GetRGBColor()
    {
        Color toReturn = Color.white;
        if(!string.IsNullOrEmpty(colorRGB)) {
            // Color
            string[] cs = colorRGB.Split(new char[]{','});
            if(cs.Length != 3) {
                Logger.Error("Invalid color string for " + id);
            }   
            else {
                toReturn = new Color(float.Parse(cs[0])/255f, float.Parse(cs[1])/255f, float.Parse(cs[2])/255f);
            }
        }
        
        return toReturn;
    }
}
