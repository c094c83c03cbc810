/*
 * Describes one store entry read with Newtonsoft.Json. Each field except description is marked
 * Required.Always, so JSON that leaves any of them out or sets one to null throws during
 * deserialization. description may be missing or null.
 */
using Newtonsoft.Json;

public class TTStoreItem
{
    [JsonProperty(Required = Required.Always)]
    public string category;

    [JsonProperty(Required = Required.Always)]
    public string productId;

    [JsonProperty(Required = Required.Always)]
    public int premium;

    [JsonProperty(Required = Required.Always)]
    public int cash;

    [JsonProperty(Required = Required.Always)]
    public int energy;

    [JsonProperty(Required = Required.Always)]
    public int costUsd;

    [JsonProperty(Required = Required.Always)]
    public string title;

    [JsonProperty(Required = Required.Default)]
    public string description;

    [JsonProperty(Required = Required.Always)]
    public string sprite;
}
