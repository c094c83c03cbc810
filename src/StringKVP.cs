/**
 * Super simple key and value to represent a key string and a val string . I tried to use dictionary instead
 * but it didnt want to respect spacing within the inspector.
 **/

public class StringKVP{
    public string key;
    public string val;

    /// <summary>
    /// Stores both strings as given; TTUtils.CreateDictionary turns arrays of these into
    /// dictionaries and throws on duplicate keys.
    /// </summary>
    public StringKVP( string k, string v){
        key = k;
        val = v;
    }
}
