/*
 * Turns a parameterless OnOarsHitWater call into the OarSplash event and does nothing when no
 * handler is subscribed.
 */
using UnityEngine;

public class CrewAnimListener : MonoBehaviour {

    public delegate void OarHitHandler();
    /// <summary>
    /// An instance event, so each listener subscribes to the specific crew object it watches.
    /// </summary>
    public event OarHitHandler OarSplash;

    public void RaiseOarsInWater() {
        if (OarSplash != null) {
            OarSplash();
        }
    }

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    public void OnOarsHitWater() {
        RaiseOarsInWater();
    }

   

}
