/*
 * Connects the game to Tapjoy offer walls for two placements, one for cash and one for premium
 * currency, and reports earned currency to the player. Tapjoy is enabled only when Awake finds a
 * non-empty Cognito identity; then listeners are registered, and Start claims pending server-side
 * awards before connecting and pre-requesting content. Connect stores its success and failure
 * callbacks in fields, and the Tapjoy connect events fire them later. Showing a wall goes from
 * connect, to content request, to show. When the content is not yet ready, the screen's input is
 * blocked and a 10-second timer is started. The timer is cancelled by the content-ready or
 * content-show events, and otherwise reports a failure.
 */
using ArabicSupport;
using TapjoyUnity;
using DG.Tweening;
using System.Collections.Generic;
using System;
using UnityEngine;

public class TTOfferWallManager : MonoBehaviour
{
    private const string ANDROID_KEY = "YOUR_TAPJOY_ANDROID_SDK_KEY";
    private const string IOS_KEY = "YOUR_TAPJOY_IOS_SDK_KEY";

    /// <summary>
    /// Gates only the messages sent through Log; the direct Logger.Debug calls are always written.
    /// </summary>
    private bool VERBOSE_LOGGING = true;

    public static TTOfferWallManager Instance = null;

    private TJPlacement _cashPlacement = null;
    private TJPlacement _premiumPlacement = null;

    /// <summary>
    /// Timer for a content request the user started; RequestThenShowContent creates it, and the
    /// content-ready, show and dismiss handlers kill it.
    /// </summary>
    private Tweener _timeout = null;

    /// <summary>
    /// Set by Connect and invoked by OnConnectSuccess or OnConnectFailure. A later Connect call
    /// replaces both callbacks.
    /// </summary>
    private Action _connectSuccessCallback = null;
    private Action _connectFailureCallback = null;

    /// <summary>
    /// True while a content request the user started is pending. It tells OnContentRequestSuccess
    /// to show the content right away, rather than only having pre-fetched it.
    /// </summary>
    private bool _userInitiated = false;

    private string userId = null;

    /// <summary>
    /// Static and set only in Awake. RegisterListeners, UnregisterListeners and Start all check it,
    /// so with no Cognito ID no Tapjoy events are hooked and nothing connects.
    /// </summary>
    public static Boolean TapjoyIsEnabled = false;

    private void Log(string info)
    {
        if (VERBOSE_LOGGING)
        {
            Logger.Debug("[TJLog custom] " + info);
        }
    }

    /// <summary>
    /// The user ID is read before RegisterListeners, because the listeners are attached only if an
    /// ID was found.
    /// </summary>
    private void Awake()
    {
        userId = AWSManager.Instance.GetCognitoId();
        if (!string.IsNullOrEmpty(userId))
        {
            Logger.Debug("Setting Tapjoy user id to " + userId);
            TapjoyIsEnabled = true;
        }

        Log("Awake()");
        Instance = this;

        RegisterListeners();
    }

    // Use this for initialization
    private void Start()
    {
        Log("Start()");
        if(TapjoyIsEnabled){
            CheckPendingOffers();

            ConnectAndRequestContent();

        }
    }

    public void ConnectAndRequestContent()
    {
        Log("ConnectAndRequestContent()");
        // The user ID is sent to Tapjoy only after the connection succeeds, and the placements are
        // requested afterwards so content can be pre-fetched.
        Connect(() =>
        {
            Tapjoy.SetUserID(userId);
            this.RequestContentForPlacements();
        });
    }

    /// <summary>
    /// Placements are created once and reused, so ShowCashOfferWall and ShowPremiumOfferWall act on
    /// the same objects that were pre-requested here.
    /// </summary>
    public void RequestContentForPlacements()
    {
        Log("RequestContentForPlacements()");

        if (_cashPlacement == null)
        {
            _cashPlacement = TJPlacement.CreatePlacement("BuyCash");
        }

        if (_premiumPlacement == null)
        {
            _premiumPlacement = TJPlacement.CreatePlacement("BuyPremium");
        }

        _cashPlacement.RequestContent();
        _premiumPlacement.RequestContent();
    }

    void OnDestroy()
    {
        Log("OnDestroy()");
        UnregisterListeners();
    }

    private void RegisterListeners()
    {
        if(TapjoyIsEnabled){
            Log("RegisterListeners()");
            Tapjoy.OnConnectFailure += this.OnConnectFailure;
            Tapjoy.OnConnectSuccess += this.OnConnectSuccess;

            Tapjoy.OnSetUserIDSuccess += this.HandleSetUserIDSuccess;
            Tapjoy.OnSetUserIDFailure += this.HandleSetUserIDFailure;

            TJPlacement.OnContentShow += this.HandlePlacementContentShow;
            TJPlacement.OnContentDismiss += this.HandlePlacementContentDismiss;
            TJPlacement.OnRewardRequest += this.HandleRewardRequest;
            TJPlacement.OnContentReady += this.OnContentRequestSuccess;
            TJPlacement.OnRequestFailure += this.OnContentRequestFailure;

            // Keeps the Tapjoy user ID in step with the AWS identity for as long as this component
            // is registered.
            AWSManager.OnIdentityChange += OnCredentialsChanged;
        }
    }

    void HandleSetUserIDSuccess()
    {
        Logger.Debug("C#: HandleSetUserIDSuccess");
    }
    void HandleSetUserIDFailure(string error)
    {
        Logger.Debug("C#: HandleSetUserIDFailure: " + error);
    }

    private void OnCredentialsChanged()
    {
        userId = AWSManager.Instance.GetCognitoId();
        Logger.Debug("Resetting Tapjoy user id to " + userId);
        Tapjoy.SetUserID(userId);
    }

    void HandleRewardRequest(TJPlacement placement, TJActionRequest request, string itemId, int quantity)
    {
        Log("HandleRewardRequest() for " + placement.GetName());
    }


    private void UnregisterListeners()
    {
        if (TapjoyIsEnabled)
        {
            Log("UnregisterListeners()");
            Tapjoy.OnConnectFailure -= this.OnConnectFailure;
            Tapjoy.OnConnectSuccess -= this.OnConnectSuccess;

            Tapjoy.OnSetUserIDSuccess -= this.HandleSetUserIDSuccess;
            Tapjoy.OnSetUserIDFailure -= this.HandleSetUserIDFailure;

            TJPlacement.OnContentShow -= this.HandlePlacementContentShow;
            TJPlacement.OnContentDismiss -= this.HandlePlacementContentDismiss;
            TJPlacement.OnRewardRequest -= this.HandleRewardRequest;
            TJPlacement.OnContentReady -= this.OnContentRequestSuccess;
            TJPlacement.OnRequestFailure -= this.OnContentRequestFailure;


            AWSManager.OnIdentityChange -= OnCredentialsChanged;
        }
    }

    /// <summary>
    /// Background music is stopped while the wall is on screen and restarted by the dismiss
    /// handler. Killing the timer here keeps a late timeout from reporting a failure for content
    /// that did appear.
    /// </summary>
    public void HandlePlacementContentShow(TJPlacement placement)
    {
        Log("HandlePlacementContentShow() for " + placement.GetName());
        AudioManager.instance.StopBackgroundMusic();
        if (_timeout != null)
        {
            _timeout.Kill();
        }
    }

    public void HandlePlacementContentDismiss(TJPlacement placement)
    {
        Log("HandlePlacementContentDismiss() for " + placement.GetName());
        AudioManager.instance.PlayBackgroundMusic();
        if (_timeout != null) {
            _timeout.Kill();
        }
    }

    /// <summary>
    /// Claims pending "tapjoy" awards and sums the amounts per currency key across all awards,
    /// casting each long amount to int. Example: awards {cash:100} and {cash:50, premium:5} give
    /// {cash:150, premium:5}. On failure the callback still runs, with an empty dictionary, so
    /// callers can handle both outcomes the same way.
    /// </summary>
    public void CheckPendingOffers(Action<Dictionary<string, int>> onCheckComplete = null)
    {
        Dictionary<string, int> consolidatedAwards = new Dictionary<string, int>();
        AwardsInterface.ClaimPendingAwards(
            awardType: "tapjoy",
            itemType: ResourceManager.Category.OfferWall,
            itemId: "tapjoy",
            onClaimComplete: (List<LorleZa.Awards.Award> awards) =>
            {
                foreach (LorleZa.Awards.Award award in awards)
                {
                    foreach (KeyValuePair<string, long> pair in award.awards)
                    {
                        string key = pair.Key;
                        long value = pair.Value;

                        if (!(consolidatedAwards.ContainsKey(key)))
                        {
                            consolidatedAwards.Add(key, (int)value);
                        }
                        else
                        {
                            consolidatedAwards[key] = consolidatedAwards[key] + (int)value;
                        }
                    }
                }

                if (onCheckComplete != null)
                {
                    onCheckComplete.Invoke(consolidatedAwards);
                }
            },
            onClaimFailure: () =>
            {
                if (onCheckComplete != null)
                {
                    onCheckComplete.Invoke(consolidatedAwards);
                }
            }
        );
    }

    /// <summary>
    /// Shows at most one popup. If both cash and premium are positive, one popup shows both;
    /// otherwise it shows whichever one is positive. Example: {cash:0, premium:3} gives a popup for
    /// (0, 3) and a "reward" analytics event for 0 cash and 3 premium. Keys that are missing, zero
    /// or negative show nothing and send no analytics event.
    /// </summary>
    public void NotifyUserOfEarnedCurrency(Dictionary<string, int> currencyAmounts, string location = "")
    {
        int cashReward = 0;
        int premiumReward = 0;

        if (currencyAmounts.ContainsKey("premium") && currencyAmounts["premium"] > 0 && currencyAmounts.ContainsKey("cash") && currencyAmounts["cash"] > 0)
        {
            ScreenManager.Instance.CreateRewardPopup(currencyAmounts["cash"], currencyAmounts["premium"], (LocalizationKey)"SUCCESS");
            cashReward = currencyAmounts["cash"];
            premiumReward = currencyAmounts["premium"];
        }
        else if (currencyAmounts.ContainsKey("premium") && currencyAmounts["premium"] > 0)
        {
            ScreenManager.Instance.CreateRewardPopup(0, currencyAmounts["premium"], (LocalizationKey)"SUCCESS");
            premiumReward = currencyAmounts["premium"];
        }
        else if (currencyAmounts.ContainsKey("cash") && currencyAmounts["cash"] > 0)
        {
            ScreenManager.Instance.CreateRewardPopup(currencyAmounts["cash"], 0, (LocalizationKey)"SUCCESS");
            cashReward = currencyAmounts["cash"];
        }
        if (cashReward > 0 || premiumReward > 0)
        {
            TTAnalyticsManager.Instance.TrackTapjoyEvent("reward", location, cashReward, premiumReward);
        }
    }

    public bool IsConnected()
    {
        Log("IsConnected() ---> which is " + Tapjoy.IsConnected.ToString());
        return Tapjoy.IsConnected;
    }

    /// <summary>
    /// When already connected, the success callback runs at once and no failure callback is kept.
    /// Otherwise the callbacks wait for the Tapjoy connect events, which only fire if
    /// RegisterListeners attached them.
    /// </summary>
    public void Connect(Action successCallback = null, Action failureCallback = null)
    {
        Log("Connect()");

        if (this.IsConnected())
        {
            Log("Already connected to Tapjoy, quit trying to connect again.");
            if (successCallback != null)
            {
                successCallback();
            }
            return;
        }

        _connectSuccessCallback = successCallback;
        _connectFailureCallback = failureCallback;

        Log("Tapjoy.Connect()");
        Tapjoy.Connect(ANDROID_KEY);
    }

    public void OnConnectSuccess()
    {
        Log("OnConnectSuccess()");

        if (_connectSuccessCallback != null)
        {
            Log("_connectSuccessCallback() is not null and firing!");
            _connectSuccessCallback();
        }

    }

    public void OnConnectFailure()
    {
        Log("OnConnectFailure()");
        if (_connectFailureCallback != null)
        {
            Log("_connectFailureCallback() is not null and firing!");
            _connectFailureCallback();
        }

    }

    public void ShowCashOfferWall()
    {
        Log("ShowCashOfferWall()");
        if (_cashPlacement == null) _cashPlacement = TJPlacement.CreatePlacement("BuyCash");
        this.ShowContent(_cashPlacement);
    }

    public void ShowPremiumOfferWall()
    {
        Log("ShowPremiumOfferWall()");
        if (_premiumPlacement == null) _premiumPlacement = TJPlacement.CreatePlacement("BuyPremium");
        this.ShowContent(_premiumPlacement);
    }

    /// <summary>
    /// If there is no connection yet, connecting comes first. The user ID is set again after the
    /// connection succeeds. A connect failure shows the player a localized download-failed popup.
    /// </summary>
    private void ShowContent(TJPlacement content)
    {
        Log("ShowContent()");
        if (!this.IsConnected())
        {
            Connect(
                successCallback: () =>
                {
                    Tapjoy.SetUserID(userId);
                    Log("Calling RequestThenShowContent(" + content.GetName() + ") on Connect() successcallback");
                    RequestThenShowContent(content);
                },
                failureCallback: () =>
                {
                    Log("Failure callback on Connect()");
                    PopupButton okayPopupButton = new PopupButton((LocalizationKey)"OKAY", null);
                    ScreenManager.Instance.CreateMiniPopup(iLoc.T((LocalizationKey)"tapjoyFailedDownload"), okayPopupButton);
                }
            );
        }
        else
        {
            Log("Connected, Calling RequestThenShowContent(" + content.GetName() + ")");
            RequestThenShowContent(content);
        }
    }

    /// <summary>
    /// If content is already cached, it is shown at once. If not, input is blocked and
    /// _userInitiated is set before the request, so the content-ready event shows the wall once it
    /// arrives.
    /// </summary>
    private void RequestThenShowContent(TJPlacement content)
    {
        Log("RequestThenShowContent(" + content.GetName() + ")");
        // If content is available, directly show it

        if (!content.IsContentAvailable())
        {
            Log("RequestThenShowContent(" + content.GetName() + "), content IsContentAvailable() was false");

            // Otherwise, request content
            InputThief.Instance.Activate(iLoc.T((LocalizationKey)"tapjoyConnecting"), 1);
            _userInitiated = true;
            content.RequestContent();

            if (_timeout != null)
            {
                _timeout.Kill();
            }


            var tweenDuration = 10f;
            var currentValue = 0f;

            // The tween moves a local value from 10 to 0 over 10 seconds only to act as a timer;
            // the value itself is never read. SetUpdate(true) makes it run on unscaled time, so
            // the timeout still fires when the game is paused.
            _timeout = DOTween.To(
                () => tweenDuration,
                x => tweenDuration = x,
                currentValue,
                10f
            ).SetUpdate(true).OnComplete(delegate
            {
                Log("Manual 10 second timeout.");

                OnContentRequestFailure(content, "Timed out.");
            });
        }
        else
        {
            Log("RequestThenShowContent(" + content.GetName() + "), IsContentAvailable() was true showing it.");
            content.ShowContent();
        }
    }

    /// <summary>
    /// Content-ready events also arrive for pre-fetch requests from RequestContentForPlacements.
    /// Input is unblocked for every one of them, but content is shown only when _userInitiated
    /// marks a request the player made.
    /// </summary>
    private void OnContentRequestSuccess(TJPlacement content)
    {
        Log("OnContentRequestSuccess(" + content.GetName() + ")");

        InputThief.Instance.Deactivate();

        // if you need to do anything else, on request success, you can do it here
        // but for now all we need to do is deactivate the input thief designed to keep you waiting
        if (_userInitiated)
        {
            if (_timeout != null)
            {
                _timeout.Kill();
            }

            _userInitiated = false;
            content.ShowContent();
        }
    }

    /// <summary>
    /// Called by Tapjoy and by the manual timeout. It clears the user-initiated state and unblocks
    /// input before telling the player about the error.
    /// </summary>
    private void OnContentRequestFailure(TJPlacement content, string error)
    {
        Log("OnContentRequestFailure(" + content.GetName() + ") with error " + error);
        
        InputThief.Instance.Deactivate();
        _userInitiated = false;
        PopupButton okayPopupButton = new PopupButton((LocalizationKey)"OKAY", null);
        ScreenManager.Instance.CreateMiniPopup(iLoc.T((LocalizationKey)"tapjoyFailedDownload") + " Error: " + error, okayPopupButton);
    }
}
