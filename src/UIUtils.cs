/*
 * Static UI helpers: DOTween button effects, localized duration, race-time and discount text,
 * region colours, and string checks. Durations are built from TimeSpan parts and the iLoc keys
 * timeH, timeM and timeS. The discount text compares an item's value at TTRuntime exchange rates
 * with its dollar price. SlideDown and DoCallback share the static callbackFunction, and the empty
 * Start and Update leave every use to static calls.
 */
using UnityEngine;
using DG.Tweening;
using System;

public class UIUtils : MonoBehaviour {

    /// <summary>
    /// Holds the SlideDown callback that DoCallback runs. Each SlideDown tween puts its own callback
    /// here when it completes, so a second SlideDown before the first finishes replaces nothing.
    /// </summary>
    public static Action callbackFunction = null;

    public UIUtils(){

    }
    
    /**
     * Makes a gameObject the "punchs" its scale. It enlarges and shrinks based upon
     * the weights passed in.
     *
     * @param {GameObject} btn To animate.
     * @param {Vector3} amount How much of a scale to punch the gameObject (Optional).
     * @param {float} time How long to animate for (Optional, Default to 0.3f).
     * @param {Action} callback The function to execute once the animation has completed
     * **/
    public static void PunchScale( GameObject btn, Vector3 amount = default(Vector3) , float time = 0.3f, Action callback = null ){
        // default(Vector3) is zero, so a zero amount means "not given" and becomes 0.15 on each
        // axis; a zero punch cannot be requested.
        if(amount == Vector3.zero){
            amount = new Vector3(0.15f, 0.15f, 0.15f);
        }
        Tweener punch = btn.transform.DOPunchScale( amount, time, 10, 1 );

        // The callback runs once the punch (vibrato 10, elasticity 1) has finished.
        if(callback != null){
            punch.OnComplete(() => callback());
        }
    }

    /// <summary>
    /// Slides the down.
    /// </summary>
    /// <param name="btn">Button.</param>
    /// <param name="time">Time.</param>
	public static void SlideDown( GameObject btn, float time = 0.3f, Action callback = null ){
        if(callback != null){
            // Moves to local Y −1000; OnComplete puts this call's callback in the static field and
            // goes through DoCallback, which reads it.
            btn.transform.DOLocalMoveY(-1000, time, false).OnComplete(() => { callbackFunction = callback; DoCallback(); });
        }
        else{
            btn.transform.DOLocalMoveY(-1000, time, false);
        }
	}

    // Implementation for other scripts to use.
    public static void DoCallback(){
        if(callbackFunction != null){
            callbackFunction();
        }
        // Cleared after the call, so a later completion with no new callback does nothing.
        callbackFunction = null;
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public static string GetTimeStringFromSecs( double secs ){
        // The cast truncates toward zero, so 59.9 seconds formats as 59.
        return GetTimeStringFromSecs((int)secs);
    }
	
	public static string GetLongerTimeStringFromSecs( double secs ){
		return GetLongerTimeStringFromSecs((int)secs);	
	}
    
    public static string GetTimeStringFromSecs( int secs ){
        // Shows at most the two largest units, and days add hours but never minutes. Example: 3725
        // s (1 h 2 min 5 s) gives "1" + timeH + " 2" + timeM and drops the seconds, while 45 s
        // gives "0" + timeM + "45" + timeS.
        TimeSpan time = new TimeSpan(0,0,secs);
		// Zero or negative input matches no branch and returns this literal, which is not
		// localized.
		string timeString = "0m0s";

		if(time.Days > 0){
			timeString = time.Days.ToString() + "d";
			if(time.Hours > 0){
				timeString += time.Hours.ToString() + (string)iLoc.T("timeH");
			}
		}
        else if( time.Hours > 0 ){
            timeString = time.Hours.ToString() + (string)iLoc.T("timeH");
            if( time.Minutes > 0 ){
                timeString += " " + time.Minutes.ToString() + (string)iLoc.T("timeM");
            }
        }
        else if( time.Minutes > 0 ){
            timeString = time.Minutes.ToString() + (string)iLoc.T("timeM") + " " + time.Seconds.ToString("#0") + (string)iLoc.T("timeS");
        }
        else if( time.Seconds > 0 ){
            timeString = "0" + (string)iLoc.T("timeM") + time.Seconds.ToString("#0") + (string)iLoc.T("timeS");
        }

        return timeString;
    }

	public static string GetLongerTimeStringFromSecs( int secs ){
		// Shows every unit below the largest non-zero one, except that days stop at minutes. For
		// example, 90061 s gives "1d 1" + timeH + " 1" + timeM, and 3725 s shows hours, minutes
		// and seconds.
		TimeSpan time = new TimeSpan(0,0,secs);
		string timeString = "0m0s";
		
		if(time.Days > 0){
			timeString = time.Days.ToString() + "d "+ time.Hours.ToString() + (string)iLoc.T("timeH") + " " + time.Minutes.ToString() + (string)iLoc.T("timeM");
		}
		else if( time.Hours > 0 ){
			timeString = time.Hours.ToString() + (string)iLoc.T("timeH") + " " + time.Minutes.ToString() + (string)iLoc.T("timeM") + " " + time.Seconds.ToString("#0") + (string)iLoc.T("timeS");
		}
		else if( time.Minutes > 0 ){
			timeString = time.Minutes.ToString() + (string)iLoc.T("timeM") + " " + time.Seconds.ToString("#0") + (string)iLoc.T("timeS");
		}
		else if( time.Seconds > 0 ){
			timeString = "0" + (string)iLoc.T("timeM") + time.Seconds.ToString("#0") + (string)iLoc.T("timeS");
		}
		
		return timeString;
	}

    public static Color GetColorForRegion( int curRegion ){
        // Red (191, 8, 17) is used for England and any unmatched value; each region and its _Icon
        // value share one colour.
        Color retColor = GetSpriteColorFromRGB(191f, 8f, 17f);
        switch(curRegion){
            case (int)Region.Europe:
            case (int)Region.Europe_Icon:
                retColor = GetSpriteColorFromRGB(25f, 82f, 159f);
                break;
            case (int)Region.Japan:
            case (int)Region.Japan_Icon:
                retColor = GetSpriteColorFromRGB(253f, 185f, 40f);
                break;
            case (int)Region.America:
            case (int)Region.America_Icon:
                retColor = GetSpriteColorFromRGB(55f, 163f, 0f);
                break;
            case (int)Region.SouthAmerica:
            case (int)Region.SouthAmerica_Icon:
                retColor = GetSpriteColorFromRGB(55f, 97f, 251f);
                break;
            case (int)Region.England:
            default:
                retColor = GetSpriteColorFromRGB(191f, 8f, 17f);
                break;
        }    

        return retColor;
    }

    public static Color GetSpriteColorFromRGB( float r, float g , float b){
        // Scales 0–255 channels to 0–1 with alpha 1, e.g. (255, 128, 0) becomes about (1, 0.502,
        // 0).
        return new Color( (r/255.0f), (g/255.0f), (b/255.0f) );
    }

    

	public static string GetDiscountString( int amtPremium, int amtCash, string itemType, int costUsd ){
        string ret = string.Empty;

		float value = costUsd;
		float convertValue = TTRuntime.Instance.Variables.exchangeRateHorsehoesPerDollar;
		float cashConvertValue = TTRuntime.Instance.Variables.exchangeRateCashPerDollar;

        // Converts the amounts to dollars by dividing by the per-dollar exchange rates, and
        // bundles add both parts. Any other type keeps costUsd, so no discount shows for a
        // non-negative price.
        if(itemType == "premium"){
            value = amtPremium/convertValue;
        }
        else if(itemType == "cash"){
            value = amtCash/cashConvertValue;
        }
        else if(itemType == "bundle"){
            value = (amtPremium/convertValue) + (amtCash/cashConvertValue);
        }
        
        // A discount shows only when the value exceeds the price by more than 5%. Example: 1500
        // premium at 100 per dollar is worth 15, and a 10-dollar price has a market value of 10.5,
        // which is below 15. That gives (15 − 10) / 15, shown as "33% " plus the DISCOUNT text.
        float marketValue = costUsd + (costUsd*.05f);
        
        if(marketValue < value){
            float difference = (value - costUsd)/value;
            ret =  (difference*100.0f).ToString("F0") + "% " + (string)iLoc.T("DISCOUNT");
        }


        return ret;
    }
	
	public static bool IsValidString( string s){
		bool isValid = true;
		
		// Null, empty or all-whitespace strings are invalid; Trim turns "  " into length 0.
		if(string.IsNullOrEmpty(s)){
			isValid = false;
		}
        else if(s.Trim().Length == 0){
            isValid = false;
        }
		
		return isValid;		
	}
    
    public static string GenerateGuestUsername(){
		string temp = "Guest";
		for(int i = 0; i < 6; i++){
			// Int Random.Range excludes its max, so each of the six digits is 0–9, as in
			// "Guest042917"; uniqueness is not checked.
			temp += UnityEngine.Random.Range(0,10).ToString();
		}
		
		return temp;
	}
    

    public static string GetRaceTimeString( float toConvert ){
        // Floors the value into minutes, seconds and milliseconds: 83.5 gives 1, 23 and 500, shown
        // as "01:23.500". Under a minute the minutes part is omitted, so 7.25 gives "07.250".
        int minsint = (int)Mathf.Floor(toConvert/60.0f);
        int secsint = (int)Mathf.Floor(toConvert%(60.0f));
        int msecsint = (int)Mathf.Floor((toConvert*1000)%(1000.0f));
		string mins = string.Empty;
		string secs = "00";
		string msecs = "000";

		if(minsint > 0){
			if(minsint < 10){
				mins = "0" + minsint.ToString("##") + ":";
			}
			else{
				mins = minsint.ToString("##") + ":";
			}
		}

		// "##" prints nothing for 0, so each branch uses it only when the value cannot be 0.
		// Smaller values get explicit zero padding, so 0 s becomes "00" and 5 ms becomes "005".
		if(secsint < 10){
			secs = "0"+secsint.ToString("#0");
		}
		else{
			secs = secsint.ToString("##");
		}

		if(msecsint < 10){
			msecs = "00"+msecsint.ToString("#0");
		}
		else if(msecsint < 100){
			msecs = "0"+msecsint.ToString("##");
		}
		else{
			msecs = msecsint.ToString("##");
		}

		string final = mins + secs + "." + msecs;

        return final;
    }

	/// <summary>
	/// Determines whether the given string contains arabic shape.
	/// </summary>
	/// <returns><c>true</c> if the given string contains arabic shape; otherwise, <c>false</c>.</returns>
	/// <param name="checkStr">String to check arabic-shape.</param>
    public static bool IsStringArabic( string checkStr ){
        bool ret = false;
        
        // Returns true at the first char in the inclusive range 0x0627–0x0649; an empty string
        // gives false, and null throws on ToCharArray.
        char[] chars = checkStr.ToCharArray();
        foreach( char c in chars ){
            if( c >= 0x0627 && c <= 0x0649 ){
                ret = true;
                break;
            }
        }
        
        return ret;
    }

}
