/*
 * A boat preset read from JSON, holding a texture name and a color string for each of shell, trim,
 * oars and team. Newtonsoft.Json fails when any of those eight fields is missing; id is optional.
 */
using Newtonsoft.Json;

public class BoatAppearancePreset
{
    public string id = null;
    [JsonProperty(Required = Required.Always)]
    public string shelltexture = null;
    [JsonProperty(Required = Required.Always)]
    public string trimtexture = null;
    [JsonProperty(Required = Required.Always)]
    public string oartexture = null;
    [JsonProperty(Required = Required.Always)]
    public string teamtexture = null;
    [JsonProperty(Required = Required.Always)]
    public string shellcolor = null;
    [JsonProperty(Required = Required.Always)]
    public string trimcolor = null;
    [JsonProperty(Required = Required.Always)]
    public string oarcolor = null;
    [JsonProperty(Required = Required.Always)]
    public string teamcolor = null;
}
