/*
 * Points three UI font references at a shared dynamic font for any language but English, and at
 * per-size bitmap fonts for English or when iLoc has no instance.
 */
using UnityEngine;

public class FontManager : MonoBehaviour 
{
	public static FontManager Instance;

	public UIFont DynamicFont;
	public UIFont FontPrefab;
	public UIFont BitmapFont;

	public UIFont RefSmallFontPrefab;
	public UIFont SmallFontBitmap;

	public UIFont RefLargeFontPrefab;
	public UIFont LargeFontBitmap;

	void Awake()
	{
		Instance = this;
	}

	public void CheckForLocalizedTextFieldSwap()
	{
		// With no iLoc instance, the bitmap fonts are used, as for English.
		if( iLoc.Instance != null && iLoc.Instance.CurLanguage != iLoc.LanguagePrefix.en )
		{
			FontPrefab.replacement = DynamicFont;
			RefSmallFontPrefab.replacement = DynamicFont;
			RefLargeFontPrefab.replacement = DynamicFont;
		}
		else
		{
			FontPrefab.replacement = BitmapFont;
			RefSmallFontPrefab.replacement = SmallFontBitmap;
			RefLargeFontPrefab.replacement = LargeFontBitmap;
		}
	}
}
