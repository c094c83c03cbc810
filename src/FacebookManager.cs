/*
 * Wraps the Facebook SDK: it initializes on Awake and restores a session when a Facebook id was
 * saved in PlayerPrefs. It fetches the player's profile through the Graph API and broadcasts the
 * outcome through static events. Startup is signalled at most once, with null values when no id is
 * saved, the saved id on a failed login, or the live token after the profile arrives. Other
 * methods share photos, send invites, fetch friends, log out and log purchase events, and input is
 * locked through InputThief while share and invite requests are pending.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;

public class FacebookManager : MonoBehaviour 
{
	public static FacebookManager Instance;
	public delegate void FbStartupHandler(string facebookId, string facebookAccessToken);
	public delegate void FbLoginHandler(string facebookId, string facebookAccessToken);
	
	public delegate void FbFailedLoginHandler();
	
	/// <summary>
	/// Startup fires at most once; login fires after every profile fetch; failed login fires when
	/// AuthCallback finds no session.
	/// </summary>
	public static event FbStartupHandler OnFacebookStartup;
	public static event FbLoginHandler OnFacebookLogin;
	public static event FbFailedLoginHandler OnFacebookFailedLogin;

	/// <summary>
	/// This only flips when a startup subscriber exists, so a call with no listeners leaves startup
	/// pending for a later call.
	/// </summary>
	bool _isFBStarted = false;

	private Hashtable FriendsList;

	/// <summary>
	/// Holds the callback for the latest GetAppFriends call; a second call before the first
	/// response arrives replaces it.
	/// </summary>
	public System.Action<IResult> ResultCallback;

	public class Friend
	{
		public string Id;
		public string Name;
		public string FirstName;
		public string LastName;
	}

	void Awake()
	{
		Instance = this;
		// Flags are cleared before Initialize, because Initialize may call OnInit synchronously
		// and set IsInitialized to true.
		IsUserConnected = false;
		IsInitialized = false;
		Initialize();
	}

	// Update is called once per frame
	void Update () {
	
	}

	#region Properties
	/// <summary>
	/// Set true only by a successful AuthCallback; a session that is already active goes through
	/// OnLoggedIn without setting it.
	/// </summary>
	public bool IsUserConnected { get; set; }

	/// <summary>
	/// True once OnInit has run; FTUEManager reads it to choose its final popup text.
	/// </summary>
	public bool IsInitialized { get; set; }

	public bool IsLoggedIn()
	{
		return FB.IsLoggedIn;
	}

	private GraphData _graphData;

	/// <summary>
	/// Holds the id saved after the last successful profile fetch; after Logout deletes the key,
	/// PlayerPrefs returns an empty string.
	/// </summary>
	public static string CachedFacebookId
	{
		get
		{
			return PlayerPrefs.GetString(PlayerPrefKeys.FacebookId);
		}
	}

	public GraphData graphData
	{
		get
		{
			return this._graphData;
		}
	}
	public class GraphData
	{
		public string id;
		public string firstName;
		public string lastName;
		public string email;
		public string gender;
		public string picture;
		public long? minAge;
	}
	#endregion

	public static void RaiseFacebookStartup(string facebookId, string facebookAccessToken)
	{
		if (OnFacebookStartup != null)
		{
			// Dereferences Instance, so Awake must have run before any raise.
			if( !Instance._isFBStarted )
			{
				Instance._isFBStarted = true;
				OnFacebookStartup(facebookId, facebookAccessToken);
			}
		}
	}
	
	public static void RaiseFacebookLogin(string facebookId, string facebookAccessToken)
	{
		if (OnFacebookLogin != null)
		{
			OnFacebookLogin(facebookId, facebookAccessToken);
		}
	}
	
	public static void RaiseFacebookFailedLogin()
	{
		if (OnFacebookFailedLogin != null)
		{
			OnFacebookFailedLogin();
		}
	}

	public void Initialize()
	{
		// FB.Init reports back through InitCallback; an SDK that is already initialized goes
		// straight to OnInit.
		if( !FB.IsInitialized )
		{
			// Initialize the Facebook SDK
			FB.Init(InitCallback, OnHideUnity, null);
		}
		else
		{
			OnInit();
		}
	}

	private void InitCallback()
	{
		if (FB.IsInitialized) {
			// Signal an app activation App Event	
			OnInit();
		} else {
			FBUtil.LogError("Failed to Initialize the Facebook SDK");
		}
	}

	private void OnInit()
	{
		FB.ActivateApp();
		IsInitialized = true;
		
		// A saved id triggers a session restore; without one, startup is raised at once with a
		// null id and token.
		string facebookId = PlayerPrefs.GetString(PlayerPrefKeys.FacebookId);
		if( !string.IsNullOrEmpty( facebookId ) )
		{
			AttemptLogin();	// handles if is logged in or not
		}
		else
		{
			RaiseFacebookStartup(null, null);
		}
	}

	private void OnHideUnity(bool isGameShown)
	{
		if (!isGameShown) {
			// Pause the game - we want to stop the game running in the background. If you have things running so that the game looks good in the background, this would be a bad idea but we don't need to worry about that at the moment ...
			Time.timeScale = 0;
		} else {
			// Resume the game - we're getting focus again
			Time.timeScale = 1;
		}
	}

	public void AttemptLogin()
	{
		if (FB.IsLoggedIn)
		{
			OnLoggedIn();
		}
		else
		{
			// These permissions cover the fields requested in OnLoggedIn; an existing session
			// skips the login dialog.
			List<string> permissions = new List<string>() { "public_profile", "email", "user_friends" };
			FB.LogInWithReadPermissions(permissions, AuthCallback);
		}
	}


	private void AuthCallback(ILoginResult result)
	{
		if (FB.IsLoggedIn)
		{
			IsUserConnected = true;
			
			FBUtil.LogInfo(AccessToken.CurrentAccessToken.UserId + " user logged in, now getting their data!");
			if( InputThief.Instance != null )
				InputThief.Instance.Activate(iLoc.T("DOWNLOADING PLAYER DATA...").ToString()); // make the screen on touch ignore input
			
			OnLoggedIn();
		}
		else
		{
			// On cancel or failure, startup still fires first, with the saved id (empty if none)
			// and no token, and then the failed-login event follows.
			string savedFacebookId = PlayerPrefs.GetString(PlayerPrefKeys.FacebookId);
			RaiseFacebookStartup(savedFacebookId, null);
			RaiseFacebookFailedLogin();
			FBUtil.LogInfo ("User cancelled login");
		}
	}

	private void OnLoggedIn()
	{
		// The fields requested here match the keys parsed in OnGetDataCallback.
		FB.API("/me?fields=id,first_name,last_name,email,gender,picture,age_range", HttpMethod.GET, OnGetDataCallback);
	}

	private void OnGetDataCallback(IGraphResult result)
	{
		if (result.ResultDictionary != null)
		{
		    // The id comes from the access token, not the response, and the other fields are
		    // copied only when their key is present.
		    _graphData = new GraphData { id = AccessToken.CurrentAccessToken.UserId };

			IDictionary<string, object> dict = result.ResultDictionary;
			if( dict.ContainsKey("first_name") )
				_graphData.firstName = dict["first_name"].ToString();
			if( dict.ContainsKey("last_name") )
				_graphData.lastName = dict["last_name"].ToString();
			if( dict.ContainsKey("email") )
				_graphData.email = dict["email"].ToString();
			if( dict.ContainsKey("age_range") )
			{
				// age_range arrives as a nested dictionary; only its min value is kept, cast to
				// long.
				IDictionary<string, object> range = (IDictionary<string, object>)dict["age_range"];
				_graphData.minAge = (long)range["min"];
			}
			if( dict.ContainsKey("gender") )
				_graphData.gender = dict["gender"].ToString();
			if( dict.ContainsKey("picture") )
			{
				// The URL sits two levels down, under picture then data, and each level is checked
				// before it is read.
				IDictionary<string, object> pictureDict = (IDictionary<string, object>)dict["picture"];
				if( pictureDict != null && pictureDict.ContainsKey("data") )
				{
					IDictionary<string, object> pictureData = (IDictionary<string, object>)pictureDict["data"];
					if( pictureData != null && pictureData.ContainsKey("url") )
					{
						_graphData.picture = pictureData["url"].ToString();
						Logger.Info("Found FB API picture URL: " + _graphData.picture, "cyan");
					}
				}
			}

			// Saving the id makes OnInit on the next launch attempt a login.
			PlayerPrefs.SetString(PlayerPrefKeys.FacebookId, _graphData.id);
			PlayerPrefs.Save();
		}
	
		// Both events are raised even when no profile dictionary came back, so _graphData may
		// still hold an earlier value or be null.
		RaiseFacebookLogin(AccessToken.CurrentAccessToken.UserId, AccessToken.CurrentAccessToken.TokenString);
		RaiseFacebookStartup(AccessToken.CurrentAccessToken.UserId, AccessToken.CurrentAccessToken.TokenString);
	}

	public void SendInviteAppRequest()
	{
		InputThief.Instance.Activate(iLoc.T("lockFacebook").ToString());

		FB.AppRequest(
			message: iLoc.T("fbRequestMessage1").ToString(),
			actionType: null,
			filters: null,
			excludeIds: null,
			maxRecipients: 100,
			objectId: string.Empty,
			title: iLoc.T("fbRequestTitle1").ToString(),	// title must be less than 50ch
			callback: inviteAppRequestCallback
		);
	}

	private void inviteAppRequestCallback (IAppRequestResult result)
	{
		// Input is unlocked whatever the request result was.
		InputThief.Instance.Deactivate();
		FBUtil.LogInfo("inviteAppRequestCallback");
	}

	
	public void Share(string message, Texture2D tex2D)
	{
    	if (FB.IsLoggedIn)
		{
			InputThief.Instance.Activate(iLoc.T("lockFacebook").ToString());

			// Input stays locked until the upload callback runs.
			UploadPhoto(tex2D, message);
		}
		else // attempt login
		{
			// Only a login starts here; the photo is not uploaded afterwards.
			AttemptLogin();
		}
	}

	void UploadPhoto(Texture2D texture, string message, System.Action<IGraphResult> shareCallback=null)
	{
		byte[] png = texture.EncodeToPNG();
		
		WWWForm wwwForm = new WWWForm(); 
		wwwForm.AddBinaryData("image", png, "DerbyKingScreenshot.png");
		wwwForm.AddField("message", message);
		
		FB.API("me/photos", HttpMethod.POST, 
		(IGraphResult result) => {
			InputThief.Instance.Deactivate();
			// An error counts only when it is neither null nor empty; otherwise the success popup
			// is shown.
			if( result.Error != null && result.Error != string.Empty )
			{
				PopupButton button1 = new PopupButton("OKAY");
				ScreenManager.Instance.CreateMiniPopup(iLoc.T("lblImagePostFail") + result.Error, button1);
			}
			else
			{
				PopupButton button1 = new PopupButton("OKAY");
				ScreenManager.Instance.CreateMiniPopup(iLoc.T("lblImagePostSuccess"), button1);
				
			}
		}, wwwForm);
	}
	
	public void Logout()
	{
		if (FB.IsLoggedIn)
		{
			FB.LogOut();
		}
		// The saved id is removed even when no session exists, so the next launch won't attempt an
		// automatic login.
		PlayerPrefs.DeleteKey(PlayerPrefKeys.FacebookId);

		PopupButton button1 = new PopupButton("OKAY");
		ScreenManager.Instance.CreateMiniPopup( iLoc.T("lblLoggedOutOfFacebook"), button1);
	}

	public void GetAppFriends(System.Action<IResult> callback=null)
	{
		ResultCallback = callback;

    	FB.API("me/friends", HttpMethod.GET, HandleResult);
	}

	protected void HandleResult (IResult result)
	{
		if(ResultCallback != null)
		{
			// The caller's callback runs first, even for a null result, before any parsing.
			ResultCallback(result);
		}

		if (result == null)
		{
			return;
		}

		List<FacebookManager.Friend> resultFriends = new List<FacebookManager.Friend> ();
		if (result.ResultDictionary != null && result.ResultDictionary.ContainsKey("data")) {			
			var myFriends = (List<object>)result.ResultDictionary ["data"];
			foreach (object obj in myFriends) {
				// Each data entry is read as a dictionary, and only its id and name are taken.
				var Userinfo = obj as Dictionary<string, object>;
				if (Userinfo != null) {
					
					FacebookManager.Friend fbFriend = new FacebookManager.Friend ();
					foreach (KeyValuePair<string, object> kvp in Userinfo) {
						if (kvp.Key == "id") {
							fbFriend.Id = kvp.Value.ToString ();
						} else if (kvp.Key == "name") {
							fbFriend.Name = kvp.Value.ToString ();
						}
						
						if (fbFriend.Id != null && fbFriend.Name != null) {
							resultFriends.Add (fbFriend);
						}
					}
				}
			}
		}		
	}
	
	public void LogInAppPurchase(int amount, string currency, string productId)
	{
		Dictionary<string, object> parms = new Dictionary<string, object>();
		parms["product_id"] = productId;
		// Logging an implicit in-app-purchase event with parameters added.
		float purchaseValue = amount / 100f ;
		FB.LogPurchase(purchaseValue, currency, parms);
	}

	public void LogSoftPurchase(int amount, string currency, string category, string productId)
	{
		Dictionary<string, object> parms = new Dictionary<string, object>();
		parms["category"] = category;
		parms["productId"] = productId;
		// Logging an implicit in-app-purchase event with parameters added.
		float purchaseValue = amount;
		FB.LogPurchase(purchaseValue, currency, parms);
	}

	public void LogLowPremiumBalance(int balance)
	{
		// Submit an App event when the player is low on premium currency
		FB.LogAppEvent("low_premium_balance", balance);
	}
}
