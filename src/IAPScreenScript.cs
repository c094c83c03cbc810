/*
 * Shows a horizontal, scrollable row of purchase tiles for one currency category, and can insert
 * one offer-wall tile at a configured position. Refresh stores the category and resets the x
 * cursor. RefreshButtons destroys the previous tiles, and BringInNewButtons then lays out new
 * ones, sharing _xPos, _numButtonsOnScreen and _iapButtons with AddTapjoyButton. A 0.1 s tween
 * later hands off to CenterScrollView, which centres on the middle tile and allows scrolling only
 * when there are more than three tiles. The labels and the other-currency button track the
 * category, and the other handlers grant a video-ad reward, swap currency or slide the popup away.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// IAP screen script.
/// Is used to control the In-App-Purchase screen for controlling player spending.
/// </summary>
public class IAPScreenScript : TTPopupBase {

    #region HEADER COMPONENTS
    [Header("Components")]
    public GameObject       IAPButtonPrefab;    
    public GameObject       TapjoyButtonPrefab;
    public UILabel          ScreenTitle;
    public Transform        ButtonContainer;
    public UILabel          BuyOtherCurrencyButtonLabel;
    public UISprite         BuyOtherCurrencyIcon;
    public UIScrollView     ButtonScrollView;
    public UICenterOnChild  Centerer;
    #endregion

    #region MAIN IN-SCREEN VARIABLES
    /// <summary>
    /// Every tile built by the current refresh, offer-wall tile included, in left-to-right order;
    /// the next refresh destroys them all.
    /// </summary>
    private List<GameObject>    _iapButtons;
    /// <summary>
    /// Local x of the next tile, advanced by ButtonSpacing per tile, so with 295 the tiles sit at
    /// 0, 295, 590 and so on.
    /// </summary>
    private int                 _xPos;
    /// <summary>
    /// Counts placed tiles including the offer-wall tile; it sets the 1-based insertion slot and
    /// decides whether scrolling is enabled.
    /// </summary>
    private int                 _numButtonsOnScreen;
    /// <summary>
    /// "cash" or "premium"; any other value is treated as the specials view.
    /// </summary>
    private string              _iapCategory = string.Empty;
    public int                  ButtonSpacing = 295;
    #endregion

    #region UNITY MONOBEHAVIOUR
    private void Awake() {
        // The HUD's add button is hidden while this popup is open; HideScreen makes it visible
        // again.
        PopupInit (true);

        HUDScript.Instance.ShowHUD ();
        HUDScript.Instance.SetAddButtonVisibility (false);
    }
    #endregion

    #region SCREEN CONTROL
    /// <summary>
    /// Initializes the screen using the given category.
    /// </summary>
    public void Initialize (string iapCategory) {
        Refresh (iapCategory);
    }

    /// <summary>
    /// Refreshes the screen using the given filter and updates the screen's visuals/content.
    /// </summary>
    /// <param name="iapCategoryFilter">The category to show, valid categories are "cash" and "premium".  Invalid values will produce the specials screen.</param>
    public void Refresh (string iapCategoryFilter) {
        // The cursor must be back at 0 before RefreshButtons runs, or the new tiles would continue
        // to the right of the old ones.
        _xPos = 0;
        _iapCategory = iapCategoryFilter;

        RefreshButtons ();
        UpdateScreenLabels ();
    }
    #endregion

    #region BUTTON CONTROL
    private void RefreshButtons () {
        // Null on the very first refresh, when no tiles exist yet.
        if (_iapButtons != null) {
            foreach (var buttonObj in _iapButtons) {
                Destroy (buttonObj);
            }
        }

        // A fresh list, so CenterScrollView only ever indexes tiles from this refresh.
        _iapButtons = new List<GameObject>();

        BringInNewButtons ();
    }

    private void BringInNewButtons () {
        List<TTStoreItem> itemsToShow = TTStoreItemManager.Instance.GetTTStoreItemsOfCategory(_iapCategory);
        _numButtonsOnScreen = 0;

        // Outside cash and premium the slot defaults to the item count, so the offer-wall tile
        // lands just before the last item; with 4 items it becomes tile 4 and the last item
        // becomes tile 5.
        int tapjoyButtonPlacement = itemsToShow.Count;
        bool showTapjoyButton = TTOfferWallManager.TapjoyIsEnabled;
        bool tapjoyTileMade = false;

        if (_iapCategory == "cash") {
            tapjoyButtonPlacement = TTRuntime.Instance.Variables.tapjoyButtonPlacementCash;
        } else if (_iapCategory == "premium") {
            tapjoyButtonPlacement = TTRuntime.Instance.Variables.tapjoyButtonPlacementPremium;
        }

        // A slot of zero or less suppresses the trailing fallback below; the in-loop check can
        // never match it either, because _numButtonsOnScreen + 1 is at least 1.
        if (tapjoyButtonPlacement <= 0) {
            showTapjoyButton = false;
        }

        foreach (TTStoreItem item in itemsToShow) {
            // The slot is 1-based: a slot of 1 puts the offer-wall tile first. AddTapjoyButton
            // raises the count, so after one insertion this test cannot match again.
            if (_numButtonsOnScreen + 1 == tapjoyButtonPlacement) {
                tapjoyTileMade = AddTapjoyButton();
            }

            GameObject newButton = Instantiate(IAPButtonPrefab);
            newButton.transform.SetParent(ButtonContainer);
            TTUtils.ResetToZero(newButton.transform);

            newButton.transform.localPosition = new Vector3(_xPos, 0, 0);
            _xPos += ButtonSpacing;

            IAPButtonComponent buttonComponent = newButton.GetComponent<IAPButtonComponent>();
            buttonComponent.Initialize(item, ButtonScrollView);

            _iapButtons.Add(newButton);

            _numButtonsOnScreen++;
        }

        // Fallback for a slot beyond the item list; for example, 3 items with slot 5 never matches
        // in the loop, so the offer-wall tile is appended as tile 4.
        if (!tapjoyTileMade && showTapjoyButton) {
            AddTapjoyButton();
        }

        // A throwaway tween used only as a 0.1 s timer; its getter and setter do nothing, and
        // OnComplete then runs CenterScrollView.
        DOTween.To(
            () => { return 0; }, 
            (x) => { x = 0; }, 
            1, 
            0.1f).OnComplete(CenterScrollView);
    }

    /// <summary>
    /// Uses the same cursor and count as the item tiles, so it occupies one slot in the row; it
    /// always returns true, which marks the tile as made.
    /// </summary>
    private bool AddTapjoyButton () {
        GameObject newButton = Instantiate(TapjoyButtonPrefab);
        newButton.transform.SetParent(ButtonContainer);
        TTUtils.ResetToZero(newButton.transform);

        newButton.transform.localPosition = new Vector3(_xPos, 0, 0);

        TapjoyButtonComponent buttonComponent = newButton.GetComponent<TapjoyButtonComponent>();
        buttonComponent.Initialize(_iapCategory);

        _iapButtons.Add(newButton);

        _numButtonsOnScreen++;

        _xPos += ButtonSpacing;
        return true;
    }

    private void CenterScrollView () {
        // Integer middle index: with 5 tiles it picks index 2, the centre, and with 4 tiles also
        // index 2, just right of centre.
        GameObject targetButton = _iapButtons[_iapButtons.Count / 2];

        if (targetButton != null) {
            Logger.Info("Centering on " + targetButton.name, "cyan");
            Centerer.CenterOn(targetButton.transform);
            // Turned off after this one-time centring.
            Centerer.enabled = false;
        }

        // Three or fewer tiles leave the scroll view disabled; four or more make it scrollable.
        if (_numButtonsOnScreen > 3) {
            ButtonScrollView.enabled = true;
        } else {
            ButtonScrollView.enabled = false;
        }
    }
    #endregion

    /// <summary>
    /// The title names the current currency and the secondary button offers the other one; specials
    /// offers horseshoes, just as cash does.
    /// </summary>
    private void UpdateScreenLabels () {
        if (_iapCategory == "cash") {
            ScreenTitle.text = iLoc.T("lblBuyCash");
            BuyOtherCurrencyIcon.spriteName = "HorshoeColorIcon";
            BuyOtherCurrencyButtonLabel.text = iLoc.T("lblBuyHorseshoes");
        } else if (_iapCategory == "premium") {
            ScreenTitle.text = iLoc.T("lblBuyHorseshoes");
            BuyOtherCurrencyButtonLabel.text = iLoc.T("lblBuyCash");
            BuyOtherCurrencyIcon.spriteName = "HorseBucksColorIcon";
        } else {
            ScreenTitle.text = iLoc.T("lblSpecialsButton");
            BuyOtherCurrencyIcon.spriteName = "HorshoeColorIcon";
            BuyOtherCurrencyButtonLabel.text = iLoc.T("lblBuyHorseshoes");
        }

        // Resizes the widget to the newly assigned sprite.
        BuyOtherCurrencyIcon.MakePixelPerfect();
    }

    #region BUTTON EVENTS
    public void OnEarnPressed () {
        // The placement tag carries the category, so rewards from the cash and premium screens can
        // be told apart.
        AdManager.Instance.ShowVideoAd("IAPScreenScript-" + _iapCategory, 1, 0, OnVideoComplete);
    }
    public void OnVideoComplete (bool success) {
        if (success) {
            // On a successful view, grants 1 premium unit under the ADS category, refreshes the
            // HUD and shows the reward popup; a failed view does nothing.
            ResourceManager.Instance.AddPremium(1, ResourceManager.Category.ADS, "videoAd-" + _iapCategory);
            HUDScript.Instance.DoHUDUpdate();
            ScreenManager.Instance.CreateRewardPopup(0, 1, "SUCCESS");
        }
    }

    public void OnViewOtherCurrencyPressed () {
        AudioManager.instance.PlayButtonSound();
        // Premium switches to cash; cash and specials both switch to premium.
        if (_iapCategory == "premium") {
            Refresh("cash");
        } else {
            Refresh("premium");
        }
    }
    public void OnExitScreen () {
        AudioManager.instance.PlayButtonSound();
        HideScreen();
    }

    /// <summary>
    /// Restores the add button that Awake hid, then slides the popup down over 0.25 s and runs
    /// exitFunction, which defaults to ClosePopup.
    /// </summary>
    public void HideScreen (System.Action exitFunction = null) {
        if (exitFunction == null) { 
            exitFunction = ClosePopup; 
        }
        HUDScript.Instance.SetAddButtonVisibility (true);
        HUDScript.Instance.DoHUDUpdate();
        UIUtils.SlideDown(gameObject,  0.25f, exitFunction);
    }
    #endregion
}
