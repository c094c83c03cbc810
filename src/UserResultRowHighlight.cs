/*
 * Shows a player's race place in a row and, for places 1 to 3, awards race crowns and flies them
 * into a mystery box bar. Awake dims the crowns and reads the stored crown count, then SetData
 * awards crowns and starts a chain: slide-in, OnAnimatedIn, pulse coroutine, move coroutine, then
 * OnCrownMoveFinish per crown. _numSegments is the count the bar is redrawn from.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;

public class UserResultRowHighlight : MonoBehaviour
{
  public Transform Container;
  public GameObject OutlineGroup;
  public GameObject ResultContainer;
  public UISprite CrownOne;
  public UISprite CrownTwo;
  public UISprite CrownThree;
  public UILabel ResultLabel;

  /// <summary>
  /// Bar the crowns fly to, taken from the mystery box given to SetData.
  /// </summary>
  private SegmentBar _targetSegmentBar;
  private int _userPlace;
  /// <summary>
  /// Filled segments shown on the bar; starts at the stored crown count and rises by one as each
  /// crown lands.
  /// </summary>
  private int _numSegments;

  public UISprite PlaceBG;
  public UISprite PlaceBevel;
  public UISprite CrownBG;

  private void Awake()
  {
    // Crowns start nearly transparent; SetData raises earned ones to full alpha.
    CrownOne.alpha = 0.1f;
    CrownTwo.alpha = 0.1f;
    CrownThree.alpha = 0.1f;
    ResultLabel.text = string.Empty;
    ResultContainer.SetActive(false);

    _numSegments = UserDataManager.Instance.userData.raceCrowns;
  }

  public void SetData(int userPlace, Transform toAttach, MysteryBoxHudComponent mysteryBox)
  {
    mysteryBox.BoxRefresh();
    _targetSegmentBar = mysteryBox.MysteryBoxBar;
    _targetSegmentBar.SetActiveSegments(_numSegments, true);
    _userPlace = userPlace;

    transform.parent = toAttach;
    transform.localPosition = Vector3.zero;

    int earnedCrowns = 0;

    // Crowns are awarded only when the crown box timer is negative and the place is 1 to 3;
    // otherwise nothing is shown or added.
    if (MysteryBoxManager.Instance.GetSecondsUntilCrownBoxAvailable() < 0)
    {
      // Place 1 gives 3 crowns, 2 gives 2, 3 gives 1, lit from CrownThree upward.
      if (_userPlace <= 3)
      {
        if (_userPlace == 3)
        {
          earnedCrowns = 1;
          CrownThree.alpha = 1f;

          ResultLabel.text = iLoc.T("SHOW") + "!";
        }

        if (_userPlace == 2)
        {
          earnedCrowns = 2;
          CrownThree.alpha = 1f;
          CrownTwo.alpha = 1f;

          ResultLabel.text = iLoc.T("PLACE") + "!";
        }

        if (_userPlace == 1)
        {
          earnedCrowns = 3;
          CrownThree.alpha = 1f;
          CrownTwo.alpha = 1f;
          CrownOne.alpha = 1f;
          ResultLabel.text = iLoc.T("WIN") + "!";
        }

        ResourceManager.Instance.AddCrowns(earnedCrowns, ResourceManager.Category.RaceCrowns, string.Empty);

        Container.gameObject.SetActive(true);
        ResultContainer.SetActive(true);
        // After a 3 second delay the result slides to local x 0 over 0.2 seconds, with a whoosh at
        // start and OnAnimatedIn at the end.
        ResultContainer.transform.DOLocalMoveX(0f, 00.2f, false).SetEase(Ease.Linear).OnComplete(OnAnimatedIn).SetDelay(3f).OnStart(OnSequenceBegin);
      }
    }
  }

  /// <summary>
  /// Place background and bevel sit above BaseDepth (+16, +17), the crown background below (-6),
  /// and crowns and label one step over it (-5); unset optional sprites are skipped.
  /// </summary>
  public void SetDepth(int BaseDepth)
  {
    if(PlaceBG)
      PlaceBG.depth = BaseDepth + 16;
    if(PlaceBevel)
      PlaceBevel.depth = BaseDepth + 17;
    if(CrownBG)
      CrownBG.depth = BaseDepth - 6;

    CrownOne.depth = BaseDepth - 5;
    CrownTwo.depth = BaseDepth - 5;
    CrownThree.depth = BaseDepth - 5;
    ResultLabel.depth = BaseDepth - 5;
  }

  private void OnSequenceBegin()
  {
    AudioManager.instance.PlayWhooshSound();
  }

  private void OnAnimatedIn()
  {
    AudioManager.instance.PlayPopupOpen();
    StartCoroutine(DoCrownPulseAnimation());
  }

  /// <summary>
  /// Punches each earned crown in turn, CrownThree first, 0.3 seconds apart, then starts the move
  /// animation if the object still exists.
  /// </summary>
  private IEnumerator DoCrownPulseAnimation()
  {
    var punch = new Vector3(0.3f, 0.3f, 0.3f);

    if (_userPlace == 3)
    {
      UIUtils.PunchScale(CrownThree.gameObject, punch, 0.3f);
      yield return new WaitForSeconds(0.3f);
    }
    else if (_userPlace == 2)
    {
      if (this != null && gameObject != null)
      {
        UIUtils.PunchScale(CrownThree.gameObject, punch, 0.3f);
        yield return new WaitForSeconds(0.3f);	
      }
      
      if (this != null && gameObject != null)
      {
        UIUtils.PunchScale(CrownTwo.gameObject, punch, 0.3f);
        yield return new WaitForSeconds(0.3f);	
      }

    }
    else if (_userPlace == 1)
    {

      if (this != null && gameObject != null)
      {
        UIUtils.PunchScale(CrownThree.gameObject, punch, 0.3f);
        yield return new WaitForSeconds(0.3f);	
      }

      if (this != null && gameObject != null)
      {
        UIUtils.PunchScale(CrownTwo.gameObject, punch, 0.3f);
        yield return new WaitForSeconds(0.3f);	
      }

      if (this != null && gameObject != null)
      {
        UIUtils.PunchScale(CrownOne.gameObject, punch, 0.3f);
        yield return new WaitForSeconds(0.3f);	
      }

    }

    if (this != null && gameObject != null)
    {
      StartCoroutine(DoCrownMoveAnimation());
    }

  }

  private void PlayCrownSounds()
  {
    // 4 - place equals the crowns earned, for example place 2 gives 2.
    AudioManager.instance.PlayCrownSound(4 - _userPlace);

  }

  private IEnumerator DoCrownMoveAnimation()
  {
    if (this != null && gameObject != null)
    {
      // Crowns land in reverse order: CrownOne at 0.6 s, CrownTwo at 1.15 s, CrownThree at 1.95 s.
      if (_userPlace <= 3)
      {
        CrownThree.transform.DOMove(_targetSegmentBar.GetNextInactiveSegment().position, 0.65f).SetEase(Ease.InSine).SetDelay(1.3f).OnComplete(() => OnCrownMoveFinish(CrownThree));
        // Scaling to the current scale changes nothing visible; it works as a 0.65 second timer
        // for the crown sound.
        transform.DOScale(transform.localScale.x, 0.65f).OnComplete(PlayCrownSounds);
      }

      if (_userPlace <= 2)
      {
        if (this != null && gameObject != null)
        {
          CrownTwo.transform.DOMove(_targetSegmentBar.GetNextInactiveSegment().position, 0.55f).SetEase(Ease.InSine).SetDelay(0.6f).OnComplete(() => OnCrownMoveFinish(CrownTwo));	
        }
      }

      if (_userPlace == 1)
      {
        if (this != null && gameObject != null)
        {
          CrownOne.transform.DOMove(_targetSegmentBar.GetNextInactiveSegment().position, 0.45f).SetEase(Ease.InSine).SetDelay(0.15f).OnComplete(() => OnCrownMoveFinish(CrownOne));	
        }
      }
    }
    
    yield return null;
  }

  private void OnCrownMoveFinish(UISprite crown)
  {
    crown.gameObject.SetActive(false);
    // Clamping keeps the count within 0 and MysteryBoxManager.MAX_CROWNS even if more crowns land
    // than the bar holds.
    _numSegments = Mathf.Clamp(_numSegments + 1, 0, MysteryBoxManager.MAX_CROWNS);
    _targetSegmentBar.SetActiveSegments(_numSegments, true);
  }

  public void HideCrowns()
  {
    CrownOne.alpha = 0f;
    CrownTwo.alpha = 0f;
    CrownThree.alpha = 0f;
  }
}
