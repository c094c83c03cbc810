using UnityEngine;
using DG.Tweening;

/// <summary>
/// This is used for the broadcast camera.  It moves to the middle of the track shortly after start.
/// </summary>
public class BroadcastCameraLookTarget : MonoBehaviour {
    public HorseController UserHorseController;
    
    void Start()
    {
        Invoke("MoveToCenterOfTrack", 1f);
    }
    
    void Update()
    {
    }
    
    void MoveToCenterOfTrack()
    {
        transform.DOMoveX(-261, 0.3f);
    }
}
