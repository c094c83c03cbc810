/*
 * Runs a timed three-tap start mechanic before a race. The first tap starts a coroutine that
 * reveals three rotating blips in turn, and each later tap is judged by how far the current blip's
 * rotation is from its target, adding that distance to a running error. OnBoostTap is the shared
 * entry for button taps and tween completions, and _curMechanicStage picks which blip a tap
 * judges. Once the mechanic ends, OnMechanicDone grades the total error, scales the user horse's
 * acceleration and switches the flow to the race. First-time players get a tutorial path that
 * holds the first blip until a correct tap marks the mechanic as learned.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class CountdownScreenScript : MonoBehaviour
{
  public UILabel CountdownLabel;
  public UILabel ButtonLabel;
  public GameObject BoostMechanic;

  public GameObject BlipOne;
  public GameObject BlipOneHelper;
  public GameObject BlipTwo;
  public GameObject BlipTwoHelper;
  public GameObject BlipThree;
  public GameObject BlipThreeHelper;

  public GameObject BoostButton;

  [Header("Tutorial")]
  public GameObject TutorialContainer;
  public GameObject TutorialLabelContainer;
  public UILabel TutorialLabel;
  public GameObject TutorialScrim;

  /// <summary>
  /// Gates OnBoostTap so taps are ignored while the tutorial holds the first blip.
  /// </summary>
  private bool _canClick = true;
  /// <summary>
  /// Defaults to true, so the tutorial path is skipped when FTUEManager.Instance is null.
  /// </summary>
  private bool _hasLearnedStartMechanic = true;

  /// <summary>
  /// Guards OnMechanicDone, which can be reached from both a tap and the third blip's tween, so the
  /// acceleration change is applied only once.
  /// </summary>
  private bool _isMechanicComplete;
  /// <summary>
  /// 0 means waiting for the first tap, 1 to 3 name the blip the next tap is judged against, and 4
  /// means done.
  /// </summary>
  private int _curMechanicStage;

  /// <summary>
  /// Sum of GetRotationDiff values from successful taps; it is never reset, so it relies on a fresh
  /// component each race.
  /// </summary>
  private float _error;

  void Start ()
  {
    InitMechanic ();
  }

  void InitMechanic ()
  {
    if (FTUEManager.Instance != null) {
      _hasLearnedStartMechanic = FTUEManager.Instance.HasLearnedStartMechanic();
      if (!_hasLearnedStartMechanic) {
        TutorialContainer.SetActive (true);
        TutorialLabelContainer.SetActive (true);
        TutorialLabel.text = iLoc.T ("Tutorial_TapToStart");
      } else {
        TutorialContainer.SetActive (false);
      }
    }

    _isMechanicComplete = false;
    _curMechanicStage = 0;
    CountdownLabel.text = string.Empty;

    BlipOne.SetActive (false);
    // Each blip starts at 180 degrees; a rotation back to 0 degrees is the target a tap is
    // measured against.
    BlipOne.transform.localRotation = Quaternion.Euler (new Vector3(0f, 0f, 180f));
    BlipOneHelper.SetActive (false);
    BlipTwo.SetActive (false);
    BlipTwo.transform.localRotation = Quaternion.Euler (new Vector3(0f, 0f, 180f));
    BlipTwoHelper.SetActive (false);
    BlipThree.SetActive (false);
    BlipThree.transform.localRotation = Quaternion.Euler (new Vector3(0f, 0f, 180f));
    BlipThreeHelper.SetActive (false);

    // Slides the tap panel in from the right over 0.3 seconds.
    BoostMechanic.transform.localPosition = new Vector3 (400f, 135f, 0f);
    BoostMechanic.SetActive (true);
    BoostMechanic.transform.DOLocalMove (new Vector3 (-135f, 135f, 0f), 0.3f);

    // A warmup race fires the first tap itself, so the blips start without the player pressing the
    // button.
    if (UserDataManager.Instance._activeMission.type == "Warmup Race") {
      OnBoostTap ();
      ButtonLabel.text = iLoc.T ("Tutorial_Tap");
    } else {
      ButtonLabel.text = iLoc.T ("Tutorial_TapStart");
    }
  }

  IEnumerator DoCountdown (float initialDelay)
  {
    yield return new WaitForSeconds (initialDelay);
    int secs = 3;

    while (secs > 0) {
      CountdownLabel.text = iLoc.T (secs.ToString());
      UIUtils.PunchScale (CountdownLabel.gameObject);
      if (AudioManager.instance != null)
      {
        AudioManager.instance.PlayCountdownSound();
      }
      yield return new WaitForSeconds (1f);
      secs--;
    }
  }

  /// <summary>
  /// Reveals the blips one second apart. Each tween rotates 190 degrees linearly over one second,
  /// so the blip passes its 0-degree target at about 0.95 seconds and ends 10 degrees past it.
  /// </summary>
  IEnumerator DoStartMechanic ()
  {
    TTUtils.SetTimeScale(0.8f);

    float timeBetweenMechanic = 1f;
    float timeBetween2ndPhase = 1f;

    yield return new WaitForSeconds (0.5f);

    ButtonLabel.text = iLoc.T ("Tutorial_Tap");
    BlipOne.SetActive (true);
    BlipOneHelper.SetActive (true);
    _curMechanicStage = 1;

    if (_hasLearnedStartMechanic) {
      _canClick = true;
      // If the player never taps, completion calls OnBoostTap at -10 degrees, which still passes
      // the 0.35 limit and adds about 0.087 error.
      BlipOne.transform.DOLocalRotate (new Vector3(0f, 0f, -190f), timeBetweenMechanic, RotateMode.LocalAxisAdd)
        .SetEase(Ease.Linear)
        .OnComplete(OnBoostTap)
        .SetId("bliptween1");
    } else {
      _canClick = false;
      // Rotating exactly 180 degrees stops the blip on its target, then DoTutorialOne enables
      // tapping so the player can learn the timing.
      BlipOne.transform.DOLocalRotate (new Vector3(0f, 0f, -180f), timeBetweenMechanic, RotateMode.LocalAxisAdd)
        .SetEase(Ease.Linear)
        .OnComplete(DoTutorialOne)
        .SetId("bliptween1");

      TutorialLabel.text = iLoc.T ("Tutorial_TapAgain");

      // Polls until OnBoostTap records a correct first tap.
      while (!_hasLearnedStartMechanic) {
        yield return new WaitForSeconds (0.1f);
      }

      TutorialLabel.text = iLoc.T ("tutPhaseThreeTitle");
      UIUtils.PunchScale (TutorialLabel.gameObject);

      yield return new WaitForSeconds (1f);
      TutorialLabel.text = iLoc.T ("Tutorial_TwoTimes");
      UIUtils.PunchScale (TutorialLabel.gameObject);
      // A shorter gap here makes up for the extra seconds spent on the tutorial messages.
      timeBetween2ndPhase = 0.1f;
    }


    yield return new WaitForSeconds (timeBetween2ndPhase);

    BlipTwo.SetActive (true);
    BlipTwoHelper.SetActive (true);
    _canClick = true;
    BlipTwo.transform.DOLocalRotate (new Vector3 (0f, 0f, -190f), timeBetweenMechanic, RotateMode.LocalAxisAdd)
                .SetEase (Ease.Linear)
                .OnComplete(OnBoostTap)
                .SetId ("bliptween2");

    yield return new WaitForSeconds (timeBetweenMechanic);

    TutorialLabel.text = iLoc.T ("Tutorial_OnceMore");
    BlipThree.SetActive (true);
    BlipThreeHelper.SetActive (true);
    _canClick = true;
    // The last blip completes into OnMechanicDone directly, so a missed third tap ends the
    // mechanic without adding to the error.
    BlipThree.transform.DOLocalRotate (new Vector3 (0f, 0f, -190f), timeBetweenMechanic, RotateMode.LocalAxisAdd)
                .SetEase (Ease.Linear)
                .OnComplete(OnMechanicDone)
                .SetId ("bliptween3");
  }

  private void StartRace ()
  {
    CountdownLabel.text = iLoc.T ("GO!");
    if (InGameFlowManager.Instance != null) {
      InGameFlowManager.Instance.SetState (InGameFlowManager.FlowState.Race);
    }
  }

  private void OnMechanicDone ()
  {
    // Skips if the object was disabled or destroyed before a tween callback, or if the mechanic
    // was already finished.
    if (gameObject != null && gameObject.activeSelf && this != null && !_isMechanicComplete) {
      TutorialContainer.SetActive (false);
      TTUtils.SetTimeScale (1.2f);
      _isMechanicComplete = true;

      var userHorseContainer = GameObject.Find ("UserHorseContainer");
      if (userHorseContainer != null) {
        var hc = userHorseContainer.GetComponent<HorseController>();
        if (Helpers.instance != null && hc != null) {
          Logger.Debug ("<color=green>TOTAL ERROR: " + _error.ToString ("N4") + "</color>");
          // Error is the sum of up to three per-blip diffs. For example, three taps of 0.03 each
          // total 0.09, which lands in GOOD and multiplies acceleration by 0.99.
          if (_error > 0.12f) {
				Helpers.instance._raceStartResult = Helpers.RaceStartResult.OKAY;
            hc._physics_acceleration *= 0.94f;
          } else if (_error > 0.06f) {
				Helpers.instance._raceStartResult = Helpers.RaceStartResult.GOOD;
            hc._physics_acceleration *= 0.99f;
          } else if (_error > 0.02f) {
				Helpers.instance._raceStartResult = Helpers.RaceStartResult.GREAT;
            hc._physics_acceleration *= 1.03f;
          } else {
				Helpers.instance._raceStartResult = Helpers.RaceStartResult.PERFECT;
            hc._physics_acceleration *= 1.10f;
          }

          // This bonus compounds with the grade multiplier, so PERFECT with the item gives 1.10 ×
          // 1.25 = 1.375.
          if (UserDataManager.Instance != null && UserDataManager.Instance.IsPumpkinHeadEquipped())
          {
            hc._physics_acceleration *= 1.25f;
          }
        }
      }
      StartRace ();
    }
  }

  public void DoTutorialOne ()
  {
    TutorialLabel.text = iLoc.T ("Tutorial_TapItNow");
    _canClick = true;
  }

  public void OnBoostTap ()
  {
    if (!_isMechanicComplete && _canClick) {
      // Killing any running punch and resetting the scale first keeps overlapping punches from
      // drifting the button's size.
      BoostButton.transform.DOKill();
      BoostButton.transform.localScale = Vector3.one;
      UIUtils.PunchScale (BoostButton, new Vector3(0.1f, 0.1f, 0.1f));
      AudioManager.instance.PlayButtonSound();
      switch (_curMechanicStage) {
      case 0:
        {
          StartCoroutine (DoStartMechanic());
          // Advances to stage 1 right away, so a second tap during the coroutine's 0.5-second
          // delay is judged against the still-hidden first blip.
          _curMechanicStage++;
          if (_hasLearnedStartMechanic) {
            CountdownLabel.text = iLoc.T ("READY");
            StartCoroutine (DoCountdown (1.25f));
          }
        }
        break;
      case 1:
        {
          // A tap outside the window does not advance the stage, so the player can tap again on
          // the same blip.
          if (GetRotationDiff (BlipOne) < 0.35f) {
            _curMechanicStage++;
            _error += GetRotationDiff (BlipOne);
            BlipOne.transform.DOKill ();
            if (!_hasLearnedStartMechanic) {
              _hasLearnedStartMechanic = true;
              if (FTUEManager.Instance != null) {
                FTUEManager.Instance.SetHasLearnedStartMechanic ();
              }
            }
          }
        }
        break;
      case 2:
        {
          if (GetRotationDiff (BlipTwo) < 0.35f) {
            _curMechanicStage++;
            _error += GetRotationDiff (BlipTwo);
            BlipTwo.transform.DOKill ();
          }
        }
        break;
      case 3:
        {
          if (GetRotationDiff (BlipThree) < 0.35f) {
            _curMechanicStage++;
            _error += GetRotationDiff (BlipThree);
            BlipThree.transform.DOKill ();
            OnMechanicDone();
          }
        }
        break;
      }
    }
  }

  private float GetRotationDiff (GameObject blip)
  {
    // Reads the quaternion's z component, which is sin(angle/2) for a rotation about z. At 180
    // degrees it is 1, and at 10 degrees off target it is about 0.087. The 0.35 limit accepts
    // roughly ±41 degrees, and the 0.02 PERFECT bound allows about 2.3 degrees in total.
    float t = blip.transform.localRotation.z;
    // Snaps values under 0.01, about 1.1 degrees, to zero so a near-exact tap counts as perfect.
    if (Mathf.Abs(t) < 0.01f) {
      t = 0f;
    }
    return Mathf.Abs(t);
  }
}
