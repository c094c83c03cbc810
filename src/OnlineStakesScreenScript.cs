/*
 * Builds the stake selection strip. Awake shows the background and HUD, then clones the template
 * button ten times into a horizontal row numbered 1 to 10, spaced by the template's width plus 10.
 * It then destroys the template. Start places the scroll view panel above this screen's panel. The
 * static OnSelected subscription is removed in OnDestroy.
 */
using UnityEngine;
using DG.Tweening;

public class OnlineStakesScreenScript : MonoBehaviour
{
	[Header("Components")]
	public GameObject StakesButtonTemplate;
	public Transform StakeButtonContainer;
	public UIScrollView ScrollView;

	void Awake()
	{
		ScreenManager.Instance.SetBackgroundVisibility(true);
		HUDScript.Instance.ShowHUD();

		OnlineStakesButton.OnSelected += OnStakesButtonSelected;

		UIWidget widget = StakesButtonTemplate.GetComponent<UIWidget>();

		if (widget != null)
		{
			int width = widget.width;
			float spacing = 10.0f;
			float startPos = widget.transform.localPosition.x;

			for (int i = 0; i < 10; i++)
			{
				var newButton = GameObject.Instantiate(StakesButtonTemplate);
				newButton.name = "StakesButton" + (i + 1);
				newButton.transform.SetParent(StakeButtonContainer);

				// For example, with width 200 and startPos 0, button i=2 sits at 0 + 2 × 210 =
				// 420, plus the 20 offset, so at 440.
				float thisPos = startPos + i * (width + spacing);
				newButton.transform.localPosition = new Vector3(thisPos + 20f, 0, 0);

				OnlineStakesButton osb = newButton.GetComponent<OnlineStakesButton>();
				if (osb != null)
				{
					osb.Initialize(i + 1);
				}
			}
			
			// The template is destroyed only when it has a UIWidget; otherwise it stays and no
			// buttons are made.
			Destroy(StakesButtonTemplate);
		}
	}

	// Use this for initialization
	void Start()
	{
		SetPanelDepth();
	}

	private void SetPanelDepth()
	{
		UIPanel panel = gameObject.GetComponent<UIPanel>();
		if (panel == null)
		{
			return;
		}

		UIPanel scrollView = ScrollView.GetComponent<UIPanel>();
		if (scrollView == null)
		{
			return;
		}

		// Unlike the leaderboard screen, the scroll view panel here goes one depth above this
		// panel.
		scrollView.depth = panel.depth + 1;
	}

	private void OnStakesButtonSelected(OnlineStakesButton osb)
	{

	}

	void OnDestroy()
	{
		OnlineStakesButton.OnSelected -= OnStakesButtonSelected;
	}
}
