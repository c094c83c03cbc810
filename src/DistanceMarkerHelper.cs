/*
 * Keeps a race-distance marker only when it matches the active mission's race length; with no user
 * data manager or no active mission, the marker is kept.
 */
using UnityEngine;

public class DistanceMarkerHelper : MonoBehaviour {

    public RaceType.RaceLength MyRaceLength;

    void Start() {
        if (UserDataManager.Instance != null && UserDataManager.Instance._activeMission != null && UserDataManager.Instance._activeMission.length != MyRaceLength) {
            Destroy(gameObject);
        }
        // This runs even after Destroy, whose removal takes effect at the end of the frame.
        gameObject.SetActive(true);
    }
}
