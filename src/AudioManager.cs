// The game's sound player. Music and effects each have an on/off switch kept in
// PlayerPrefs (DeviceSettings); MuteAll/UnmuteAll silence everything for a pause. Clips are loaded
// from Resources/Audio by name (blank placeholders here); the WHIP_* clips are public for the race HUD.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays music and effects through three AudioSources on one object: looping music, one-shot
/// effects, and a single looping effect such as the gallop. Clips are loaded by name and cached.
/// Effects check the sfx switch at play time, while a change of either switch acts immediately
/// through HandleSettingChanged: music on starts it, music off stops it, sfx off stops every
/// effect. Mute keeps sources playing silently, unlike Stop.
/// </summary>
public class AudioManager : MonoBehaviour
{
	public static AudioManager instance;

	private const string MusicSettingKey = "setting.music";
	private const string SfxSettingKey = "setting.sfx";

	public AudioClip WHIP_VERYBAD;
	public AudioClip WHIP_BAD;
	public AudioClip WHIP_GOOD;
	public AudioClip WHIP_PERFECT;

	private AudioSource _music;
	private AudioSource _effects;
	private AudioSource _loopingEffect;
	private readonly Dictionary<string, AudioClip> _clips = new Dictionary<string, AudioClip>();

	public static bool IsMusicEnabled()
	{
		return DeviceSettings.IsEnabled(MusicSettingKey);
	}

	public static bool AreSfxEnabled()
	{
		return DeviceSettings.IsEnabled(SfxSettingKey);
	}

	void Awake()
	{
		instance = this;

		_music = CreateSource(true);
		_effects = CreateSource(false);
		_loopingEffect = CreateSource(true);

		// The whip clips are loaded by name only when none were assigned on the component.
		if (WHIP_VERYBAD == null) WHIP_VERYBAD = Clip("whip_verybad");
		if (WHIP_BAD == null) WHIP_BAD = Clip("whip_bad");
		if (WHIP_GOOD == null) WHIP_GOOD = Clip("whip_good");
		if (WHIP_PERFECT == null) WHIP_PERFECT = Clip("whip_perfect");

		DeviceSettings.OnSettingChanged += HandleSettingChanged;
	}

	void OnDestroy()
	{
		DeviceSettings.OnSettingChanged -= HandleSettingChanged;
		// Clears the static only if it still points here, so a newer instance's reference is kept.
		if (instance == this)
		{
			instance = null;
		}
	}

	private AudioSource CreateSource(bool loop)
	{
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.playOnAwake = false;
		source.loop = loop;
		return source;
	}

	private AudioClip Clip(string clipName)
	{
		AudioClip clip;
		// A missing resource is cached as null too, so it is looked up only once and PlayClip then
		// skips it.
		if (!_clips.TryGetValue(clipName, out clip))
		{
			clip = Resources.Load("Audio/" + clipName, typeof(AudioClip)) as AudioClip;
			_clips[clipName] = clip;
		}
		return clip;
	}

	private void HandleSettingChanged(string settingName, bool isEnabled)
	{
		if (settingName == MusicSettingKey)
		{
			if (isEnabled)
				PlayBackgroundMusic();
			else
				StopBackgroundMusic();
		}
		else if (settingName == SfxSettingKey && !isEnabled)
		{
			// Turning sfx back on starts nothing; the next PlayClip call plays again.
			StopAllSoundEffects();
		}
	}

	#region Playback

	/// <summary>
	/// Plays an effect once, or keeps it looping (until StopTrot/StopAllSoundEffects) when loop is set.
	/// </summary>
	public void PlayClip(AudioClip clip, bool loop = false)
	{
		if (clip == null || !AreSfxEnabled())
			return;

		if (loop)
		{
			_loopingEffect.clip = clip;
			// Only one looping effect exists: starting another replaces the current loop.
			_loopingEffect.Play();
		}
		else
		{
			_effects.clip = clip;
			// One-shot effects share one source, so a new effect cuts off the previous one.
			_effects.Play();
		}
	}

	public void PlayBackgroundMusic()
	{
		// The isPlaying check keeps repeated calls from restarting the track from its beginning.
		if (!IsMusicEnabled() || _music.isPlaying)
			return;
		_music.clip = Clip("music_main");
		_music.Play();
	}

	public void StopBackgroundMusic()
	{
		_music.Stop();
	}

	public void StopAllSoundEffects()
	{
		_effects.Stop();
		_loopingEffect.Stop();
	}

	public void StopTrot()
	{
		_loopingEffect.Stop();
	}

	public void MuteAll()
	{
		SetMute(true);
	}

	public void UnmuteAll()
	{
		SetMute(false);
	}

	private void SetMute(bool mute)
	{
		_music.mute = mute;
		_effects.mute = mute;
		_loopingEffect.mute = mute;
	}

	#endregion
	#region Effects

	public void PlayButtonSound() { PlayClip(Clip("button")); }
	public void PlayPopupOpen() { PlayClip(Clip("popup_open")); }
	public void PlayWhooshSound() { PlayClip(Clip("whoosh")); }
	public void PlayEnergySpend() { PlayClip(Clip("energy_spend")); }
	public void PlayBugleSound() { PlayClip(Clip("bugle")); }
	public void PlayCountdownSound() { PlayClip(Clip("countdown")); }
	public void PlayCountupSound() { PlayClip(Clip("countup")); }
	public void PlayRatingCountupSound() { PlayClip(Clip("rating_countup")); }
	public void PlayTickSound() { PlayClip(Clip("tick")); }
	public void PlayDailyBonusRewind() { PlayClip(Clip("dailybonus_rewind")); }
	public void PlayDingNeigh() { PlayClip(Clip("ding_neigh")); }
	public void PlayHorseSnort() { PlayClip(Clip("snort")); }
	public void PlayGateOpenSound() { PlayClip(Clip("gate_open")); }
	public void PlayGateClose() { PlayClip(Clip("gate_close")); }
	/// <summary>
	/// Uses the looping source, so the gallop keeps playing until StopTrot or StopAllSoundEffects.
	/// </summary>
	public void PlayGallopSound() { PlayClip(Clip("gallop"), true); }
	public void PlayPhotoFinishSound() { PlayClip(Clip("photofinish")); }
	public void PlayWinStinger() { PlayClip(Clip("win_stinger")); }
	public void PlayLoseStinger() { PlayClip(Clip("lose_stinger")); }
	public void PlayZoomSound() { PlayClip(Clip("zoom")); }

	/// <summary>
	/// Plays the crown award sound for the number of crowns won (1 to 3; none below 1).
	/// </summary>
	public void PlayCrownSound(int crowns)
	{
		if (crowns < 1)
			return;
		// Counts above 3 use the three-crown clip: 5 crowns plays "crown3".
		PlayClip(Clip("crown" + Mathf.Min(crowns, 3)));
	}

	#endregion
}
