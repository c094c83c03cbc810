/*
 * Sets up an ad board when the scene loads, based on the user's active mission. For a
 * "Championship" mission it writes one localized label into every listed TextMesh and puts the
 * current region's country flag on every listed material. For any other mission type it destroys
 * the board. With no active mission it leaves the board as it is.
 */
using UnityEngine;

public class AdBoardHelper : MonoBehaviour
{
    public Material[] FlagMaterials;
    public TextMesh[] TextMeshes;

    void Awake()
    {
        Mission aMission = UserDataManager.Instance._activeMission;
        if(aMission != null) {
            if(aMission.type == "Championship") {
                CountryEnum countryEnum = TTCountry.GetCountryFromRegion(RegionDataManager.Instance.CUR_REGION);
                // The localization key is "championship" followed by the lowercased country enum
                // name.
                string text = iLoc.T("championship" + countryEnum.ToString().ToLower());
                foreach(TextMesh tm in TextMeshes) {
                    tm.text = text;
                }
                string countryFile = TTCountry.GetSpriteNameFromCountry(countryEnum);
                Texture2D flagTexture = (Resources.Load("Art/UI/countries/" + countryFile)) as Texture2D;
                // If no flag texture is found under Resources, the materials keep the texture they
                // already had.
                if(flagTexture != null) {
                    foreach(Material mat in FlagMaterials) {
                        mat.mainTexture = flagTexture;
                    }
                }
            }
            else {
                Destroy(gameObject);
            }
        }
    }
}
