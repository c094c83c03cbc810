/*
 * Plays the intro for a major race. It fades in from black and fills the race name from a key
 * built from the viewed region and the active mission's index, plus the reward. The two labels
 * start off screen on opposite sides and slide in after 1 s. The race label's arrival scales in
 * the scrim and separator. A tap moves the in-game flow to Countdown.
 */
using DG.Tweening;
using UnityEngine;

public class MajorRaceIntroScreenScript : MonoBehaviour {

    public UISprite		TextGradientScrim;
    public UILabel			RaceLabel;
    public UILabel			RaceRewardLabel;
    public GameObject	LineSeparator;

    private void Awake() {
        // Starts at zero scale, so these stay invisible until DoRaceLabelDrift scales them up.
        LineSeparator.transform.localScale = Vector3.zero;
        TextGradientScrim.transform.localScale = Vector3.zero;
    }

    private void Start () {
        ScreenManager.Instance.SetBackgroundVisibility(false);
        CameraFade.StartAlphaFade(Color.black, true, 2.0f);

        Mission m = UserDataManager.Instance._activeMission;
        // For example, region 2 and mission index 3 give the key "t2major3_name".
        string raceName = "t" + RegionDataManager.Instance.CUR_VIEWING_REGION + "major" + m.idx + "_name";

        RaceLabel.text = iLoc.T(raceName);
        // Formats with group separators, so 12500 becomes "12,500" under a culture that uses
        // commas.
        RaceRewardLabel.text = m.reward.ToString ("#,##0");

        // Positions ±1200 put the labels off screen on each side while keeping their y.
        RaceLabel.transform.localPosition = new Vector3 ( -1200.0f, RaceLabel.transform.localPosition.y, 0.0f );
        RaceRewardLabel.transform.localPosition = new Vector3 ( 1200.0f, RaceRewardLabel.transform.localPosition.y, 0.0f );

        // Both labels wait 1 s and then move to ±20 over 0.5 s; the race label plays the whoosh as
        // it starts and, on arrival, triggers the scrim and separator.
        RaceRewardLabel.transform.DOLocalMoveX(20.0f, 0.5f).SetDelay(1.0f).OnComplete(DoRaceRewardLabelDrift).SetEase(Ease.InSine);
        RaceLabel.transform.DOLocalMoveX(-20.0f, 0.5f).SetDelay(1.0f).OnComplete(DoRaceLabelDrift).SetEase(Ease.InSine).OnStart(() => {
            if (AudioManager.instance != null)
                AudioManager.instance.PlayWhooshSound ();
        });
    }

    private void DoRaceLabelDrift () {
        TextGradientScrim.transform.DOScale(Vector3.one, 0.5f);
        LineSeparator.transform.DOScale (1.0f, 0.15f);
    }

    private void DoRaceRewardLabelDrift() {
    }


    #region BUTTON EVENTS
    public void OnTapToContinue() {
        if (AudioManager.instance != null)
            AudioManager.instance.PlayButtonSound();
        // The state change comes first, then the bugle plays and the music stops, only if an
        // AudioManager exists.
        InGameFlowManager.Instance.SetState(InGameFlowManager.FlowState.Countdown);

        if (AudioManager.instance != null) {
            AudioManager.instance.PlayBugleSound();
            AudioManager.instance.StopBackgroundMusic();
        }
    }
    #endregion
}
