/*
 * Translates a UILabel through iLoc once in Awake, optionally upper-cased. With
 * SUBSCRIBE_TO_CHANGES set, it re-translates on each language change, upper-cased the same way,
 * and unsubscribes on destroy.
 */
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class iLocLabel : MonoBehaviour {
    public string key;
	private	UILabel	label;

    public bool SUBSCRIBE_TO_CHANGES;
	public bool FORCE_UPPER;
				
	public iLocLabel(){
		
	}

    //-------------------------------------------------------------------------

	void  Awake (){
		label = GetComponent<UILabel>();
		// An empty key falls back to the label's current text, so a label authored with its key as
		// text needs no key set.
		if(key == string.Empty){
		    key = label.text;
		}

        string locValue = iLoc.T( key );
		
		if(FORCE_UPPER){
			locValue = locValue.ToUpper();
		}
		
        label.text = locValue;
        
        if(SUBSCRIBE_TO_CHANGES){
        	iLoc.OnLanguageChanged += HandleOnLanguageChanged;
        }
	}

	void HandleOnLanguageChanged (iLoc.Language newLanguage)
	{
	    label.text = iLoc.T( key );
        // iLoc.T already puts Arabic text in display order
        if(FORCE_UPPER){
            label.text = label.text.ToUpper();
        }
	}

    //-------------------------------------------------------------------------

	void OnDestroy(){
		if(SUBSCRIBE_TO_CHANGES){
			iLoc.OnLanguageChanged -= HandleOnLanguageChanged;
		}
	}
}
