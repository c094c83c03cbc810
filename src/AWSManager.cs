// The player's identity (stands in for the Cognito identity, kept locally). The id is
// made once and kept in <persistentDataPath>/identity.json with the sign-ins linked to it. A
// Facebook login links that account and raises OnIdentityChange (fresh credentials), which lets
// PersistentData synchronize.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;

public class AWSManager
{
	public delegate void IdentityChangeHandler();
	public static event IdentityChangeHandler OnIdentityChange;

	private const string FACEBOOK_PROVIDER = "graph.facebook.com";

	private class Identity
	{
		public string identityId;
		public Dictionary<string, string> logins = new Dictionary<string, string>();
	}

	private static AWSManager _instance;
	private Identity _identity;

	public static AWSManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new AWSManager();
			}
			return _instance;
		}
	}

	static AWSManager()
	{
		FacebookManager.OnFacebookLogin += HandleFacebookLogin;
	}

	private AWSManager()
	{
		if (File.Exists(FilePath))
		{
			try
			{
				_identity = JsonConvert.DeserializeObject<Identity>(File.ReadAllText(FilePath));
			}
			catch (Exception e)
			{
				Logger.Error("Could not read the identity file: " + e.Message);
			}
		}
		if (_identity == null || string.IsNullOrEmpty(_identity.identityId))
		{
			_identity = new Identity { identityId = Guid.NewGuid().ToString() };
			Save();
		}
	}

	private static string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, "identity.json"); }
	}

	public string GetCognitoId()
	{
		return _identity.identityId;
	}

	private static void HandleFacebookLogin(string facebookId, string facebookAccessToken)
	{
		Identity identity = Instance._identity;
		if (!string.IsNullOrEmpty(facebookId))
		{
			identity.logins[FACEBOOK_PROVIDER] = facebookId;
			Instance.Save();
		}
		if (OnIdentityChange != null)
		{
			OnIdentityChange();
		}
	}

	private void Save()
	{
		File.WriteAllText(FilePath, JsonConvert.SerializeObject(_identity, Formatting.Indented));
	}
}
