/*
 * On start, fills the attached GUIText with the raw string and then the ArabicFixer.Fix result,
 * both options off, for comparison.
 */
using UnityEngine;

public class SetArabicTextExample : MonoBehaviour 
{
    public string text;

	// Use this for initialization
	void Start () 
    {
        GetComponent<GUIText>().text = "This sentence (wrong display):\n" + text + "\n\nWill appear correctly as:\n" + ArabicSupport.ArabicFixer.Fix(text,false,false);
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}
}
