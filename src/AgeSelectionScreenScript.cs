/*
 * Builds a scrollable list of ages 14 to 99, centres it on 21, and on Continue saves the centred
 * label's number as the user's age. It then moves to the horse appearance screen and assembles
 * registration parameters. Start names each cloned label by its age, and InitialCenter and
 * OnContinueClicked both rely on that name. The age is stored before the exit is scheduled, so the
 * next screen already sees it.
 */
using UnityEngine;

using System.Collections.Generic;

using LorleZa;

public class AgeSelectionScreenScript : MonoBehaviour {
	public UIGrid ScrollGrid;
	public UILabel templateThirteen;
	public GameObject ContinueButton;

	public UICenterOnChild Centerer;

	// Use this for initialization
	void Start () {
		// Each clone's name is its age because OnContinueClicked parses the centred object's name
		// back into the number.
		for (int i = 14; i < 100; ++i) {
			GameObject go = GameObject.Instantiate(templateThirteen.gameObject);	
			go.name = i.ToString();
			go.transform.parent = ScrollGrid.transform;
			go.transform.localPosition = Vector3.zero;
			go.transform.localScale = Vector3.one;
			UILabel label = go.GetComponent<UILabel>();
			label.text = i.ToString();
		}
		ScrollGrid.Reposition();
		// Centring is deferred 0.1 s so it runs after the grid has been repositioned.
		Invoke ("InitialCenter", 0.1f);
	}

	void InitialCenter() {
		// Finds the first active object in the scene named "21"; if there is none, the list stays
		// where it is.
		GameObject goToCenterOn = GameObject.Find("21");
		if (goToCenterOn != null) {
			Centerer.CenterOn(goToCenterOn.transform);
		}
	}

	// Update is called once per frame
	void Update () {

	}

	public void OnContinueClicked() {
		GameObject go = Centerer.centeredObject;
		// Defaults to 21 when nothing is centred, but if a centred object's name doesn't parse,
		// TryParse sets age to 0.
		float age = 21;
		if (go != null) {
			Logger.Debug("Centeredobject is " + go);
			bool result = float.TryParse(go.name, out age);
			if (result) {
				Logger.Debug ("User picked age of " + age.ToString ("N0"));
			}
		}

		UserDataManager.Instance.userData.age = (int)age;
		UIUtils.PunchScale(ContinueButton, Vector3.zero,0.3f, null);
		Invoke ("ExitScreen", 0.5f);
		AudioManager.instance.PlayButtonSound();
	}

	void ExitScreen() {
		ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_HORSEAPPEARANCE, ScreenTweens.TWEEN_LEFT, true);
		ReportApsalarRegistration();
	}

	public void OnTosClicked() {
		PopupButton yesButton = new PopupButton("YES", gameObject, "OpenTOS");
		ScreenManager.Instance.CreateMiniPopup(iLoc.T("popupExitToTos"), yesButton);
	}

	public void OpenTOS() {
		Application.OpenURL("http://game-studio.example/terms-of-service.html");
	}

	public void OnPrivacyClicked() {
		PopupButton yesButton = new PopupButton("YES", gameObject, "OpenPrivacy");
		ScreenManager.Instance.CreateMiniPopup(iLoc.T("popupExitToPrivacy"), yesButton);
	}

	public void OpenPrivacy() {
		Application.OpenURL("http://game-studio.example/privacy-policy.html");
	}

	void ReportApsalarRegistration() {
		Dictionary<string, object> param = new Dictionary<string, object>();
		User user = UserDataManager.Instance.userData;
		if (!string.IsNullOrEmpty(user.facebookId)) {
			param.Add("uid", user.facebookId);
			param.Add("rt", "FB");			
		} else {
			param.Add("uid", AWSManager.Instance.GetCognitoId());
			param.Add("rt", "Ingame");
		}

		if (!string.IsNullOrEmpty(user.gender)) {
			param.Add("g", user.gender);
		}
		if (!string.IsNullOrEmpty(user.email)) {
			param.Add("em", user.email);
		}
		// Age is always added, gender and email only when non-empty, and the last three keys are
		// empty strings.
		param.Add("age", user.age);
		param.Add("sem", "");
		param.Add("lat", "");
		param.Add("lon", "");

	}
}
