/*
 * Runs the in-race heads-up display: a race timer, a start-result banner, a race-length header, a
 * six-lane progress meter, a timed whip boost and a wager payout readout. Awake hides and resets
 * widgets. Start finds the user's horse, fills a lane-ordered controller array, records each
 * lane's start point and sums the route length to the finish. Update then adds up each lane's
 * travel every frame and feeds the meter fractions of that length until the finish-line event
 * clears isActive. The whip is a two-press cycle: one press opens the guide and lifts a cursor, a
 * second press or the end of the lift grades the cursor height into a boost, and a probation flag
 * blocks presses until the guide closes and resets.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class GameplayHudScript : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake, so the most recently awakened HUD is the one other code reaches.
    /// </summary>
    public static GameplayHudScript Instance;

    public UILabel TimeElapsed;
    public UILabel ProgressLabel;
    public UILabel DistanceHeader;
    public CrewRaceMeter CrewRaceTrack;

    public Transform PauseButton;

    [Header("Boost Mechanic")]
    public GameObject WhipButton;
    public UISprite WhipButtonForeground;
    public UISprite WhipButtonBackground;
    public GameObject WhipHelper;
    public GameObject BoostGuide;
    public GameObject BoostCursor;
    public UILabel BoostStatusLabel;
    public UISprite FullScaleBarBacking;

    [Header("Wager")] 
    public GameObject WagerContainer;
    public UILabel WagerAmount;
    public GameObject CashIcon;

    /// <summary>
    /// Seconds added in Update only while isActive, so it freezes once the finish line is crossed.
    /// </summary>
    private float elapsed = 0.0f;
    private GameObject horse;
    private HorseController horseController;
    private HorseController[] Boats;
    /// <summary>
    /// Route length computed once in Start and used as the divisor for every lane's progress
    /// fraction.
    /// </summary>
    private float distToFinish;
    /// <summary>
    /// These three arrays are sized 6 in Awake and indexed like Boats, slot = lane number minus
    /// one.
    /// </summary>
    private float[] _distancesTraveled;
    private Vector3[] _lastPositions;
    private float[] _distancePercentages;
    private bool _outOfStamina = false;

    /// <summary>
    /// True from the start of the cursor lift until the whip is graded.
    /// </summary>
    private bool _isWhipMoving;

    /// <summary>
    /// Cleared by the finish-line handler, which stops both the timer and the meter updates.
    /// </summary>
    private bool isActive = true;

    // Required to prevent whipping on rage quits.
    private bool _doubleSecretCantClickProbation;

    [Header("Cameras")] 
    public GameObject CameraHelper;



    void Awake() {
        Instance = this;

        BoostStatusLabel.text = string.Empty;
        // Fully transparent until a whip grade tints it.
        FullScaleBarBacking.color = new Color(1f, 1f, 1f, 0f);

        BoostGuide.SetActive(false);

        PauseButton.localScale = Vector3.zero;

        // The pause button only pops in, after a 2 s delay, when the mission type is not "Warmup
        // Race"; otherwise it stays at scale zero.
        if (UserDataManager.Instance._activeMission.type != "Warmup Race")
            PauseButton.DOScale(1f, 0.4f).SetDelay(2f);

        WagerContainer.SetActive(false);

        _distancesTraveled = new float[6];
        _lastPositions = new Vector3[6];
        _distancePercentages = new float[6];
    }

    private void HandleOnCameraSwiped() {
        Logger.Debug("Camera swipe found.");
        if (CameraHelper != null) {
            CameraHelper.SetActive(false);
        }
        // Removes itself, so one subscription handles at most one swipe.
        GameplayCameraManager.OnCameraSwiped -= HandleOnCameraSwiped;
    }

    private void OnRaceStartTextAnimateIn() {
        // Invoke looks HideText up by its name string, so renaming that method would silently stop
        // the banner from clearing.
        Invoke("HideText", 3f);

    }

    private void HideText() {
        ProgressLabel.text = string.Empty;

        if (FTUEManager.Instance != null) {
            // The whip helper shows only the first time, and the learned flag is saved so later
            // races skip it.
            if (!FTUEManager.Instance.HasLearnedWhipMechanic()) {
                WhipHelper.SetActive(true);
                FTUEManager.Instance.SetHasLearnedWhipMechanic();
            }
        }

        if (UserDataManager.Instance._activeMission.wager != null) {
            // Formats with group separators and no decimals, e.g. 12500 becomes "12,500".
            WagerAmount.text = UserDataManager.Instance._activeMission.GetWagerWinnings().ToString("#,0");
            WagerContainer.SetActive(true);
            // SetLoops(-1) keeps the cash icon pulsing indefinitely after a 1 s delay.
            CashIcon.transform.DOPunchScale(new Vector3(0.1f, 0.1f, 0.1f), 1.5f, 10)
                .SetLoops(-1)
                .SetDelay(1f);
        }
    }

    void Start() {
        BoostGuide.SetActive(false);
        WhipHelper.SetActive(false);
        CameraHelper.SetActive(false);

        if (Helpers.instance != null) {
            ProgressLabel.text = Helpers.instance.GetRaceStartResultString(Helpers.instance._raceStartResult);
        }

        
        // Quarter-mile is the default header, replaced below for FULL races.
        DistanceHeader.text = iLoc.T("raceLengthQuarterMile");

        if (UserDataManager.Instance._activeMission.length == RaceType.RaceLength.FULL) {
            DistanceHeader.text = iLoc.T("raceLengthFull");
        }

        // The banner starts off-screen at x -2000 and slides to -234 in 0.25 s; finishing that
        // slide schedules HideText.
        TTUtils.SetLocalPosX(ProgressLabel.transform, -2000f);
        ProgressLabel.gameObject.SetActive(true);
        ProgressLabel.transform.DOLocalMoveX(-234f, 0.25f).OnComplete(OnRaceStartTextAnimateIn);
        
        WhipButton.SetActive(true);

        horse = GameObject.Find("UserHorseContainer");
        horseController = horse.GetComponent<HorseController>();
        Transform[] transformsFromLaneNumber = LaneManager.Instance.GetLaneTransformsFromLaneNumber(horseController.laneNumber);

        // Gather boats and determine distance to finishline
        Boats = new HorseController[6];

        // Lane numbers 1 to 6 fill slots 0 to 5; any other lane number is ignored.
        foreach (HorseController hc in HorseManager.Instance.HorseControllers) {
            switch (hc.laneNumber) {
                case 1:
                    Boats[0] = hc;
                    break;
                case 2:
                    Boats[1] = hc;
                    break;
                case 3:
                    Boats[2] = hc;
                    break;
                case 4:
                    Boats[3] = hc;
                    break;
                case 5:
                    Boats[4] = hc;
                    break;
                case 6:
                    Boats[5] = hc;
                    break;
                default:
                    break;
            }
        }

        CrewRaceTrack.SetUserBoat(horseController.laneNumber);

        for (int i = 0; i < Boats.Length; i++) {
            // Each slot's starting reference is the first transform of its lane, not the boat's
            // own position, so Update measures travel from that point.
            Transform[] boatTransformsFromLaneNumber = LaneManager.Instance.GetLaneTransformsFromLaneNumber(Boats[i].laneNumber);
            _lastPositions[i] = boatTransformsFromLaneNumber[0].position;
        }

        // Straight-line distance from the user's horse to the finish line.
        float distToNextCheckpoint = Mathf.Abs(Vector3.Distance(FinishLine.Instance.transform.position, horse.transform.position));

        if (UserDataManager.Instance._activeMission.length == RaceType.RaceLength.FULL) {
            // For FULL races, segment lengths between consecutive lane transforms are summed while
            // i < Length - 2. With 5 transforms that covers 0-1, 1-2 and 2-3, and the straight
            // horse-to-finish distance is then added.
            for (int i = 0; i < transformsFromLaneNumber.Length - 2; i++) {
                Transform CUR_ELEM = transformsFromLaneNumber[i+1];
                Transform PREV_ELEM = transformsFromLaneNumber[i];  

                distToFinish += Mathf.Abs(Vector3.Distance(CUR_ELEM.position, PREV_ELEM.position));
            }
                
            distToFinish += distToNextCheckpoint;
        } else {
            distToFinish = distToNextCheckpoint;
        }

        // The handler unsubscribes on the first crossing.
        FinishLine.OnFinishLineCrossed += HandleOnFinishLineCrossed;
    }

    private void HandleOnFinishLineCrossed(Horse winner) {
        FinishLine.OnFinishLineCrossed -= HandleOnFinishLineCrossed;
        isActive = false;
    }

    private void StartWhipMovement() {
        _isWhipMoving = true;

        // The cursor rises linearly to local y 110 over the tutorial-supplied time; if no second
        // press comes, completion grades the whip at the top.
        BoostCursor.transform
            .DOLocalMoveY(
                110f,
                FTUEManager.Instance.GetWhipTimerPerRegion()
            )
            .SetEase(Ease.Linear)
            .OnComplete(DetermineWhipOutcome);
    }

    private void DetermineWhipOutcome() {
        // Set first so presses during the feedback animation are ignored until the guide-collapse
        // callback clears it.
        _doubleSecretCantClickProbation = true;

        if (_isWhipMoving) {
            _isWhipMoving = false;

            WhipHelper.SetActive(false);
            WhipButtonForeground.gameObject.SetActive(false);

            // Killing the lift without completing it keeps its OnComplete from grading this whip a
            // second time.
            BoostCursor.transform.DOKill();
            UIUtils.PunchScale(BoostCursor, new Vector3(0.15f, 0.15f, 0.15f), 0.3f);

            // Stamina is checked at grading time; once out, later presses only play the bad whip
            // sound.
            if (horseController._physics_cur_finish <= 0f) {
                _outOfStamina = true;
            }

            // Handle whip boost power
            float finalPosCursor = BoostCursor.transform.localPosition.y;
            // The cursor travels from -110 to 110 and the target height is 58. Bands: above 28
            // very late (0.3), 20 to 28 late (0.7), 3 to 20 good (1.05), -3 to 3 perfect (1.2),
            // -28 to -3 early (0.7), below -28 very early (0.3). Example: stopping at 80 gives 22,
            // LATE; letting the lift finish at 110 gives 52, VERY LATE.
            float distFromPerfect = finalPosCursor - 58f;

            string textToDisplay = string.Empty;
            float BOOST_MULTIPLIER = 1f;

            // Calculate boost output
            Color tintColor = Color.white;
            AudioClip whipSound = AudioManager.instance.WHIP_BAD;

            if (distFromPerfect > 28) {
                textToDisplay = "VERY LATE";
                BOOST_MULTIPLIER = 0.3f;
                tintColor = new Color(0.80f, 0.1f, 0);
                whipSound = AudioManager.instance.WHIP_VERYBAD;
            } else if (distFromPerfect > 20) {
                textToDisplay = "LATE";
                BOOST_MULTIPLIER = 0.7f;
                tintColor = new Color(0.8f, 0.8f, 0);
                whipSound = AudioManager.instance.WHIP_BAD;
            } else if (distFromPerfect > 3) {
                textToDisplay = "GOOD!";
                BOOST_MULTIPLIER = 1.05f;
                tintColor = Color.green;
                whipSound = AudioManager.instance.WHIP_GOOD;
            } else if (distFromPerfect < -28) {
                textToDisplay = "VERY EARLY";
                BOOST_MULTIPLIER = 0.3f;
                tintColor = new Color(0.80f, 0.1f, 0);
                whipSound = AudioManager.instance.WHIP_VERYBAD;
            } else if (distFromPerfect < -3) {
                textToDisplay = "EARLY";
                BOOST_MULTIPLIER = 0.7f;
                tintColor = new Color(0.8f, 0.8f, 0);
                whipSound = AudioManager.instance.WHIP_BAD;
            } else {
                textToDisplay = "PERFECT!";
                BOOST_MULTIPLIER = 1.2f;
                tintColor = Color.green;
                whipSound = AudioManager.instance.WHIP_PERFECT;
            }

            AudioManager.instance.PlayClip(whipSound);

            Logger.Debug("Active boost is " + distFromPerfect + " distfromperfect");

            horseController.UserHorseWhip(BOOST_MULTIPLIER);
            BoostStatusLabel.color = tintColor;
            // The English grade string doubles as the localization key.
            BoostStatusLabel.text = iLoc.T(textToDisplay);
            FullScaleBarBacking.color = tintColor;

            if (gameObject != null) {
                // Both coroutines fade alpha from 1 to 0 over roughly one second.
                StartCoroutine(FadeText(BoostStatusLabel));
                StartCoroutine(FadeText(FullScaleBarBacking));
            }

            // Reset boost stuff
            BoostStatusLabel.transform.DOLocalMoveY(535, 1.5f)
                .OnComplete(() => {
                    BoostStatusLabel.text = string.Empty;
                    BoostStatusLabel.transform.localPosition = new Vector3(-114f, 455f, 0f);
                });

            // After 0.55 s the guide collapses in 0.2 s; only then is the cursor reset to -110 and
            // presses re-enabled.
            BoostGuide.transform.DOScaleX(0f, 0.2f)
                .SetDelay(0.55f)
                .OnComplete(() => {
                    BoostCursor.transform.localPosition = new Vector3(0f, -110, 0f);
                    WhipButtonForeground.gameObject.SetActive(true);
                    _isWhipMoving = false;
                    _doubleSecretCantClickProbation = false;
                });
        }
    }

    public void OnWhipButtonPressed() {
        if (_doubleSecretCantClickProbation) {
            return;
        }

        // A press while the cursor is rising is the second press and grades the whip.
        if (_isWhipMoving) {
            UIUtils.PunchScale(WhipButton, new Vector3(0.05f, 0.05f, 0.05f), 0.3f);
            DetermineWhipOutcome();
        } else {
            if (!_outOfStamina) {
                BoostGuide.SetActive(true);
                AudioManager.instance.PlayButtonSound();

                // The cursor lift starts only after the guide has finished widening in 0.15 s.
                BoostGuide.transform.DOScaleX(1f, 0.15f)
                    .OnComplete(StartWhipMovement);

                UIUtils.PunchScale(WhipButton, new Vector3(0.2f, 0.2f, 0.2f), 0.2f);
            } else {
                // With no stamina left, the button foreground is hidden and the bad whip clip
                // plays instead of a boost.
                WhipButtonForeground.gameObject.SetActive(false);
                AudioManager.instance.PlayClip(AudioManager.instance.WHIP_BAD);
            }
        }
    }

    IEnumerator FadeText(UIWidget widg) {
        float alpha = 1.0f;
        Color origColor = widg.color;

        // Alpha drops by the frame's deltaTime each frame, so the fade lasts about one second; the
        // loop stops early if the HUD or widget is destroyed.
        while (alpha > 0f && gameObject != null && widg.gameObject != null) {
            origColor.a = alpha;
            widg.color = origColor;
            alpha -= Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        if (gameObject != null) {
            // Forces alpha to exactly zero, since the loop can exit with alpha slightly negative.
            origColor.a = 0f;
            widg.color = origColor;
        }
    }

    void Update() {
        if (isActive && horse != null) {
            elapsed += Time.deltaTime;

            TimeElapsed.text = UIUtils.GetRaceTimeString(elapsed);

            for (int i = 0; i < Boats.Length; i++) {
                // Adds the distance each boat moved since the last frame, so progress follows the
                // path actually travelled rather than a straight line.
                _distancesTraveled[i] += Mathf.Abs(Vector3.Distance(Boats[i].transform.position, _lastPositions[i]));
                _lastPositions[i] = Boats[i].transform.position;
                // Fraction of the route covered, e.g. 100 of 400 gives 0.25; it is not clamped
                // here.
                _distancePercentages[i] = _distancesTraveled[i] / distToFinish;
            }

            CrewRaceTrack.UpdatePositions(_distancePercentages);
        }
    }

    public float GetElapsedTime() {
        // Time stops advancing once the finish line is crossed.
        return elapsed;
    }

    public void OnPauseClicked() {
        InGameFlowManager.Instance.TogglePause();
    }

    public void OnCameraToggled(GameObject btn) {
        UIUtils.PunchScale(btn, new Vector3(), 0.3f);
        InGameCameraManager.Instance.ToggleCameras();
    }
}
