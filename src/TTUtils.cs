/*
 * Collects static helpers and extension methods used across the game: ground-plane vector
 * conversions, transform setters, colour and number parsing, geometry, shuffling, time scale and
 * settings lookups. Settings typically start as StringKVP arrays, become dictionaries through
 * CreateDictionary and are merged by CombineDictionaries. The typed Get* methods then read them
 * back, falling back to the given default and logging when the dictionary is null, the key is
 * missing or the text fails to parse. JSON payloads are unpacked by
 * ParseDataDictionaryFromRawJson, which passes one nested data object to a callback. The class has
 * no fields, so the only lasting effect is the Time settings that SetTimeScale writes.
 */
using UnityEngine;
using System.Collections.Generic;

public static class TTUtils {

	/// <summary>
	/// Drops y and packs x and z into a Vector2, so (1, 5, 3) becomes (1, 3); ToVector3 below
	/// reverses this with a chosen y.
	/// </summary>
	public static Vector2 XZ( this Vector3 vec ){
		return new Vector2(vec.x, vec.z);
	}

	/// <summary>
	/// Flattens onto the ground plane: (1, 5, 3) becomes (1, 0, 3).
	/// </summary>
	public static Vector3 X0Z( this Vector3 vec ){
		return new Vector3(vec.x, 0, vec.z);
	}

	public static Vector3 ToVector3( this Vector2 vecXZ, float y ){
		return new Vector3(vecXZ.x, y, vecXZ.y);
	}

	/// <summary>
	/// Joins the components with commas, e.g. opaque red gives "1,0,0,1", which is the four-part
	/// form StringToColor reads back.
	/// </summary>
	public static string ColorToRGBAString( Color color){
		string colorString = color.r + "," + color.g + "," + color.b + "," + color.a;
		return colorString;
	}
	
	public static Color StringToColor(string colorStr)
	{
		// Starts as opaque white, which is what comes back when the text has neither three nor
		// four comma-separated parts.
		Color overlayColor = new Color(1.0f, 1.0f, 1.0f, 1.0f);
		
		string[] c = colorStr.Split(',');
		if(c.Length == 4){
			// If a component fails to parse, the exception is logged, the components already
			// parsed keep their values, and the rest stay at 1.
			try{
				overlayColor.r = float.Parse( c[0] );
				overlayColor.g = float.Parse( c[1] );
				overlayColor.b = float.Parse( c[2] );
				overlayColor.a = float.Parse( c[3] );
			}
			catch(System.Exception ex){
				
				Logger.Warning( ex.Message );
			}
		}
		
		// Three parts, e.g. "0.5,0.5,0.5", give that colour with alpha forced to 1.
		if(c.Length == 3){
			try{
				overlayColor.r = float.Parse( c[0] );
				overlayColor.g = float.Parse( c[1] );
				overlayColor.b = float.Parse( c[2] );
				overlayColor.a = 1.0f;
			}
			catch(System.Exception ex){
				
				Logger.Warning( ex.Message );
			}
		}
		
		return overlayColor;
	}

    public static bool HasChild( this Transform transform ){
        bool hasChild = false;
        if( transform.childCount > 0 ){
            hasChild = true;
        }

        return hasChild;
    }

    // Gets the angle between two Vector3 objects on the XZ plane from 0 to 360.
    public static float Angle360( this Vector3 v1, Vector3 v2 ){
        // Vector3.Angle only gives 0 to 180, so the sign of the cross product's up component
        // decides the side. Example: v1 = (0,0,1) and v2 = (1,0,0) give a cross of (0,1,0), a
        // positive sign and 90. With v2 = (-1,0,0) the sign is negative, so the result is 360 - 90
        // = 270. Mathf.Sign returns 1 for zero, so parallel or opposite vectors give 0 or 180.
        float angle = Vector3.Angle( v1, v2 );
        float sign = Mathf.Sign( Vector3.Dot( Vector3.up, Vector3.Cross( v1, v2 ) ) );
        return sign >= 0 ? angle : 360 - angle;
    }

    // Deletes all children of a given transform
    public static void DeleteChildren( this Transform transform ){
        int count = transform.childCount;
        // Object.Destroy only takes effect at the end of the frame, so childCount and the child
        // indices stay stable while this loop runs; the children are still present until then.
        for( int i=0; i<count; i++ ){
            Object.Destroy(transform.GetChild(i).gameObject);
        }
    }


    /// <summary>
    /// Restores the local pose relative to the parent: position zero, rotation identity and scale
    /// one.
    /// </summary>
    public static void ResetToZero( this Transform transform){
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;
        transform.localRotation = Quaternion.identity;
    }

    public static void SetLocalRotationY( this Transform trans, float yRotation ){
        Vector3 rot = trans.localEulerAngles;
        rot.y = yRotation;
        trans.localEulerAngles = rot;
    }
    
    public static void SetLocalPosX( this Transform trans, float xPos ){
        // Transform.localPosition returns a struct copy, so it is read, changed and written back;
        // the Y, Z and world-Z setters below follow the same pattern.
        Vector3 pos = trans.localPosition;
        pos.x = xPos;
        trans.localPosition = pos;
    }
    
    public static void SetLocalPosY( this Transform trans, float yPos ){
        Vector3 pos = trans.localPosition;
        pos.y = yPos;
        trans.localPosition = pos;
    }
    
    public static void SetLocalPosZ( this Transform trans, float zPos ){
        Vector3 pos = trans.localPosition;
        pos.z = zPos;
        trans.localPosition = pos;
    }
    
    public static void SetWorldPosZ( this Transform trans, float zPos ){
        Vector3 pos = trans.position;
        pos.z = zPos;
        trans.position = pos;
    }


    // remaps values like mapping "5" to "2" in range "3 - 6" to a range of "0 - 100"
    public static float MapRange( float srcVal, float srcMin, float srcMax, float tgtMin, float tgtMax )
    {
        // make sure the source val is within the srcMin and srcMax
        srcVal = Mathf.Clamp(srcVal, srcMin, srcMax);

        // caluclate interpolated value
        float val = tgtMin + (srcVal - srcMin) * (tgtMax-tgtMin) / (srcMax - srcMin);

        // clamp before returning
        if( tgtMax < tgtMin ){
            // Mathf.Clamp needs min before max, so a reversed target range is clamped with its
            // bounds swapped. Example: 5 in 3–6 mapped to 0–100 gives 0 + 2 × 100 / 3 ≈ 66.7, and
            // mapped to 100–0 it gives 100 − 66.7 ≈ 33.3.
            val = Mathf.Clamp(val, tgtMax, tgtMin);
        }
        else {
            val = Mathf.Clamp(val, tgtMin, tgtMax);
        }

        return val;
    }

    
    /// <summary>
    /// IMGUI helper, so it only draws when called from OnGUI. The rect takes the texture's pixel
    /// size times scale, so a 64×32 texture at scale 2 fills 128×64.
    /// </summary>
    public static void DrawActualSizeTexture( Vector2 pos, Texture texture, float scale = 1.0f ){
        Rect r = new Rect( pos.x, pos.y, texture.width * scale, texture.height * scale );
        GUI.DrawTexture( r, texture );
    }
    
    public static void DrawSimpleText( Vector2 pos, GUIStyle style, string text ){
        // The rect runs from pos with the full screen size, so the label is not clipped by a small
        // rect.
        Rect r = new Rect( pos.x, pos.y, Screen.width, Screen.height );
        GUI.Label( r, text, style );
    }
    
    public static void KnuthShuffle<T> (this System.Random rng, T[] array)
    {
        // Fisher–Yates shuffle in place. Next(n--) draws k from 0 to n−1 before n is decremented,
        // so the element now at index n swaps with a random one at or below it. Arrays of length 0
        // or 1 are left unchanged.
        int n = array.Length;
        while (n > 1) 
        {
            int k = rng.Next(n--);
            T temp = array[n];
            array[n] = array[k];
            array[k] = temp;
        }
    }

	// based on http://stackoverflow.com/questions/849211/shortest-distance-between-a-point-and-a-line-segment
	public static bool GetPointToSegmentDistance(Vector2 startPos, Vector2 endPos, Vector2 point, out float dist)
	{
		// Projects the point onto the segment's direction twice, measured from start (c1) and from
		// end (c2). Example: start (0,0), end (10,0) and point (4,3) give c1 = 4 and c2 = −6. The
		// foot of the perpendicular lies inside the segment, so dist = √(25 − 16) = 3 and the
		// result is true.
		Vector2 v = (endPos - startPos).normalized;
		Vector2 w = point - startPos;

		Vector2 w2 = point-endPos;

		float c1 = Vector2.Dot(v, w);
		float c2 = Vector2.Dot(v, w2);

		if ( (c1 >= 0)  && (c2 <= 0)) // distance is perpendicular from a point on the infinite line
		{
			dist = Mathf.Sqrt(w.sqrMagnitude - c1*c1);
			
			return true;
		}
		
		else if (c1 > 0)
		{
			// The point lies past the end. For example, point (12,0) gives c1 = 12 and c2 = 2, so
			// the distance is measured to endPos (here 2), and false marks it as not
			// perpendicular.
			dist = w2.magnitude;
			return false;
		}
		
		else if (c2 < 0)
		{
			// The point lies before the start, so the distance is measured to startPos.
			dist = w.magnitude;
			return false;
		}
		
		dist = -1;
		return false;

	}

	public static int GetSingleLayerMaskFromName( string layerName ){
			// Turns a layer index into a single-bit mask, e.g. layer 8 becomes 256.
			return 1 << LayerMask.NameToLayer(layerName);
	}

	public static int IntFromString( string str, int defaultValue = -1 ){
		int ret = defaultValue;
		if (!int.TryParse(str, out ret)) ret = defaultValue;
		return ret;
	}

	public static float FloatFromString( string str, float defaultValue = -1 ){
		float ret = defaultValue;
		if (!float.TryParse(str, out ret)) ret = defaultValue;
		return ret;
	}

	/// <summary>
	/// Rotates the point about the pivot by Euler angles in degrees, e.g. (1,0,0) about the origin
	/// by (0,90,0) becomes (0,0,−1).
	/// </summary>
	public static Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Vector3 angles) {
		Vector3 dir = point - pivot; // get point direction relative to pivot
		dir = Quaternion.Euler(angles) * dir; // rotate it
		point = dir + pivot; // calculate rotated point
		return point; // return it
	}

	public static bool TryParseEnum <T> (string value , out T result)
	{
		try {
			// The true argument makes the match case-insensitive. Any exception, such as a null or
			// unknown name, is caught and yields default(T) with false.
			result = (T)System.Enum.Parse(typeof(T),value, true);
			return true;
		} catch {
			result = default(T);
			return false;
		}
	}

    //Sets the timescale and adjusts the fixed delta time so the physics run correctly at the same rate
    public static void SetTimeScale( float newScale ){
        Time.timeScale = newScale;
        // Assumes a base fixed step of 0.02 s. Scale 0.5 gives 0.01 s, so physics still steps 50
        // times per real second.
        Time.fixedDeltaTime = 0.02f * newScale;
    }

    public static Dictionary<string, string> CreateDictionary( StringKVP[] stringKeyValPairs ){
        Dictionary<string, string> resDictionary = new Dictionary<string, string>();

        for( int i=0; i<stringKeyValPairs.Length; i++ ){
            // Dictionary.Add throws on a duplicate or null key, so the array must hold unique,
            // non-null keys.
            resDictionary.Add (stringKeyValPairs[i].key, stringKeyValPairs[i].val );
        }
        return resDictionary;
    }

    public static string GetGameVersion()
    {
        return Application.bundleIdentifier;
    }

    public static string GetGameVersionBuild()
    {
        return CurrentBundleVersion.version;
    }


    public static Dictionary<string, string> CombineDictionaries( params Dictionary<string,string>[] dictionaries ){
        Dictionary<string, string> toRet = new Dictionary<string, string>();

        for( int i=0; i< dictionaries.Length; i++ ){
            Dictionary<string, string> curDict = dictionaries[i];
            // Null dictionaries are skipped, and entries with a null value are not copied.
            // Example: {a:1} then {a:2, b:3} gives {a:1, b:3}, with an error logged for a.
            if(curDict != null ){
                foreach(KeyValuePair<string, string> kvp in curDict){
                    if(!toRet.ContainsKey(kvp.Key)){
                        if(kvp.Key != null && kvp.Value != null){
                            toRet.Add(kvp.Key, kvp.Value);
                        }
                    }
                    else{
                        Logger.Error(kvp.Key + " already exists in dictionary");
                    }
                }
            }
        }
        return toRet;
    }

    public static int GetInt( string key, int defaultValue, Dictionary<string,string> dict ){
        int ret = defaultValue;
        
        if( dict != null ){
            if (dict.ContainsKey(key)){
                // int.TryParse sets ret to 0 on failure, so the default has to be restored: "abc"
                // with default 5 returns 5, not 0. GetBool and GetFloat rely on the same reset.
                bool bSuccess = int.TryParse(dict[key], out ret);
                if(!bSuccess){
                    Logger.Info("Failed to parse key in dict: " + key + ", returning " + defaultValue, "cyan");
                    ret = defaultValue;
                }
            } else {
                Logger.Info("Failed to find key in dict: " + key, "cyan");
            }
        }
        else{
            Logger.Info("dictionary not available, asking for " + key, "cyan"); 
        }
        return ret;
    }

    public static string GetString(string key, string defaultValue, Dictionary<string, string> dict){
        string ret = defaultValue;
        
        if( dict != null ){
            if (dict.ContainsKey(key)) {
                // Returns the stored text as is, even when it is empty; only a missing key or a
                // null dictionary yields the default.
                ret = dict[key];
            } else {
                Logger.Info("Failed to find key in dict: " + key, "cyan");
            }   
        } else {
            Logger.Info("dictionary not ready, asking for " + key, "cyan");
        }
        return ret;
    }

    public static bool GetBool( string key, bool defaultValue, Dictionary<string,string> dict ){
        bool ret = defaultValue;
        
        if( dict != null ){
            if (dict.ContainsKey(key)) {
                bool bSuccess = bool.TryParse(dict[key], out ret);
                if(!bSuccess){
                    Logger.Info("Failed to parse key in dict: " + key + ", returning " + defaultValue, "cyan");
                    ret = defaultValue;
                }
            } else {
                Logger.Info("Failed to find key in dict: " + key, "cyan");
            }
        }
        else{
            Logger.Info("dictionary not ready, asking for " + key, "cyan");
        }
        return ret;
    }

    public static float GetFloat( string key, float defaultValue, Dictionary<string,string> dict ){
        float ret = defaultValue;
        
        if( dict != null ){
            if (dict.ContainsKey(key)) {
                bool bSuccess = float.TryParse(dict[key], out ret);
                if(!bSuccess){
                    Logger.Info("Failed to parse key in dict: " + key + ", returning " + defaultValue, "cyan");
                    ret = defaultValue;
                }
            } else {
                Logger.Info("Failed to find key in dict: " + key, "cyan");
            }   
        } else {
            Logger.Info("dictionary not ready, asking for " + key, "cyan");
        }
        return ret;
    }

    public static TTDateTime GetDateTime( string key, TTDateTime defaultValue, Dictionary<string,string> dict){
        TTDateTime ret = defaultValue;
        if( dict != null ){
            if (dict.ContainsKey(key)) {
                // An out parameter is always assigned by the callee, so ret is set back to
                // defaultValue when parsing fails.
                bool bSuccess = TTDateTime.TryParse(dict[key], out ret);
                if(!bSuccess){
                    Logger.Info("Failed to parse key in dict: " + key + ", returning " + defaultValue, "cyan");
                    ret = defaultValue;
                }
            } else {
                Logger.Info("Failed to find key in dict: " + key, "cyan");
            }   
        }
        else{
            Logger.Info("dictionary not ready, asking for " + key, "cyan");
        }
        return ret;
    }

    public static void ParseDataDictionaryFromRawJson(string rawJson, System.Action<Dictionary<string, object>> onSuccessCallback ){
        // Expects a shape like {"content": [{"data": {...}}, ...]}. Only the first content element
        // is read, and the callback runs synchronously only when its data object is found; every
        // other outcome is just logged.
        Dictionary<string, object> retVal = MiniJSON.Json.Deserialize(rawJson) as Dictionary<string, object>;
        List<object> content = (retVal != null && retVal.ContainsKey("content")) ? retVal["content"] as List<object> : null;

        if(content != null && content.Count > 0){
            Dictionary<string, object> firstContent = (Dictionary<string, object>) content[0];
            if(firstContent != null && firstContent.ContainsKey("data")){
                Dictionary<string, object> dataObj = (Dictionary<string, object>) firstContent["data"];
                if(dataObj != null){
                    onSuccessCallback(dataObj);
                }
                else{
                    Logger.Info("Failed to find 'data' object in json", "cyan");
                }
            }
            else{
                Logger.Info("Failed to find contend dictionary object in json", "cyan");
            }
        }
        else{
            Logger.Info("Failed to deserialize dictionary via TTUtils", "cyan");
        } 
    }

    public static string GetUnityCloudVersion()
    {
        string clduStr = string.Empty;
        // Yields "Build: " plus the manifest's buildNumber, or an empty string when the asset or
        // the key is missing.
        TextAsset jsonTextAsset = (TextAsset)Resources.Load( "UnityCloudBuildManifest.json" );
        if(jsonTextAsset != null){
            // Any exception while parsing is caught and logged, leaving the empty string; this
            // includes the null result when the JSON root is not an object.
            try{
                Dictionary<string,object> dict = MiniJSON.Json.Deserialize(jsonTextAsset.text) as Dictionary<string,object>;
                if(dict.ContainsKey("buildNumber")){
                    clduStr += "Build: " + dict["buildNumber"].ToString();
                }
            }
            catch( System.Exception e ){
                Logger.Info("No cloud info. " + e.Message, "cyan");
            }
        }

        return clduStr;
    }

    // Returns the max uint allowable
    public static uint MaxUINT()
    {
        return uint.MaxValue;
    }

}
