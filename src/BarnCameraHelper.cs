/*
 * Exposes two inspector-tunable float speeds and public StartDragging and StopDragging methods
 * that other code can call.
 */
using UnityEngine;

public class BarnCameraHelper : MonoBehaviour
{
    public float rotationSpeed = 6f;
    public float lerpSpeed = 3.25f;
    
    void Awake()
    {
    }
    
    void OnDestroy()
    {
    }

    public void StartDragging()
    {
    }
    
    public void StopDragging()
    {
    }
    
    void LateUpdate()
    {
    }
}
