/*
 * Shows the player's boats of tiers 1 to 10 in a centring scroll list, with race stats for the one
 * in focus. Awake fills ten fixed buttons, picks a start button, clears the stats and dims every
 * button, then presses and centres the start button 0.1 s later. After that a boat comes into
 * focus either through a button's OnSelect event, which brightens it, fills the stats and asks
 * BarnHelpers to look at that tier, or through the scroll view centring on a different button,
 * which presses that button.
 */
using System.Collections.Generic;
using UnityEngine;

//horse select screen reconfigure

public class HorseSelectScreenScript : MonoBehaviour
{
    public UILabel TitleLabel;
    public AnimatedLineExpand LineDivider;

    public UILabel StartsLabel;
    public UILabel FirstsLabel;
    public UILabel SecondsLabel;
    public UILabel ThirdsLabel;
    public UILabel TotalEarningsLabel;
    public UILabel FastestSprintLabel;
    public UILabel FastestFullLabel;
    public UILabel HorseValueLabel;

    [Header("Scrollview")]
    public Transform ScrollViewParent;

    //wish this was an array or something, but hardcoded variables it is.
    public HorseSelectButtonComponent Horse1;
    public HorseSelectButtonComponent Horse2;
    public HorseSelectButtonComponent Horse3;
    public HorseSelectButtonComponent Horse4;
    public HorseSelectButtonComponent Horse5;
    public HorseSelectButtonComponent Horse6;
    public HorseSelectButtonComponent Horse7;
    public HorseSelectButtonComponent Horse8;
    public HorseSelectButtonComponent Horse9;
    public HorseSelectButtonComponent Horse10;

    public UICenterOnChild Centerer;

    /// <summary>
    /// The ten buttons in tier order, so index 0 holds tier 1.
    /// </summary>
    private List<HorseSelectButtonComponent> _horseButtons;

    /// <summary>
    /// The button currently in focus; InitializeButtons seeds it and both selection paths update
    /// it.
    /// </summary>
    private HorseSelectButtonComponent _lastComponent;

    void Awake()
    {
        _horseButtons = new List<HorseSelectButtonComponent>();
        _horseButtons.Add(Horse1);
        _horseButtons.Add(Horse2);
        _horseButtons.Add(Horse3);
        _horseButtons.Add(Horse4);
        _horseButtons.Add(Horse5);
        _horseButtons.Add(Horse6);        
        _horseButtons.Add(Horse7);        
        _horseButtons.Add(Horse8);        
        _horseButtons.Add(Horse9);        
        _horseButtons.Add(Horse10);

        InitializeButtons();
        
        UpdateUIForHorse(null);

        foreach (HorseSelectButtonComponent other in _horseButtons)
        {
            other.SetAlphaLow();
        }

        HorseSelectButtonComponent.OnSelect += HorseSelectButtonComponent_OnSelect;
        Centerer.onCenter += HandleOnCenterCallback;

        // Centring waits 0.1 s through Invoke, which finds InitialCenter by its name.
        Invoke("InitialCenter", 0.1f);
    }

    /// <summary>
    /// Scroll centring on an object other than the current one presses that object's button, if it
    /// has one; centring on the same object again does nothing.
    /// </summary>
    private void HandleOnCenterCallback(GameObject centeredObject)
    {
        if (_lastComponent.gameObject != centeredObject)
        {
            HorseSelectButtonComponent comp = centeredObject.GetComponent<HorseSelectButtonComponent>();
            if (comp != null)
            {
                _lastComponent = comp;
                _lastComponent.OnPressed();
            }
        }
    }

    /// <summary>
    /// Tier n goes to button n. _lastComponent starts at Horse1, and InitButton moves it to each
    /// later button whose horse's attr1 is not exactly 100, so it ends on the last such tier; for
    /// example, if only tiers 1 to 4 differ from 100, the list opens on Horse4.
    /// </summary>
    private void InitializeButtons()
    {
        _lastComponent = Horse1;
        InitButton(Horse1, UserHorseManager.GetHorseByTier(1), 1);
        InitButton(Horse2, UserHorseManager.GetHorseByTier(2), 2);
        InitButton(Horse3, UserHorseManager.GetHorseByTier(3), 3);
        InitButton(Horse4, UserHorseManager.GetHorseByTier(4), 4);
        InitButton(Horse5, UserHorseManager.GetHorseByTier(5), 5);
        InitButton(Horse6, UserHorseManager.GetHorseByTier(6), 6);
        InitButton(Horse7, UserHorseManager.GetHorseByTier(7), 7);
        InitButton(Horse8, UserHorseManager.GetHorseByTier(8), 8);
        InitButton(Horse9, UserHorseManager.GetHorseByTier(9), 9);
        InitButton(Horse10, UserHorseManager.GetHorseByTier(10), 10);
    }

    private void InitButton(HorseSelectButtonComponent inComp, Horse h, int tier)
    {
        inComp.Init(h, tier);

        // Every tier must return a horse, since attr1 is read with no null check.
        if (h.attr1 == 100f)
        {


        }
        else
        {
            _lastComponent = inComp;
        }
    }

    void InitialCenter()
    {
        _lastComponent.OnPressed();
        Centerer.CenterOn(_lastComponent.transform);
    }

    /// <summary>
    /// Every button is dimmed and only the chosen one brightened, so exactly one shows at full
    /// alpha.
    /// </summary>
    void HorseSelectButtonComponent_OnSelect(HorseSelectButtonComponent component, Horse horse)
    {
        foreach (HorseSelectButtonComponent other in _horseButtons)
        {
            other.SetAlphaLow();
        }

        component.SetAlphaHigh();

        UpdateUIForHorse(horse);

        _lastComponent = component;
    }

    void OnDestroy()
    {
        HorseSelectButtonComponent.OnSelect -= HorseSelectButtonComponent_OnSelect;
        Centerer.onCenter -= HandleOnCenterCallback;
    }
	
	/// <summary>
	/// Stats show only for a horse with at least one start; a null or unraced horse blanks every
	/// label, though any non-null horse still turns the camera to its tier.
	/// </summary>
	void UpdateUIForHorse(Horse h)
	{
        if (h != null && h.stats.starts > 0)
        {
            int majorEventRaceTypeIndex = RegionDataManager.Instance.GetCurRaceTypeIndexForRegion("Major Event", h.tier);

            string titleString = string.Empty;

            // A title appears only when the major event race type index is above 2, and the key
            // uses the index minus 1; for example region 2 and index 4 give "t2major3_name",
            // followed by the localized champion word.
            if(majorEventRaceTypeIndex > 2)
            {
                string keyString = "t"+ RegionDataManager.Instance.CUR_VIEWING_REGION + "major" + (majorEventRaceTypeIndex-1) + "_name";
                titleString = (iLoc.T(keyString).ToUpper() + " " + iLoc.T(LocalizationKey.Champion).ToUpper());
            }
            
            TitleLabel.text = titleString;

            //set the labels text.
            StartsLabel.text = "Starts: " + h.stats.starts;
            FirstsLabel.text = "1st: " + h.stats.firsts;
            SecondsLabel.text = "2nd: " + h.stats.seconds;
            ThirdsLabel.text = "3rd: " + h.stats.thirds;

            // "C0" formats whole currency units in the current culture.
            TotalEarningsLabel.text = "Total Winnings: " + h.stats.totalEarnings.ToString("C0");
            
            HorseValueLabel.text = "Overall Value: " + h.GetHorseValue().ToString("C0");

            //if the time is still not set properly, write TBD to the time label.
            if (h.stats.fastestSprint < 900f)
            {
                FastestSprintLabel.text = "Fastest Sprint: " + h.stats.fastestSprint.ToString("F");
            }
            else
            {
                FastestSprintLabel.text = "Fastest Sprint: TBD";
            }

            if (h.stats.fastestFull < 900f)
            {
                FastestFullLabel.text = "Fastest Full Race: " + h.stats.fastestFull.ToString("F");
            }
            else
            {
                FastestFullLabel.text = "Fastest Full Race: TBD";
            }
        }
        else
        {

            //hide all fields.
            TitleLabel.text = string.Empty;
            StartsLabel.text = string.Empty;
            FirstsLabel.text = string.Empty;
            SecondsLabel.text = string.Empty;
            ThirdsLabel.text = string.Empty;
            TotalEarningsLabel.text = string.Empty;
            FastestSprintLabel.text = string.Empty;
            FastestFullLabel.text = string.Empty;
            HorseValueLabel.text = string.Empty;
        }

        if (h != null)
        {
            BarnHelpers.Instance.LookAtHorseOfTier(h.tier, false);
        }
	}
}
