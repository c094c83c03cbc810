/*
 * Replaces its UILabel's text with TTProfanityFilter's censored version once, at Start; later text
 * changes need another call to Censor.
 */
using UnityEngine;

[RequireComponent (typeof(UILabel))]
public class ProfanityFreeLabel : MonoBehaviour 
{
	private UILabel _myLabel;
	
	// Use this for initialization
	void Start () 
	{
		_myLabel = GetComponent<UILabel>();
		Censor();
	}
	
	public void Censor()
	{
		if(_myLabel != null)
		{
			_myLabel.text = TTProfanityFilter.GetCensoredWord(_myLabel.text);
		}
	}
}
