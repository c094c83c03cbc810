/*
 * Drives one racer along its lane: it derives speed settings from the horse's attributes, moves it
 * toward waypoints each physics step and handles whip boosts and post-race animation. While
 * active, each FixedUpdate accelerates to top speed, then switches for good to a decaying phase
 * where speed drops and whips push it back up. A finish reserve starts at top speed and is spent
 * by each whip, and whips stop boosting once it runs out. A user whip fires a static event that
 * makes each active computer racer whip after a short random delay, with an efficiency scaled by
 * dynamic difficulty. SetupHorse must run before the horse runs, because movement reads the
 * waypoints and speeds it sets.
 */
using UnityEngine;
using System.Collections;

public class HorseController : MonoBehaviour
{
	/// <summary>
	/// Local Z the horse is snapped to at the gate.
	/// </summary>
	private const float GATE_Z_POS = 360;
	
	public delegate void WhipCompleteHandler( float efficiency );
	public static event WhipCompleteHandler OnUserWhip;
	
	public bool IS_USER_HORSE;
	
	public Collider nose;
	public int laneNumber;
	private float _elapsed;
	private bool _isDecaying;
	private bool _isActive;
	private bool _isLeaning;
	private bool _isRaceComplete;
	public float _physics_cur_speed;
	public float _physics_top_speed;
	public float _physics_acceleration;
	public float _physics_finish_drip;
	private float _physics_top_speed_decay = 0.01f; // how much speed decays once they get to full speed
	/// <summary>
	/// Finish reserve: reset to top speed in SetupHorse, reduced by every whip, grown each step by
	/// the drip fraction while positive, and shown on the stamina bar relative to top speed.
	/// </summary>
	public float _physics_cur_finish = 1.0f;
	/// <summary>
	/// Speed added over about 90 frames by a whip at full efficiency.
	/// </summary>
	private float _physics_whip_speed_boost = 3.2f;
	/// <summary>
	/// Reserve cost of a whip; it grows by the additive after each boosting whip, e.g. 0.65, then
	/// 0.70, then 0.75.
	/// </summary>
	private float _physics_whip_finish_drop = 0.65f;
	private float _physics_whip_finish_drop_additive = 0.05f;
	/// <summary>
	/// Raised on the user's final turn; lifts the speed cap used in FixedUpdate.
	/// </summary>
	private float _physics_extra_finish = 0;
	
	public Transform HorseTransform;
	public BoatAppearanceHelper AppearanceHelper;
	public Transform HelperContainer;
	
	public string HORSE_NAME = "Horse Name";
	
	private Horse _horse;

	public GameObject Confetti;
	public GameObject UserIndicator;
	
	public Animator BoatAnimator;

	private Transform[] _waypoints;
	private Transform _curwaypoint;
	private int _waypointIdx;
	private Vector3 _moveDir;
	private Vector3 _moveVec;
	private Quaternion _lookRotation;
	private Quaternion normalizedLookQuat;
	/// <summary>
	/// Fraction of lane waypoints passed, set in AdjustForWaypoints.
	/// </summary>
	private float _curRaceProgressPct;
	public bool DidWinRace;
	/// <summary>
	/// Remembers whether physics was running when paused, so ResumePhysics restarts only a horse
	/// that was moving.
	/// </summary>
	private bool _wasActive;
	
	public void SetupHorse( Horse horse, int laneNum, bool isUserHorse=false )
	{
		this._horse = horse;
		
		HORSE_NAME = horse.name;

		// attr1 maps onto the top-speed range and attr2 onto the acceleration range; acceleration
		// is added once per fixed step.
		_physics_top_speed = Helpers.instance.MapRange( this._horse.attr1, Tunables.ATTR1_MIN, Tunables.ATTR1_MAX, Tunables.HORSE_PHYSICS_MIN_TOPSPEED, Tunables.HORSE_PHYSICS_MAX_TOPSPEED);
		_physics_acceleration	= Helpers.instance.MapRange( this._horse.attr2, Tunables.ATTR2_MIN, Tunables.ATTR2_MAX, Tunables.HORSE_PHYSICS_MIN_ACCEL, Tunables.HORSE_PHYSICS_MAX_ACCEL);
		_physics_cur_finish = _physics_top_speed;
		// Full-length races halve decay, whip boost and whip cost; both branches below halve the
		// same values.
		if ( UserDataManager.Instance!=null && UserDataManager.Instance._activeMission.length == RaceType.RaceLength.FULL ) {
			_physics_top_speed_decay /= 2f;
			_physics_whip_speed_boost /= 2f;
			if (isUserHorse) {
				_physics_whip_finish_drop /= 2f;
				_physics_whip_finish_drop_additive /= 2f;
			} else {
				_physics_whip_finish_drop /= 2f;
				_physics_whip_finish_drop_additive /= 2f;
			}
		}
		
		if (AppearanceHelper != null) {
			AppearanceHelper.SetAppearanceFromBoat(horse);
		} else {
			Logger.Warning("Didn't set colors textures, because AppearanceHelper on " + horse.name + " is null");
		}
		
		this.laneNumber = laneNum;

		if ( LaneManager.Instance != null ) {
			LaneManager.Instance.SetHorseToLaneNumber(laneNumber, this.HorseTransform);
			this._waypoints = LaneManager.Instance.GetLaneTransformsFromLaneNumber( laneNumber );
			// Waypoint 0 is the lane start, and the horse is placed on it.
			this._curwaypoint = _waypoints[0];
			
			transform.position = _curwaypoint.position;
		} else {
			Logger.Error("Failed to find LaneManager.Instance for some lame ass reason. Setting up "+horse.name+" in lane "+laneNumber);
		}
	}

	void Awake()
	{
		// Every controller subscribes, the user's included; OnUserWhipComplete filters out the
		// user horse, and OnDestroy unsubscribes so the static event holds no destroyed objects.
		OnUserWhip += OnUserWhipComplete;
		
		// IS_USER_HORSE is read here in Awake, so it must be set on the object beforehand;
		// SetupHorse's isUserHorse argument does not set it.
		if ( IS_USER_HORSE ) {
			InGameCameraManager.OnCameraSwitched += InGameCameraManager_OnCameraSwitched;
		}
	}

	void InGameCameraManager_OnCameraSwitched (bool isBroadcast)
	{
		if ( UserIndicator != null ) {
			// The broadcast camera gets a larger indicator placed higher.
			if ( isBroadcast ) {
				UserIndicator.transform.localScale = Vector3.one * 0.6f;
				UserIndicator.transform.localPosition = new Vector3(0,2.87f,5.363f);
			} else {
				UserIndicator.transform.localScale = Vector3.one * 0.25f;
				UserIndicator.transform.localPosition = new Vector3(0,1.278f,5.363f);
			}
		}
	}

	void OnDestroy()
	{
		OnUserWhip -= OnUserWhipComplete;
		
		if ( IS_USER_HORSE ) {
			InGameCameraManager.OnCameraSwitched -= InGameCameraManager_OnCameraSwitched;
		}
	}

	public static void RaiseUserWhip( float efficiency )
	{
		if (OnUserWhip != null) {
			OnUserWhip(efficiency);
		}
	}
	
	void OnUserWhipComplete(float userEfficiency)
	{	
		// Only computer horses respond; the 0–0.2 s delay staggers their whips.
		if ( gameObject != null && this!=null && gameObject.activeSelf  && !IS_USER_HORSE ) {
			float delay = UnityEngine.Random.Range(0, 0.2f);
			var boostEfficiency = DetermineCpuBoostEfficiency(userEfficiency);
			StartCoroutine(DelayedHorseWhip(boostEfficiency, delay));
		}
	}

	float DetermineCpuBoostEfficiency(float userWhipEfficiency)
	{
		float userAttrPct =  HorseManager.Instance.GetUserAttributePercent();
		// Example: user attribute percent 0.8 with fudge 25 gives 0.8 − 0.2 = 0.6, advantage 0.4,
		// a bonus between 0 and 0.4, and a user efficiency of 1 becomes 1 to 1.4.
		float dynamicDifficultyPct = userAttrPct - (userAttrPct * FTUEManager.Instance.GetDynamicDifficultyFudge() / 100.0f);
		float cpuAdvantage = 1f - dynamicDifficultyPct;
		float efficiencyBonus = UnityEngine.Random.Range(0, cpuAdvantage);
		
		// A negative advantage, when the dynamic percent exceeds 1, draws the bonus from a
		// negative range, so the computer horse whips weaker than the user.
		if ( cpuAdvantage < 0 ) {
			efficiencyBonus = UnityEngine.Random.Range(cpuAdvantage, 0);
		}

		float cpuWhipEfficiency = userWhipEfficiency + (userWhipEfficiency * efficiencyBonus);	
		
		Logger.Info(HORSE_NAME+" : whip at "+cpuWhipEfficiency+"(user is at "+userWhipEfficiency+"), cpu adv:"+cpuAdvantage+", dynamicPct:"+dynamicDifficultyPct, "cyan");
		return cpuWhipEfficiency;
	}

	void Start()
	{
		if ( Confetti != null ) {
			Confetti.SetActive(false);
		}
	}
	
	public Horse GetHorse()
	{
		return _horse;
	}

	public void HorseIdle()
	{	
		this._isActive = false;
		if ( BoatAnimator ) {
			BoatAnimator.SetTrigger("idle");
		}
	}	
	
	public void WalkToGate()
	{
		if ( BoatAnimator ) {
			BoatAnimator.SetTrigger("idle");
		}
	}

	public void SnapIntoGateWithGateCloseSound()
	{
		SnapIntoGate(true);
	}
	public void SnapIntoGate( bool playSound = false )
	{
		if ( gameObject != null && this != null ) {
			AudioManager.instance.StopTrot();
			// Keeps the lane's X, zeroes Y and snaps Z to the gate.
			transform.localPosition = new Vector3(transform.localPosition.x, 0, GATE_Z_POS);
			HorseIdle();
			// The gate sound plays only in "Warmup Race" missions.
			if ( playSound && UserDataManager.Instance._activeMission.type == "Warmup Race" ) {
				AudioManager.instance.PlayGateClose();
			}
		}
	}	

	void Gallop()
	{
		// Varies animation speed by up to 15% so the horses don't row in step.
		float animSpeed = 1f + UnityEngine.Random.Range(-0.15f, 0.15f);
		if ( BoatAnimator ) {
			BoatAnimator.SetTrigger("row");
			BoatAnimator.speed = animSpeed;
		}
	}
	
	public void PausePhysics()
	{
		_wasActive = _isActive;
		_isActive = false;
	}

	public void ResumePhysics()
	{
		if ( _wasActive ) {
			_isActive = true;
		}
	}
	public void HorseRun()
	{	
		// The nose collider is on only while running; HorseDone turns it off.
		nose.enabled = true;
		this._isActive = true;
		this.Gallop();
		
		if ( null != UserIndicator && IS_USER_HORSE ) {
			UserIndicator.SetActive(true);
			
			Transform ufo = UserIndicator.transform.GetChild(0);
			if ( ufo != null ) {
				UIUtils.PunchScale(ufo.gameObject, new Vector3(0.1f,0.1f,0.1f), 0.3f);
			}
		}
	
	}

	public void HorseDone()
	{	
		nose.enabled = false;
		this._isRaceComplete = true;
		if ( UserIndicator != null ) {
			UserIndicator.SetActive(false);
		}

		BoatAnimator.SetTrigger("idle");
		BoatAnimator.speed = UnityEngine.Random.Range(0.8f,1.2f);
	}
	
	public void UserHorseWhip( float pctEfficient )
	{
		RaiseUserWhip(pctEfficient);
		// The user horse whips at once with its own efficiency, and the event makes the computer
		// horses follow.
		StartCoroutine(DelayedHorseWhip(pctEfficient, 0));
	}
	
	/// <summary>
	/// Whips do nothing before the decaying phase. The cost is taken from the reserve even when the
	/// boost fails. Example: reserve 1.0, cost 0.65 leaves 0.35 and boosts; the next cost 0.70
	/// leaves −0.35 with no boost, and FixedUpdate pins the reserve to 0.
	/// </summary>
	IEnumerator DelayedHorseWhip( float pctEfficient = 1, float delay = 0 ) 
	{
		yield return new WaitForSeconds(delay);
		
		if ( this._isDecaying ) {
			this._physics_cur_finish -= this._physics_whip_finish_drop;
			if ( this._physics_cur_finish > 0 ) {
				StartCoroutine( DoWhipBoost(this._physics_whip_speed_boost * pctEfficient) );
				this._physics_whip_finish_drop += this._physics_whip_finish_drop_additive;
			}
		}
	}

	/// <summary>
	/// Adds the boost in 90 equal steps, one per frame, e.g. 3.2 gives about 0.036 per frame,
	/// stopping early once speed reaches top speed; the step that crosses it can overshoot until
	/// FixedUpdate clamps.
	/// </summary>
	IEnumerator DoWhipBoost( float boostAmt )
	{
		float toApply = boostAmt/90f ; // a little over a second
		float applied = 0;
		
		bool maxed = false;
		while( applied < boostAmt && !maxed ) {
			applied += toApply;
			this._physics_cur_speed += toApply;
			
			if ( _physics_cur_speed >= _physics_top_speed ) {
				maxed = true;
			}
			
			yield return new WaitForEndOfFrame();
		}
	}
	
	/// <summary>
	/// Computer horses whip every 1.5–5 s at 85–100% efficiency, only while active and decaying,
	/// and only if the whip button is active; the loop runs until the object is destroyed.
	/// </summary>
	IEnumerator AiWhipCheck()
	{
		if ( !IS_USER_HORSE && FTUEManager.Instance.IsWhipButtonActive() ) {
			while( this!=null && gameObject != null ) {
				float randSecs = UnityEngine.Random.Range(1.5f,5.0f);
				yield return new WaitForSeconds(randSecs);
				
				if ( this._isActive  && this._isDecaying ) {
					float pctEfficient = UnityEngine.Random.Range(0.85f,1);
					StartCoroutine(DelayedHorseWhip( pctEfficient, 0 ));
				}
			}	
		}
	}

	void FixedUpdate()
	{
		if ( _isActive ) {
			AdjustForWaypoints();
			
			_elapsed += Time.fixedDeltaTime;
			// Decaying: lose a fixed amount per step, clamped between 5 and the cap. Below the
			// cap: add acceleration. At the cap: pin to it and enter the decaying phase.
			if ( _isDecaying ) {
				_physics_cur_speed -= _physics_top_speed_decay;
				_physics_cur_speed = Mathf.Clamp(_physics_cur_speed, 5,_physics_top_speed + _physics_extra_finish);
				
			} else if (_physics_cur_speed < _physics_top_speed + _physics_extra_finish ) {
				_physics_cur_speed += this._physics_acceleration;
			} else {
				_physics_cur_speed = _physics_top_speed + _physics_extra_finish;
				// Nothing resets _isDecaying, so the decaying phase lasts for the rest of the
				// race.
				if ( !_isDecaying ) {
					_isDecaying = true;
				}
			}
			if ( _physics_cur_finish > 0) {
				// Compounding growth: the reserve is multiplied by 1 + drip each step, e.g. drip
				// 0.001 adds 0.1% per step.
				_physics_cur_finish += _physics_cur_finish * _physics_finish_drip;
			} else {
				_physics_cur_finish = 0;
			}
			
			TranslateHorse(Time.fixedDeltaTime);
		}
		
	}

	private void AdjustForWaypoints()
	{
		if (HorseTransform!=null && _curwaypoint!=null ) {
			// Within 2 units of the current waypoint the target moves on, wrapping to 0 after the
			// last; progress is index over count, e.g. index 5 of 10 gives 0.5, and a wrap resets
			// it to 0.
			if ( Vector3.Distance(_curwaypoint.transform.position, transform.position) < 2 ) {
				_waypointIdx += 1;
				if ( _waypointIdx > _waypoints.Length - 1) {
					_waypointIdx = 0; // we've reached the end of the lane, back to beginning
				}
				_curwaypoint = _waypoints[_waypointIdx];
				_curRaceProgressPct = (float)_waypointIdx / (float)_waypoints.Length;
			}
		}
	}

	public float GetRaceProgress()
	{
		return _curRaceProgressPct;
	}

	public bool IsHorseLeaning()
	{
		return _isLeaning;
	}
	/// <summary>
	/// Only transitions count, and calls after the race are ignored. Leaving a lean on the final
	/// turn as the user horse raises the cap by 4 + tier and multiplies the whip boost by 1.6 +
	/// 0.05·tier; at tier 2 that is +6 and ×1.7.
	/// </summary>
	public void SetHorseLeaning( bool shouldLean, bool isFinalTurn=false )
	{
		if ( !_isRaceComplete) {
			if ( !_isLeaning && shouldLean ) {
				_isLeaning = true;
			} else if ( _isLeaning && !shouldLean ) {
				_isLeaning = false;
				shouldLean = false;
				
				if ( IS_USER_HORSE && isFinalTurn ) {
					_physics_extra_finish = 4+_horse.tier;
					_physics_whip_speed_boost *= 1.6f+(0.05f*_horse.tier);
				}
			}
		}
	}

	private void TranslateHorse( float delta )
	{
		// Moves toward the current waypoint at current speed times delta.
		_moveDir = _curwaypoint.transform.position - transform.position;
		_moveVec = ( _moveDir.normalized * _physics_cur_speed ) * delta;
		transform.position += _moveVec;
		
		if ( IS_USER_HORSE && SpeedBar.Instance!=null) {
			// The speed bar gets speed over top speed and the stamina bar the reserve over top
			// speed; StaminaBar.Instance is expected whenever SpeedBar.Instance exists.
			SpeedBar.Instance.SetSpeed( _physics_cur_speed/_physics_top_speed, _physics_cur_speed );
			StaminaBar.Instance.SetStamina( _physics_cur_finish/_physics_top_speed );
		}
	}

	public void DoPostRaceReactions()
	{
		if ( gameObject.activeSelf ) {
			if ( UserIndicator != null ) {
				UserIndicator.SetActive(false);
			}
			

			if ( UserDataManager.Instance != null && UserDataManager.Instance._activeMission != null ) {
				// Confetti appears only for "Major Event" and "Championship" missions.
				if ( UserDataManager.Instance._activeMission.type == "Major Event" || UserDataManager.Instance._activeMission.type == "Championship" ) {
					ShowConfetti();
				}
			}
			
			if ( BoatAnimator != null ) {
				if ( DidWinRace ) {
					BoatAnimator.SetTrigger("celebrate");
				} else {
					BoatAnimator.SetTrigger("dejected");
				}
			}
			// A slow post-race speed; if physics is still active and decaying, the next
			// FixedUpdate clamps it up to at least 5.
			this._physics_cur_speed = UnityEngine.Random.Range(2f, 5f);
			
			// HorseDone has set _isRaceComplete by then, and SetHorseLeaning ignores calls after
			// the race.
			SetHorseLeaning(false);
		}
		
	}
	
	public void ShowConfetti()
	{
		if ( Confetti != null ) {
			Confetti.SetActive(true);
		}
	}
}
