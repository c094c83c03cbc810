/*
 * Lets the player edit the active horse's boat: names on a name-and-info tab, and hull, trim, oar
 * and jersey looks picked from swatch grids. Awake loads the four appearance lists and builds a
 * fixed pool of swatch buttons; Start fills the labels through ScreenInit and opens the first tab.
 * Each tab tap slides the details pane off, refills it for that tab when the slide ends, and
 * slides it back. A swatch tap writes colour and texture both to the 3D boat through
 * BoatAppearanceHelper and to the horse object, and Continue validates and stores the names before
 * opening the share screen.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

public class HorseAppearanceScreenScript : MonoBehaviour
{
    
    public UILabel HorseNameLabel;
    public UILabel JockeyNameLabel;
    public UILabel NickNameLabel;
    
    /// <summary>
    /// Previews inside the jersey colour button; SetTeamColorContainerToButtonColor copies a picked
    /// jersey's two colours into them, and a country pick makes the secondary one transparent.
    /// </summary>
    public ColorWrapper PrimaryColorSprite; //16px_square
    public ColorWrapper SecondaryColorSprite; //16px_square

    /// <summary>
    /// Preview in the horse colour button, tinted with a picked colour or switched to a premium
    /// texture's sprite.
    /// </summary>
    public ColorWrapper HorseColorSprite;

    public GameObject ContinueButton;

    public GameObject TeamColorContainer;
    public GameObject HorseColorContainer;

    public GameObject HorseColorButton;
    public GameObject TeamColorButton;

    public UILabel HorseColorLabel;

    /// <summary>
    /// Backdrop shown with either colour picker; OnNoColorTap closes both pickers and the backdrop
    /// together.
    /// </summary>
    public GameObject TeamColorScrim;

    public GameObject RightSideContainer;

    public GameObject JockeyColor_BlackYellow;
    public GameObject JockeyColor_BlueYellow;
    public GameObject JockeyColor_GreenRed;
    public GameObject JockeyColor_OrangeWhite;
    public GameObject JockeyColor_PurpleWhite;
    public GameObject JockeyColor_RedWhite;
    public GameObject JockeyColor_SkyblueGreen;
    public GameObject JockeyColor_PinkWhite;

    public GameObject HorseColor_Black;
    public GameObject HorseColor_Brown;
    public GameObject HorseColor_BrownLight;
    public GameObject HorseColor_Gray;


    public GameObject DetailsPane;
    public UILabel DetailsPaneTitle;
    public UILabel DetailsPaneTierLabel;
    /// <summary>
    /// Resting local x of DetailsPane, read once in Start; the tab slides move the pane 800 units
    /// left of it and back again.
    /// </summary>
    private float _detailsPaneX;
    public GameObject DetailsPaneInfo;
    public GameObject DetailsPaneThumbnailGrid;

    [Header("swatch buttons")]
    public GameObject SwatchButtonPrefab;
    public GameObject SwatchButtonMount;
    /// <summary>
    /// Fixed pool of _maxSwatches buttons made in Awake and reused by every tab, so a tab switch
    /// only toggles and refills them.
    /// </summary>
    private List<SwatchButton> Swatches;

    public UIScrollView ScrollView;
        
    [Header("Tab Buttons")]
    public TabButton NameAndInfoButton;
    public TabButton HullButton;
    public TabButton TrimButton;
    public TabButton OarsButton;
    public TabButton JerseyButton;
    public GameObject TabButtonHighight;

    public HorseAppearanceIcon BoatIcon;
    
    private BoatAppearanceHelper _boatHelper;

    /// <summary>
    /// Colour and texture of the part whose tab is open, copied from the horse when the tab is
    /// picked; PopulateSwatches marks the swatch matching them.
    /// </summary>
    private Color _currentlySelectedColor;
    private string _currentlySelectedTexture;	

    private enum _selectedTabTypeEnum
    {
        NAME_AND_INFO,
        HULL,
        TRIM,
        OARS,
        JERSEY
    }
    private _selectedTabTypeEnum _selectedTabType;

    /// <summary>
    /// Appearance options per boat part, loaded once in Awake; PopulateSwatches points
    /// _currentSwatchList at one of them.
    /// </summary>
    private List<BoatAppearanceData> HullAppearances;
    private List<BoatAppearanceData> TrimAppearances;
    private List<BoatAppearanceData> OarAppearances;
    private List<BoatAppearanceData> JerseyAppearances;

    private List<BoatAppearanceData> _currentSwatchList;
    /// <summary>
    /// Each category list may hold at most this many entries, because PopulateSwatches gives each
    /// entry its own pooled button by index.
    /// </summary>
    private int _maxSwatches = 50;

    /// <summary>
    /// The active horse, edited in place: swatch picks and SaveData write straight into it.
    /// </summary>
    private Horse _appearanceHorse;

    private void Awake()
    {
        // Static events shared by every button of that type; OnDestroy removes these same
        // handlers.
        SwatchButton.OnSwatchSelected += SwatchButton_OnSwatchSelected;

        Swatches = new List<SwatchButton>();

        CountryColorSelector.OnSelected += OnCountryIconPressed;
        LockedHorseTextureButton.OnSelected += OnPremiumHorseColorSelect;

        BarnHelpers.Instance.EnableMainCamera();

        HullAppearances = BoatAppearanceDataManager.Instance.GetBoatAppearanceDataByCategory(BoatAppearanceCategory.Hull);
        TrimAppearances = BoatAppearanceDataManager.Instance.GetBoatAppearanceDataByCategory(BoatAppearanceCategory.Trim);
        OarAppearances = BoatAppearanceDataManager.Instance.GetBoatAppearanceDataByCategory(BoatAppearanceCategory.Oars);
        JerseyAppearances = BoatAppearanceDataManager.Instance.GetBoatAppearanceDataByCategory(BoatAppearanceCategory.Jersey);

        _currentSwatchList = new List<BoatAppearanceData>();

        // Builds the pool: i holds the limit and c counts up, so 50 copies are made, parented
        // under the mount with their scale set to one, and left inactive until a tab fills them.
        for (int i = _maxSwatches, c = 0; c < i; c++ )
        {
            GameObject n = GameObject.Instantiate(SwatchButtonPrefab);
            n.transform.parent = SwatchButtonMount.transform;
            n.transform.localScale = Vector3.one;
            
            Swatches.Add(n.GetComponent<SwatchButton>());

            n.SetActive(false);
        }
        SwatchButtonPrefab.SetActive(false);

        _appearanceHorse = UserHorseManager.GetActiveHorse();
    }

    /// <summary>
    /// Name text last pushed to the boat model, and the time since the last check; Update compares
    /// the label about every quarter second rather than every frame.
    /// </summary>
    private string _boatText = String.Empty;
    private float _elapsed;
    void Update()
    {
        _elapsed += Time.deltaTime;
        if(_elapsed > 0.25f)
        {
            _elapsed = 0f;
            // Only a changed name is sent to _boatHelper, which ScreenInit sets during Start,
            // before the first Update runs.
            if(_boatText != HorseNameLabel.text)
            {
                _boatText = HorseNameLabel.text;
                _boatHelper.SetText(_boatText);
            }
        }
    }

    /// <summary>
    /// Handler for any swatch tap. All pooled buttons are cleared first; then the branch matching
    /// the swatch's category recolours that part of the 3D boat and stores the same colour and
    /// texture on the horse, and the small BoatIcon is redrawn from the horse.
    /// </summary>
    private void SwatchButton_OnSwatchSelected(BoatAppearanceData boat)
    {

        foreach(SwatchButton b in Swatches)
        {
            b.Deselect();
        }

        if(boat.category == BoatAppearanceCategory.Hull)
        {
            _boatHelper.SetHull(boat.GetRGBColor(), boat.textureName);

            _appearanceHorse.shellcolor = boat.GetRGBColor();
            _appearanceHorse.shelltexture = boat.textureName;
        }
        
        if(boat.category == BoatAppearanceCategory.Trim)
        {
            _boatHelper.SetTrim(boat.GetRGBColor(), boat.textureName);

            _appearanceHorse.trimcolor = boat.GetRGBColor();
            _appearanceHorse.trimtexture = boat.textureName;
        }

        if(boat.category == BoatAppearanceCategory.Oars)
        {
            _boatHelper.SetOars(boat.GetRGBColor(), boat.textureName);

            _appearanceHorse.oarcolor = boat.GetRGBColor();
            _appearanceHorse.oartexture = boat.textureName;
        }

        if(boat.category == BoatAppearanceCategory.Jersey)
        {
            _boatHelper.SetJersey(boat.GetRGBColor(), boat.textureName);

            _appearanceHorse.teamcolor = boat.GetRGBColor();
            _appearanceHorse.teamtexture = boat.textureName;
        }

        BoatIcon.SetHorseIcon(_appearanceHorse);
    }

    /// <summary>
    /// Refills the pooled buttons for a part tab. For NAME_AND_INFO the switch matches no case, so
    /// _currentSwatchList keeps whatever list it held before.
    /// </summary>
    void PopulateSwatches(_selectedTabTypeEnum type)
    {
        //turn off all swatch buttons;
        foreach(SwatchButton swatch in Swatches)
        {
            swatch.Deselect();
            swatch.gameObject.SetActive(false);
        }

        //determine which set to populate
        switch(type)
        {
            case _selectedTabTypeEnum.HULL:
                _currentSwatchList = HullAppearances;
                Debug.Log(HullAppearances);
            break;

            case _selectedTabTypeEnum.TRIM:
                _currentSwatchList = TrimAppearances;
            break;

            case _selectedTabTypeEnum.OARS:
                _currentSwatchList = OarAppearances;
            break;

            case _selectedTabTypeEnum.JERSEY:
                _currentSwatchList = JerseyAppearances;
            break;
        }

        //set up the swatches using that data
        for (int i = 0; i < _currentSwatchList.Count; i++ )
        {
            Swatches[i].gameObject.SetActive(true);

			// An empty sprite name becomes "NONE" and an empty colour string leaves the default
			// Color with all components zero, so every button still gets data.
			string spriteString = "NONE";
			if(!String.IsNullOrEmpty(_currentSwatchList[i].spriteName))
			{
				spriteString = _currentSwatchList[i].spriteName;
			}	
			
			Color colorColor = new Color();
			if(!String.IsNullOrEmpty(_currentSwatchList[i].colorRGB))
			{
				colorColor = _currentSwatchList[i].GetRGBColor();
			}
			Swatches[i].SetData(_currentSwatchList[i], spriteString, colorColor);
			
			// A swatch is marked when its sprite equals the part's texture, or when the texture is
			// that sprite with a "Team_" prefix; for example a swatch sprite "S" matches a texture
			// of "S" or "Team_S".
			if((_currentlySelectedTexture == spriteString)|| 	//regular stuff
			  (_currentlySelectedTexture == "Team_" + spriteString) )   //checkerd flag stuff
			{
				Swatches[i].Select();
			}
            else if((_currentlySelectedTexture == "Shell_Plain")||  //plain stuff
			  (_currentlySelectedTexture == "Trim_Plain")||
			  (_currentlySelectedTexture == "Oars_Plain")||
			  (_currentlySelectedTexture == "Team_Plain")||
			  (_currentlySelectedTexture == String.Empty) )  
			{
				// When the part's texture is a plain one or empty, the swatch is marked by colour
				// instead, so a plain part still shows which colour it came from.
				if(_currentlySelectedColor == colorColor) //but if you're color plain, look to see if it matches a not plain color
				{
					Swatches[i].Select();
				}
			}
		}

        // The scroll reset runs 0.1 s later through Invoke, which looks the method up by name, so
        // this string must stay in step with ResetScrollViewToTop.
        Invoke("ResetScrollViewToTop", 0.1f);
    }

    void ResetScrollViewToTop()
    {
        ScrollView.SetDragAmount(0f, 0f, false);
    }

    /// <summary>
    /// Order matters: ScreenInit sets _boatHelper and the labels, the pane's resting x is read
    /// before the first tab call starts a slide from it, and OnNameAndInfoButtonSelected then
    /// slides the pane out and back with the info page.
    /// </summary>
    private void Start()
    {
        RightSideContainer.SetActive(false);

        ScreenInit();

        DetailsPaneInfo.SetActive(false);
        DetailsPaneThumbnailGrid.SetActive(false);

        _detailsPaneX = DetailsPane.transform.localPosition.x;

        OnNameAndInfoButtonSelected();

        BoatIcon.SetHorseIcon(_appearanceHorse);
    }

    void ScreenInit()
    {
        // The boat model is the BoatAppearanceHelper under the first front-end horse; every part
        // change and name update goes through it.
        _boatHelper = BarnHelpers.Instance.FrontEndHorses[0].GetComponentInChildren<BoatAppearanceHelper>();
        
        ScreenManager.Instance.SetBackgroundVisibility(false);
        
        HorseNameLabel.text = _appearanceHorse.name;
        JockeyNameLabel.text = _appearanceHorse.jockeyname;

        string nameString = UserDataManager.Instance.userData.nickName;
        if(String.IsNullOrEmpty(nameString))
        {           
            nameString = UIUtils.GenerateGuestUsername(); //never allow null names, new or old data
        }
        NickNameLabel.text = nameString;


        //Details / Stats page stuff
        DetailsPaneTitle.text = _appearanceHorse.name;

        // Reads as the localized tier word, the tier number and the breed in capitals; for example
        // tier 3 and breed "sprinter" give "Tier 3 SPRINTER" with an English tier word.
        DetailsPaneTierLabel.text = iLoc.T(LocalizationKey.Tier) + " " + _appearanceHorse.tier + " " + _appearanceHorse.breed.ToUpper();

        GameObject jockeyButton = GetJockeyButtonFromColor();
        string countryIcon = String.Empty;
        if(jockeyButton != null)
        {
            SetTeamColorContainerToButtonColor(jockeyButton);
        }
        else if(countryIcon != String.Empty)
        {
            SetTeamColorContainerToCountrySprite(countryIcon);
        }

        // Horse colour editing is offered only when FTUEManager allows it; otherwise its button
        // and label are hidden.
        if(FTUEManager.Instance.IsHorseEditingAllowed())
        {
            HorseColorButton.SetActive(true);
            HorseColorLabel.gameObject.SetActive(true);
            GameObject horseButton = GetHorseButtonFromColor();
            if(horseButton != null)
            {
                SetHorseColorContainerToButtonColor(horseButton);
            }
        }
        else
        {
            HorseColorButton.SetActive(false);
            HorseColorLabel.gameObject.SetActive(false);
        }

        UpdateHorseTextures();
        // Both pickers and their backdrop start closed; OnColorTap and OnHorseColorTap open them.
        TeamColorContainer.SetActive(false);
        HorseColorContainer.SetActive(false);
        TeamColorScrim.SetActive(false);
        
        // The camera zoom and the right panel's slide-in run as coroutines alongside each other.
        StartCoroutine(Helpers.instance.SmoothZoomIn(33f));
        StartCoroutine(ScreenManager.Instance.CustomTransitionLeftFromRight(RightSideContainer, 0.25f));
    }

    public void SwatchSelected()
    {

    }

    private void UpdateHorseTextures()
    {

    }
    
    /// <summary>
    /// On a valid save the button punches, the right panel slides out, and DelayedScreenExit opens
    /// the share screen 0.45 s later.
    /// </summary>
    public void OnContinuePressed()
    {
        if (AudioManager.instance != null) {
            AudioManager.instance.PlayButtonSound();
        }

        if(SaveData())
        {	
            UIUtils.PunchScale(ContinueButton);
            ScreenManager.Instance.CustomTransitionItemRight(RightSideContainer);
            Invoke("DelayedScreenExit", 0.45f);
        }
    }

    private void GetHorseshoes() {
        ScreenManager.Instance.ShowBuyPremiumScreen();
    }
    
    public void DelayedScreenExit()
    {
        // Unity's overloaded null check is true once this component is destroyed, so a screen torn
        // down during the delay does not open the share screen.
        if(this != null)
        {
            ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_SHARE, ScreenTweens.NONE);            
        }
    }
    
    /// <summary>
    /// Checks nickname, horse name and jockey name in that order; the first invalid one shows a
    /// popup and returns false. Each value is written as soon as it passes, so a failing horse name
    /// still leaves the new nickname saved. An unset adultDate is filled with the current time.
    /// </summary>
    public bool SaveData()
    {
        if(UIUtils.IsValidString(NickNameLabel.text))
        {
            Logger.Info("Saving nickname: "+ NickNameLabel.text, "cyan");
            UserDataManager.Instance.userData.nickName = NickNameLabel.text;
        }
        else
        {
            PopupButton popButton = new PopupButton(LocalizationKey.OKAY, gameObject);
            ScreenManager.Instance.CreateMiniPopup(iLoc.T(LocalizationKey.PopupNoNickName), popButton);
            return false;
        }

        if(UIUtils.IsValidString(HorseNameLabel.text))
        {
            _appearanceHorse.name = HorseNameLabel.text;
        }
        else
        {
            // The string names the handler method below, given to the popup's button along with
            // this gameObject.
            PopupButton popButton = new PopupButton(LocalizationKey.OKAY, gameObject, "OnNoHorseName");
            ScreenManager.Instance.CreateMiniPopup(iLoc.T(LocalizationKey.PopupNoHorseName), popButton);
            return false;
        }

        if (UIUtils.IsValidString(JockeyNameLabel.text))
        {
            _appearanceHorse.jockeyname = JockeyNameLabel.text;
        }
        else
        {
            PopupButton popButton = new PopupButton(LocalizationKey.OKAY, gameObject, "OnNoJockeyName");
            ScreenManager.Instance.CreateMiniPopup(iLoc.T(LocalizationKey.PopupNoJockeyName), popButton);
            return false;
        }

        if (_appearanceHorse.adultDate == null)
        {
            _appearanceHorse.adultDate = TTDateTime.Now;
        }

        return true;
    }
    
    public void OnNoHorseName()
    {
        Logger.Debug("No horse name bro.");
    }
    
    public void OnNoJockeyName()
    {
        Logger.Debug("No Jockey Name bro.");
    }
	
    /// <summary>
    /// Opens the jockey colour picker with its backdrop and tweens its x scale from 0 to 1 over 0.2
    /// s, so it unfolds sideways.
    /// </summary>
    public void OnColorTap()
    {
        if (AudioManager.instance != null) {
            AudioManager.instance.PlayButtonSound();
        }

        TeamColorContainer.SetActive(true);
        TeamColorScrim.SetActive(true);

        TeamColorContainer.transform.localScale = new Vector3(0f, 1f, 1f);
        TeamColorContainer.transform.DOScaleX(1f, 0.2f);
    }

    public void OnHorseColorTap()
    {
        if (AudioManager.instance != null) {
            AudioManager.instance.PlayButtonSound();
        }

        HorseColorContainer.SetActive(true);
        TeamColorScrim.SetActive(true);

        HorseColorContainer.transform.localScale = new Vector3(0f, 1f, 1f);
        HorseColorContainer.transform.DOScaleX(1f, 0.2f);
    }

    public void OnNoColorTap()
    {
        if (AudioManager.instance != null) {
            AudioManager.instance.PlayButtonSound();
        }

        TeamColorContainer.SetActive(false);
        HorseColorContainer.SetActive(false);
        TeamColorScrim.SetActive(false);
    }

    /// <summary>
    /// Picker button handler: closes the picker and copies the button's colours into the team
    /// colour preview.
    /// </summary>
    public void OnJockeyColorSelect(GameObject button)
    {
        if (AudioManager.instance != null) {
            AudioManager.instance.PlayButtonSound();
        }

        TeamColorContainer.SetActive(false);
        TeamColorScrim.SetActive(false);

        SetTeamColorContainerToButtonColor(button);

        UpdateHorseTextures();
    }    
    
    /// <summary>
    /// Country pick, received through the static CountryColorSelector.OnSelected event: shows the
    /// selector's country icon sprite in place of the two team colours.
    /// </summary>
    public void OnCountryIconPressed(CountryColorSelector selector)
    {
        if (AudioManager.instance != null) {
            AudioManager.instance.PlayButtonSound();
        }    

        TeamColorContainer.SetActive(false);
        TeamColorScrim.SetActive(false);

        SetTeamColorContainerToCountrySprite(selector.CountryIcon.spriteName);

        UpdateHorseTextures();
    }

    private void OnHorseColorSelect(GameObject button)
    {
        if (AudioManager.instance != null) {
            AudioManager.instance.PlayButtonSound();
        }

        HorseColorContainer.SetActive(false);
        TeamColorScrim.SetActive(false);

        SetHorseColorContainerToButtonColor(button);

        UpdateHorseTextures();
    }

    /// <summary>
    /// Premium texture pick, received through LockedHorseTextureButton.OnSelected: the horse colour
    /// preview takes the button's sprite untinted.
    /// </summary>
    private void OnPremiumHorseColorSelect(LockedHorseTextureButton button)
    {
        if (AudioManager.instance != null)
        {
            AudioManager.instance.PlayButtonSound();
        }

        HorseColorContainer.SetActive(false);
        TeamColorScrim.SetActive(false);

        SetHorseColorContainerToSprite(button.ButtonSprite);

        UpdateHorseTextures();
    }


    /// <summary>
    /// Both child sprites "PrimaryColor" and "SecondaryColor" must exist with UISprite components,
    /// or nothing changes. The preview's primary sprite is set back to the plain square because a
    /// country pick may have replaced it with a country icon.
    /// </summary>
    void SetTeamColorContainerToButtonColor(GameObject btn)
    {
        Transform primaryText = btn.transform.FindChild("PrimaryColor");
        Transform secondaryText = btn.transform.FindChild("SecondaryColor");
        if (primaryText != null && secondaryText != null)
        {
            UISprite primaryButtonSprite = primaryText.GetComponent<UISprite>();
            UISprite secondaryButtonSprite = secondaryText.GetComponent<UISprite>();



            if (primaryButtonSprite != null)
            {
                if(secondaryButtonSprite != null)
                {
                    primaryButtonSprite.spriteName = "16px_square";
                    secondaryButtonSprite.spriteName = "16px_square";

                    PrimaryColorSprite.SetColor(primaryButtonSprite.color);
                    PrimaryColorSprite.GetComponent<UISprite>().spriteName = "16px_square";

                    SecondaryColorSprite.SetColor(secondaryButtonSprite.color);
                }
            }
        }
    }	
	
    /// <summary>
    /// Works on the team colour button's own PrimaryColor child: a white tint keeps the icon's own
    /// colours, the sprite is swapped only when the atlas holds that name, and the secondary
    /// preview gets alpha 0 so it disappears.
    /// </summary>
    void SetTeamColorContainerToCountrySprite(string spriteName)
    {
        Transform primaryText = TeamColorButton.transform.FindChild("PrimaryColor");
        if(primaryText != null)
        {
            UISprite primaryButtonSprite = primaryText.GetComponent<UISprite>();
			if(primaryButtonSprite != null)
			{
				primaryButtonSprite.color = Color.white;
				if(primaryButtonSprite.atlas.GetSprite(spriteName) != null)
				{
					primaryButtonSprite.spriteName = spriteName;
				}
				SecondaryColorSprite.SetColor(new Color(1f,1f,1f,0f));
			}
        }
    }

    /// <summary>
    /// Puts the plain horse colour sprite back, in case a premium texture sprite was showing, and
    /// tints it with the button's primary colour.
    /// </summary>
    void SetHorseColorContainerToButtonColor(GameObject btn)
    {
        Transform primaryText = btn.transform.FindChild("PrimaryColor");
        if (primaryText != null)
        {
            UISprite primaryButtonSprite = primaryText.GetComponent<UISprite>();
            if (primaryButtonSprite != null)
            {
                HorseColorSprite.GetComponent<UISprite>().spriteName = "UI_horse_color";
                HorseColorSprite.SetColor(primaryButtonSprite.color);
            }
        }
    }

    void SetHorseColorContainerToSprite(UISprite sprite)
    {
        HorseColorSprite.SetColor(Color.white);
        HorseColorSprite.GetComponent<UISprite>().spriteName = sprite.spriteName;
        
    }

    GameObject GetJockeyButtonFromColor()
    {
        GameObject result = null;

        return result;
    }

    GameObject GetHorseButtonFromColor()
    {
        GameObject result = null;
        return result;
    }
	    
    //Details / Stats Pane tab go in here!

    public void OnNameAndInfoButtonSelected()
    {
        // Each tab handler runs only if its tab is not already selected, so tapping the open tab
        // does not restart the pane slide.
        if(!NameAndInfoButton.IsSelected)
        {
            _selectedTabType = _selectedTabTypeEnum.NAME_AND_INFO;
            DeselectButtons();
            NameAndInfoButton.OnSelected(TabButtonHighight);
        }
    }

    public void OnHullButtonSelected()
    {
        // The part's current colour and texture are stored before DeselectButtons starts the
        // slide, since PopulateSwatches reads them when the slide-off ends.
        if(!HullButton.IsSelected)
        {
            _currentlySelectedColor = _appearanceHorse.shellcolor;
            _currentlySelectedTexture = _appearanceHorse.shelltexture;

            // The tab type must be set before DeselectButtons as well; AnimatePaneOn reads it at
            // the end of the slide to choose the page.
            _selectedTabType = _selectedTabTypeEnum.HULL;
            DeselectButtons();
            HullButton.OnSelected(TabButtonHighight);
        }
    }

    public void OnTrimButtonSelected()
    {
        if(!TrimButton.IsSelected)
        {
            _currentlySelectedColor = _appearanceHorse.trimcolor;
            _currentlySelectedTexture = _appearanceHorse.trimtexture;

            _selectedTabType = _selectedTabTypeEnum.TRIM;
            DeselectButtons();
            TrimButton.OnSelected(TabButtonHighight);
        }
    }

    public void OnOarsButtonSelected()
    {
        if(!OarsButton.IsSelected)
        {
            _currentlySelectedColor = _appearanceHorse.oarcolor;
            _currentlySelectedTexture = _appearanceHorse.oartexture;

            _selectedTabType = _selectedTabTypeEnum.OARS;
            DeselectButtons();
            OarsButton.OnSelected(TabButtonHighight);
        }
    }

    public void OnJerseyButtonSelected()
    {
        if(!JerseyButton.IsSelected)
        {
            _currentlySelectedColor = _appearanceHorse.teamcolor;
            _currentlySelectedTexture = _appearanceHorse.teamtexture;

            _selectedTabType = _selectedTabTypeEnum.JERSEY;
            DeselectButtons();
            JerseyButton.OnSelected(TabButtonHighight);

            // Only the jersey tab calls SetDudeVisibility, with true; no other tab here sets it
            // back.
            _boatHelper.SetDudeVisibility(true);
        }
    }
    
    /// <summary>
    /// DOKill stops any slide in progress so quick tab taps do not stack tweens; the pane then
    /// moves 800 units left in 0.5 s with an InBack ease, and AnimatePaneOn runs when that ends.
    /// </summary>
    private void AnimatePaneOff()
    {
        DetailsPane.transform.DOKill();
        DetailsPane.transform.DOLocalMoveX(_detailsPaneX - 800f, 0.5f).SetEase(Ease.InBack).OnComplete(AnimatePaneOn);
    }

    /// <summary>
    /// Runs while the pane is off screen: the swatch grid is shown by default, the name tab swaps
    /// in the info page, and part tabs refill the swatches; then the pane slides back to its
    /// resting x with an OutBack ease.
    /// </summary>
    private void AnimatePaneOn()
    {
        DetailsPaneInfo.SetActive(false);
        DetailsPaneThumbnailGrid.SetActive(true);

        switch (_selectedTabType)
        {
            case _selectedTabTypeEnum.NAME_AND_INFO:     
                DetailsPaneInfo.SetActive(true);
                DetailsPaneThumbnailGrid.SetActive(false);
            break;
            
            case _selectedTabTypeEnum.HULL:
                PopulateSwatches(_selectedTabType);
            break;
            
            case _selectedTabTypeEnum.TRIM:
                PopulateSwatches(_selectedTabType);
            break;

            case _selectedTabTypeEnum.OARS:
                PopulateSwatches(_selectedTabType);
            break;

            case _selectedTabTypeEnum.JERSEY:
                PopulateSwatches(_selectedTabType);
            break;
        }

        DetailsPane.transform.DOKill();
        DetailsPane.transform.DOLocalMoveX(_detailsPaneX, 0.5f).SetEase(Ease.OutBack);
    }

    /// <summary>
    /// Starts the pane slide, then hides the highlight and clears all five tabs; the calling
    /// handler then selects its own tab with the highlight.
    /// </summary>
    private void DeselectButtons()
    {
        AnimatePaneOff();
        
        TabButtonHighight.gameObject.SetActive(false);

        NameAndInfoButton.OnDeselected();
        HullButton.OnDeselected();
        TrimButton.OnDeselected();
        OarsButton.OnDeselected();
        JerseyButton.OnDeselected();
    }
    
	
    /// <summary>
    /// The events are static, so without these removals they would keep calling the handlers of a
    /// destroyed screen.
    /// </summary>
    void OnDestroy()
    {
        SwatchButton.OnSwatchSelected -= SwatchButton_OnSwatchSelected;

        CountryColorSelector.OnSelected -= OnCountryIconPressed;
        LockedHorseTextureButton.OnSelected -= OnPremiumHorseColorSelect;
    }
}
