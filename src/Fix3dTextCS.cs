/*
 * On start, replaces the attached TextMesh text with the inspector string run once through
 * ArabicFixer.Fix, using the two flags as options.
 */
using UnityEngine;

public class Fix3dTextCS : MonoBehaviour
{
    public string text;
    public bool tashkeel = true;
    public bool hinduNumbers= true;
	// Use this for initialization
	void Start ()
    {
        gameObject.GetComponent<TextMesh>().text = ArabicSupport.ArabicFixer.Fix(text, tashkeel, hinduNumbers);
	}

    // Update is called once per frame
    void Update()
    {
	
	}
}
