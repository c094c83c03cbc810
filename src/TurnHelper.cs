/*
 * Flags a trigger collider as a turn start or final turn; trigger entries do nothing.
 */
using UnityEngine;

public class TurnHelper : MonoBehaviour {

    public bool isTurnStart;
    public bool isFinalTurn;

    void OnTriggerEnter (Collider col)
    {
        
    }
}
