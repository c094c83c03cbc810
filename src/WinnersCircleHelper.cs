/*
 * Stages the winner's circle. At Start, if music is enabled, it swaps the background music for the
 * crowd sound, and the user's horse is parented here at UserHorseLocator's pose. On destroy it
 * restarts the background music and asks ScreenManager to show the engine texture.
 */
using UnityEngine;

public class WinnersCircleHelper : MonoBehaviour {

    public Transform UserHorseLocator;
    public AudioSource WinnerCrowdSound;

    /**
     * Put the user's horse into the winner's circle at the proper transform location.
     * The horse is parented to the WinnerCircle object.
     *
     * @param userHorseTransform The transform of the user's horse.
     **/ 
	public void PutUserHorseInWinnersCircle( Transform userHorseTransform ){
        // The world position and rotation are copied from the locator after parenting, so the
        // horse lands exactly on it whatever this object's transform.
        userHorseTransform.SetParent(transform);
	    userHorseTransform.position = UserHorseLocator.position;
		userHorseTransform.rotation = UserHorseLocator.rotation;
	}

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start(){
        if( AudioManager.IsMusicEnabled() ){
            AudioManager.instance.StopBackgroundMusic();
            WinnerCrowdSound.Play();
        }
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    void OnDestroy(){
        AudioManager.instance.PlayBackgroundMusic();
        ScreenManager.Instance.ShowEngineTexture();
    }

}
