/*
 * Decides the race winner: the first horse whose collider enters this trigger while the line is
 * active and the race is unfinished wins. FinishRace marks that horse, raises the static
 * OnFinishLineCrossed event, ends all horses, records whether the user won the mission, finalizes
 * results and moves the game flow to race end. Awake stores the last-awoken line in Instance.
 */
using UnityEngine;

public class FinishLine : MonoBehaviour {

    public delegate void FinishHandler(Horse winner);
    public static event FinishHandler OnFinishLineCrossed;

    public static void RaiseFirstHorseAcrossFinishLine(Horse winner) {
        if (OnFinishLineCrossed != null) {
            OnFinishLineCrossed(winner);
        }
    }

    public static FinishLine Instance;

    bool isRaceOver = false;
    private bool isActive = true;
    public void Activate() { isActive = true; PhotoFinishLine.Instance.Activate(); }
    public void Deactivate() { isActive = false; PhotoFinishLine.Instance.Deactivate(); }

    void Awake() {
        Instance = this;
    }
    
    void OnTriggerEnter(Collider collider) {
        HorseController horse = collider.gameObject.GetComponentInParent<HorseController>();
        if (horse != null) {
            if (isActive && !isRaceOver) {
                FinishRace(horse);
            } else if(horse.IS_USER_HORSE && !isRaceOver) {
                Invoke("Activate", 3);
            }
        }
    }

    void FinishRace(HorseController winningHorseController) {

        winningHorseController.DidWinRace = true;
        // The flags are set before any callbacks, so further trigger entries during them cannot
        // finish the race twice.
        isActive = false;
        isRaceOver = true;
        bool isUserHorse = winningHorseController.IS_USER_HORSE;

        Horse winningHorse = winningHorseController.GetHorse();
        RaiseFirstHorseAcrossFinishLine(winningHorse);

        HorseManager.Instance.SetAllHorsesDone();

        if (UserDataManager.Instance != null) {
            UserDataManager.Instance._activeMission.isCompleted = isUserHorse;
        }

        HorseManager.Instance.FinalizeRaceResults(winningHorse);

        InGameFlowManager.Instance.SetState(InGameFlowManager.FlowState.RaceEnd);
    }

    public void SetRaceLength(RaceType.RaceLength length) {
        // The photo-finish line always sits 1.3 units beyond the finish line on z: at 0 and 1.3
        // for long races, and at -360 and -358.7 otherwise.
        if (length == RaceType.RaceLength.Long) {
            TTUtils.SetLocalPosZ(transform, 0);
            TTUtils.SetLocalPosZ(PhotoFinishLine.Instance.transform, 1.3f);
        } else {
            TTUtils.SetLocalPosZ(transform, -360);
            TTUtils.SetLocalPosZ(PhotoFinishLine.Instance.transform, -358.7f);
        }
    }
}
