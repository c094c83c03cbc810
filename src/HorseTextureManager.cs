/*
 * Loads texture path lists by category from a key=value text asset in Awake, building one list per
 * fixed category key.
 */
using UnityEngine;

using System;
using System.Collections;

public class HorseTextureManager : MonoBehaviour {
	
	public static HorseTextureManager Instance;
	
	public TextAsset TextureList;

	public ArrayList horseTextures;
	public ArrayList maneTextures;
	public ArrayList faceTextures;
	public ArrayList tailTextures;
	public ArrayList shirtTextures;
	public ArrayList saddleTextures;
	public ArrayList hybridHorseTextures;
	public ArrayList championshipShirtTextures;
	
	void Awake () {
		Instance = this;
		
		BuildAssetListFromDirectory("Horse", out horseTextures);
		BuildAssetListFromDirectory("Jockey_Face", out faceTextures);
		BuildAssetListFromDirectory("Mane", out maneTextures);
		BuildAssetListFromDirectory("Saddle_Cape", out saddleTextures);
		BuildAssetListFromDirectory("Shirt", out shirtTextures);
		BuildAssetListFromDirectory("Tail", out tailTextures);

		BuildAssetListFromDirectory("Horse_Hybrid", out hybridHorseTextures);

		BuildAssetListFromDirectory("ChampionshipShirt", out championshipShirtTextures);
	}

	/// <summary>
	/// Splits the asset into lines on '\n', then splits each line on '='. Token 0 must exactly
	/// match the key and token 1 is stored as the path. Lines without '=' are skipped, text after a
	/// second '=' is dropped, and a '\r' from CRLF files stays on the path. A missing asset leaves
	/// the list empty.
	/// </summary>
	private void BuildAssetListFromDirectory(string key, out ArrayList textureArray) {
		textureArray = new ArrayList();
		
		if(TextureList!=null)
		{
			string[] lines = TextureList.text.Split("\n" [0]);

			foreach (string line in lines) {
				string[] tokens = line.Split (new char[]{'='});
				if (tokens.Length > 1) {
					string tKey = tokens [0];
					string path = tokens [1];

					if (tKey == key) {
						textureArray.Add(path);
					}
				}
			}
		}
	}


}
