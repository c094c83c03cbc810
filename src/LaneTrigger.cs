/*
 * Unity trigger and collision callbacks with empty bodies.
 */
using UnityEngine;
 
public class LaneTrigger : MonoBehaviour {

	public bool isFrontOfHorse;

	void OnTriggerEnter(Collider coll){
	}

	void OnCollisionEnter(Collision coll){
	}
}
