/*
 * Runs the pre-race intro screen. It shows the user's lane number, race title, progress text and
 * reward, plus a region flag and any silk unlock for championships. It then slides the panel up
 * and brings the start-position panel in. The start button locks after one press and moves the
 * in-game flow to the countdown 0.3 s later.
 */
using DG.Tweening;
using PhotoFinish.Storage;
using UnityEngine;

public class RaceIntroScreenScript : MonoBehaviour
{
	public GameObject RaceIntroContainer;
	public GameObject StartRaceButton;

	public UILabel RaceTitleText;
	public UILabel RaceDescriptionText;
	public UILabel RaceRewardAmt;
	public Transform StartPosContainer;
	public UILabel StartPosText;
    public UIWidget YourHorseContainer;
	public MapHeaderImage MapHeader;

	public GameObject SilkUnlock;
    public UISprite SilkUnlockFlag;
    public UILabel SilkUnlockLabel;
	
	/// <summary>
	/// Cleared on the first press, so repeated taps cannot schedule StartRace twice.
	/// </summary>
	private bool _allowInput = true;
	
	private void Awake()
	{
        YourHorseContainer.gameObject.SetActive(false);
		StartPosContainer.gameObject.SetActive(false);
		// Reads the first six controllers, and the user's lane number becomes the start-position
		// text.
		for (int i = 0; i < 6; i++) {
			HorseController controller = HorseManager.Instance.HorseControllers[i];
			if (controller != null && controller.IS_USER_HORSE) {
				StartPosText.text = controller.laneNumber.ToString();
			}
		}
	}
	
	private void SetLabelToHorse(UILabel label, int horseIdx) {
		HorseController controller = HorseManager.Instance.HorseControllers[horseIdx];
		if (controller != null) {
			label.text = controller.GetHorse().name;
			label.SetAnchor(controller.HorseTransform.gameObject);
			label.transform.position = Vector3.zero;
			label.width = 400;
			label.height = 100;
		}
	}
	
	private void Start()
	{
		ScreenManager.Instance.SetBackgroundVisibility(false);
		CameraFade.StartAlphaFade(Color.black, true, 2f); // fade down
		
		// Runs before the block below, so for a "Championship" the flag set from the viewing
		// region is then replaced by SetFlag with CUR_REGION.
		UpdateChampionsModeFlagsAndSilks();
		
		if (UserDataManager.Instance != null) {
			RaceTitleText.text = Helpers.instance.GetRaceNameFromType(UserDataManager.Instance._activeMission.type);
			
			MapHeader.SetImage(UserDataManager.Instance._activeMission.type);
			if (UserDataManager.Instance._activeMission.type == "Championship") {
				MapHeader.SetFlag(RegionDataManager.Instance.CUR_REGION);
			}

			RaceDescriptionText.text = RegionDataManager.Instance.GetFriendlyCountStringForMissionProgress(UserDataManager.Instance._activeMission.type, RegionDataManager.Instance.CUR_REGION);
			// A zero reward clears the reward line.
			RaceRewardAmt.text = iLoc.T(LocalizationKey.REWARD) + ":  " + UserDataManager.Instance._activeMission.reward.ToString("#,###");
			if (UserDataManager.Instance._activeMission.reward <= 0) {
				RaceRewardAmt.text = string.Empty;
			}
		}
		StartCoroutine(ScreenManager.Instance.CustomTransitionUpFromBottom(RaceIntroContainer));
		// The start-position panel appears 0.4 s after Start.
		Invoke("DelayedStartPosShow", 0.4f);
	}

	private void UpdateChampionsModeFlagsAndSilks() {
		SilkUnlock.SetActive(false);
		if (UserDataManager.Instance._activeMission.type == "Championship") {

			MapHeader.SetFlag(RegionDataManager.Instance.CUR_VIEWING_REGION);

			// The silk unlock shows only for the last championship of the viewed region, with that
			// region's country flag.
			if (RegionDataManager.Instance.IsLastEvent("Championship", RegionDataManager.Instance.CUR_VIEWING_REGION))
			{
				// Jockey silk reward for last region
				SilkUnlock.SetActive(true);
				SilkUnlockFlag.spriteName = TTCountry.GetSpriteNameFromCountry(TTCountry.GetCountryFromRegion(RegionDataManager.Instance.CUR_VIEWING_REGION));
				SilkUnlockLabel.text = iLoc.T(LocalizationKey.REWARD) + ": " + iLoc.T(LocalizationKey.JOCKEY_SILK);
			}
		}
	}
	
	private void DelayedStartPosShow() {
		if (gameObject != null && StartPosContainer != null) {
			// The panel is lowered 150 units before activation, then tweened back up to its
			// original height after 0.5 s, about 0.9 s after Start.
			StartPosContainer.localPosition = new Vector3(StartPosContainer.localPosition.x, StartPosContainer.localPosition.y - 150f, StartPosContainer.localPosition.z);
			StartPosContainer.gameObject.SetActive(true);
			StartPosContainer.DOLocalMoveY(StartPosContainer.localPosition.y + 150, 0.5f).SetDelay(0.5f);
		}
	}
	
	private void OnStartRaceClicked()
	{
		if (_allowInput) {
			_allowInput = false;
			AudioManager.instance.PlayButtonSound();
			UIUtils.PunchScale(StartRaceButton);
			Invoke("StartRace", 0.3f);
		}
	}
	
	private void StartRace()
	{
		// Skipped if the screen was destroyed during the 0.3 s delay.
		if (this != null) {
			InGameFlowManager.Instance.SetState(InGameFlowManager.FlowState.Countdown);
		}
	}
}
