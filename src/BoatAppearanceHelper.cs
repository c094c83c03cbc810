/*
 * Applies a boat's look to its renderers: hull, trim and oars get a tint and a texture from
 * Resources/BoatTextures, the crew get the jersey on their second material, and both name labels
 * show the name in uppercase. SetAppearanceFromBoat drives all of these from a Horse record.
 * SetColors applies the plain textures with the given colors. Each renderer field is skipped when
 * it is unassigned.
 */
using UnityEngine;

public class BoatAppearanceHelper : MonoBehaviour
{
    public Renderer BoatShell;
    public Renderer BoatTrim;
    public Renderer[] Oars;
    public Renderer[] Dudes;
    public TextMesh BoatNameRight;
    public TextMesh BoatNameLeft;
    
    /// <summary>
    /// Toggles the GameObject of each crew renderer, not just the renderer, so any children go with
    /// it.
    /// </summary>
    public void SetDudeVisibility(bool isVisible)
    {
        if(Dudes != null && Dudes.Length > 0) {
            foreach(Renderer ren in Dudes) {
                if(ren != null) {
                    ren.gameObject.SetActive(isVisible);
                }
            }
        }
    }

    public void SetColors(
        Color shellColor, 
        Color trimColor, 
        Color oarColor, 
        Color dudeColor)
    {
        SetHull(shellColor, "Shell_Plain");
        SetTrim(trimColor, "Trim_Plain");
        SetOars(oarColor, "Oars_Plain");
        SetJersey(dudeColor, "Team_Plain");
    }
    
    public void SetHull(Color color, string textureName = "Shell_Plain") 
    {
        if(BoatShell != null) {
            // Renderer.material gives this renderer its own material instance, so the change
            // affects only this boat and not other users of the shared material.
            BoatShell.material.color = color;
            BoatShell.material.SetTexture("_MainTex", GetTextureFromName(textureName, "Shell_Plain"));
        }
    }
    
    public void SetTrim(Color color, string textureName = "Trim_Plain") 
    {
        if(BoatTrim != null) {
            BoatTrim.material.color = color;
            BoatTrim.material.SetTexture("_MainTex", GetTextureFromName(textureName, "Trim_Plain"));
        }
    }
    
    public void SetOars(Color color, string textureName = "Oars_Plain") 
    {
        if(Oars != null && Oars.Length > 0) {
            Texture oarTexture = GetTextureFromName(textureName, "Oars_Plain");
            foreach(Renderer oar in Oars) {
                if(oar != null && oar.material != null) {
                    oar.material.color = color;
                    oar.material.SetTexture("_MainTex", oarTexture);
                }
            }
        }
    }
    
    public void SetJersey(Color color, string textureName = "Team_Plain") 
    {
        if(Dudes != null) {
            Texture dudeTexture = GetTextureFromName(textureName, "Team_Plain");
            foreach(Renderer dude in Dudes) {
                // Only crew renderers with at least two materials are changed; the jersey is
                // material index 1.
                if(dude != null && dude.materials != null && dude.materials.Length > 1) {
                    dude.materials[1].color = color;
                    dude.materials[1].SetTexture("_MainTex", dudeTexture);
                }
            }
        }
    }
    
    /// <summary>
    /// The text must not be null, because ToUpper is called on it.
    /// </summary>
    public void SetText(string text)
    {
        if(BoatNameLeft != null) {
            BoatNameLeft.text = text.ToUpper();
        }
        if(BoatNameRight != null) {
            BoatNameRight.text = text.ToUpper();
        }
    }
    
    public void SetAppearanceFromBoat(Horse h)
    {
        SetHull(h.shellcolor, h.shelltexture);
        SetTrim(h.trimcolor, h.trimtexture);
        SetOars(h.oarcolor, h.oartexture);
        SetJersey(h.teamcolor, h.teamtexture);
        SetText(h.name);
    }
    
    /// <summary>
    /// A null or empty name falls back to the plain texture. A name not found under Resources
    /// returns null, which leaves the slot with no texture.
    /// </summary>
    private Texture GetTextureFromName(string textureName, string fallbackName)
    {
        if(string.IsNullOrEmpty(textureName))
            textureName = fallbackName;
        
        return (Texture)Resources.Load("BoatTextures/" + textureName);
    }
    
}
