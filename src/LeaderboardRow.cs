// One entry on the online stakes leaderboard: rank, nickname, tier, score, country, boat colours and the
// profile picture (asked for through OnPictureRequested). Rank -1 is a blank or unranked row. The player's
// own row is tinted by SetIsYou; clicking a filled row opens the user popup with the row's UserMetadata.
using System;
using UnityEngine;

public class LeaderboardRow : MonoBehaviour
{
	// What the row knows about the user it shows; the user popup displays it.
	public class UserMetadata : LeaderboardInterface.Metadata
	{
		public int rank;
		public long score;
		public string countryCode;
	}

	public static event Action<string, Action<string, Texture2D>> OnPictureRequested;

	public UILabel RankLabel;
	public UILabel NameLabel;
	public UILabel TierLabel;
	public UILabel ScoreLabel;
	public UILabel CountryLabel;
	public UITexture ProfilePicture;
	public UISprite Background;
	public GameObject YouMarker;
	public UISprite[] BoatColors;	// BoatColors0..3: team, shell, trim, oar

	private UserMetadata _metadata;
	private bool _hasDefaultColor;
	private Color _defaultColor;

	public void SetData(int rank, string nickName, int tier, long score, string teamColor, string teamTexture, string shellColor, string shellTexture, string trimColor, string trimTexture, string oarColor, string oarTexture, string countryCode, string profilePicUrl)
	{
		UserMetadata m = new UserMetadata();
		m.rank = rank;
		m.nickName = nickName;
		m.tier = tier;
		m.score = score;
		m.teamColor = teamColor;
		m.teamTexture = teamTexture;
		m.shellColor = shellColor;
		m.shellTexture = shellTexture;
		m.trimColor = trimColor;
		m.trimTexture = trimTexture;
		m.oarColor = oarColor;
		m.oarTexture = oarTexture;
		m.countryCode = countryCode;
		m.profilePicUrl = profilePicUrl;
		_metadata = m;

		SetText(RankLabel, rank > 0 ? rank.ToString() : "-");
		SetText(NameLabel, nickName);
		SetText(TierLabel, tier > 0 ? (string)iLoc.T("Tier") + " " + tier : string.Empty);
		SetText(ScoreLabel, score >= 0 ? score.ToString("#,0") : "-");
		SetText(CountryLabel, countryCode);

		string[] colors = { teamColor, shellColor, trimColor, oarColor };
		for (int i = 0; BoatColors != null && i < BoatColors.Length && i < colors.Length; i++)
		{
			if (BoatColors[i] != null)
			{
				bool hasColor = !string.IsNullOrEmpty(colors[i]);
				BoatColors[i].gameObject.SetActive(hasColor);
				if (hasColor)
				{
					BoatColors[i].color = TTUtils.StringToColor(colors[i]);
				}
			}
		}

		// back to a plain row until SetIsYou says otherwise
		if (Background != null)
		{
			if (!_hasDefaultColor)
			{
				_defaultColor = Background.color;
				_hasDefaultColor = true;
			}
			Background.color = _defaultColor;
		}
		if (YouMarker != null)
		{
			YouMarker.SetActive(false);
		}

		if (ProfilePicture != null)
		{
			ProfilePicture.mainTexture = null;
			if (!string.IsNullOrEmpty(profilePicUrl) && OnPictureRequested != null)
			{
				OnPictureRequested(profilePicUrl, OnPictureLoaded);
			}
		}
	}

	// showMarker: also show the "you" marker (the entry inside the list; the pinned row is always you)
	public void SetIsYou(Color32 color, bool showMarker = true)
	{
		if (Background != null)
		{
			if (!_hasDefaultColor)
			{
				_defaultColor = Background.color;
				_hasDefaultColor = true;
			}
			Background.color = color;
		}
		if (YouMarker != null)
		{
			YouMarker.SetActive(showMarker);
		}
	}

	// NGUI click on the row
	void OnClick()
	{
		if (_metadata == null || _metadata.rank < 1)
		{
			return;
		}
		ScreenManager.Instance.CreateUserPopup(_metadata, true, new PopupButton("OKAY", null, null));
	}

	private void OnPictureLoaded(string url, Texture2D texture)
	{
		// the row may show someone else by now
		if (this != null && ProfilePicture != null && _metadata != null && _metadata.profilePicUrl == url)
		{
			ProfilePicture.mainTexture = texture;
		}
	}

	private static void SetText(UILabel label, string text)
	{
		if (label != null)
		{
			label.text = text;
		}
	}
}
