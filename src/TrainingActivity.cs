/*
 * Represents one foal-training activity: config values parsed from a '~'-separated line, a state
 * of Unlocked, Locked, InProgress or Complete, and a completion time. Start sets the completion
 * time from the duration, Complete rolls a reward total and spreads it over the foal's four
 * attributes, and Unlock clears both. The state and date property setters mark persistent data
 * dirty, but Initialize and InitFromRecord write the fields directly and do not. WriteToRecord and
 * InitFromRecord convert to and from the save record.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PhotoFinish.Storage;

using String = System.String;
using Double = System.Double;
using TimeSpan = System.TimeSpan;


public class TrainingActivity
{
	public string TrainingId;
	public string TrainingLocTitle;
	public int TrainingTimeSecs;
	public int TrainingCostCash;	
	public int TrainingCostPremium;
	public int TrainingRewardTotal;
	public MysteryBox Reward;
	
	
	public float[] TrainingRewards;
	public enum State
	{
		 /// <summary>
		 /// NotStarted shares Unlocked's value, so a saved "NotStarted" parses to Unlocked.
		 /// </summary>
		 Unlocked, Locked, InProgress, Complete, NotStarted = Unlocked
	}


	private State _state;
	private TTDateTime _completionDate;

	public State TrainingState {
		get { return _state; }
		set { _state = value; PersistentData.SetDirty( false  ); }
	}

	public TTDateTime CompletionDate{
		get { return _completionDate; }
		set { _completionDate = value; PersistentData.SetDirty( false  ); }
	}

	public TimeSpan TimeUntilCompletion {
		 
		// Negative once the completion date has passed; TimeIsUp is true from that moment on.
		get { return CompletionDate - TTDateTime.Now; }
	}

	public bool TimeIsUp {
		get { return TimeUntilCompletion.TotalSeconds <= 0; }
	}
	
	public TrainingActivity ()
	{
		
	}
	
	public void Initialize(string config)
	{
		// Field layout: id~title~seconds~rewardTotal~cash~premium; fewer than six fields throws.
		// Field 3 feeds both the reward total and the mystery box class index.
		string[] configArray = config.Split(new[] { '~' });
		TrainingId = configArray[0];
		TrainingLocTitle = configArray[1];
		TrainingTimeSecs = Helpers.SafeInt(configArray[2], 0);
		TrainingRewardTotal = Helpers.SafeInt(configArray[3], 0);
		Reward = GenerateMysteryBoxFromClassIndex( Helpers.SafeInt(configArray[3], 0));
		TrainingCostCash = Helpers.SafeInt(configArray[4], -1);
		TrainingCostPremium= Helpers.SafeInt(configArray[5], -1);
		
		// set defaults
		_state = State.Unlocked;
		_completionDate = null; // no date yet;
		TrainingRewards = null;
	}
	
	MysteryBox GenerateMysteryBoxFromClassIndex(int idx)
	{
		MysteryBox mb = new MysteryBox ();
		mb.Id = "mysteryBox" + idx;
		mb.Class = (CollectibleClass)idx;
		return mb;
	}
	
	public void InitFromRecord(TrainingActivityRecord activityRecord)
	{
		// A missing state keeps the current one, and a name Enum.Parse rejects falls back to
		// Unlocked.
		string recState = RecordUtils.GetValueOrDefault(activityRecord.state, _state.ToString());
		
		try {
			_state = (State)Enum.Parse(typeof(State), recState);
		} catch (ArgumentException) {
			_state = State.Unlocked;
		}
		
		_completionDate = RecordUtils.GetValueOrDefault( activityRecord.completionDate, _completionDate);
		
		// if null, then reset to null, otherwise take the record version
		if ( activityRecord.rewards == null) {
			TrainingRewards = null;
			
		} else {			
			// Always four entries: a record with fewer leaves zeros, and one with more than four
			// throws.
			TrainingRewards = new float[4];
			for ( int i = 0; i < activityRecord.rewards.Length; ++i ) {
				TrainingRewards[i] = activityRecord.rewards[i];
			}
		}
	}
	
	public TrainingActivityRecord WriteToRecord()
	{
		TrainingActivityRecord retVal = new TrainingActivityRecord();
	
		retVal.completionDate = RecordUtils.Serialize( CompletionDate );
		retVal.state = TrainingState.ToString();

		if ( TrainingRewards != null ) {
			retVal.rewards = new float[TrainingRewards.Length];
			for ( int i = 0; i < TrainingRewards.Length; ++i ) {
				retVal.rewards[i] = TrainingRewards[i];
			}
		}
		
		return retVal;
	}
	
	// activity related control functions
	public void Start()
	{
		CompletionDate = TTDateTime.Now.AddSeconds(TrainingTimeSecs);
		TrainingState = State.InProgress;		
	}
	
	public void Complete()
	{
		TrainingState = State.Complete;
		// Integer Random.Range excludes the maximum, so the roll is −1, 0 or 1; a total of 5
		// becomes 4 to 6, and never less than 0.
		int random = UnityEngine.Random.Range(-1,2);
		int finalReward = Math.Max(0, TrainingRewardTotal + random);
		TrainingRewards = DistributeTrainingRewardsFromBase( finalReward );
	}
	
	public void Unlock()
	{		
		TrainingState = State.Unlocked;
		TrainingRewards = null;
		CompletionDate = null;
	}
	
	public void Lock()
	{		
		// UpdateLocks calls this only on Unlocked activities; any other state throws.
		if ( TrainingState != State.Unlocked) {
			throw new InvalidOperationException("Unlocked states are the only ones that should be locked");
		}
		TrainingState = State.Locked;
	}

	/// <summary>
	/// Deals one point at a time in turn across the four attributes, skipping those whose current
	/// value plus allocation has reached the maximum. Example: 5 points with room everywhere gives
	/// 2,1,1,1. Stops when points run out or all four are marked maxed, and any leftover is
	/// dropped; with no foal it returns all zeros.
	/// </summary>
	float[] DistributeTrainingRewardsFromBase( int amount )
	{
		int attrCnt = 4;
		float[] distributed = new float[attrCnt];
		bool[] maxed = new bool[attrCnt];
		
		//grab foal
		Horse foal = UserHorseManager.GetFoalIfExists();
	
		if(foal != null){
			int curIdx = 0;
			while( amount > 0 ) {	
			
				float horseMax = GetMaxFoalAttributeFromIndex(curIdx, foal);
				float horseCur = GetCurFoalAttributeFromIndex(curIdx, foal); //getcurrentattr
				//start distributing
				if ( horseCur + distributed[curIdx] < horseMax ) {					
					distributed[curIdx] += 1f;
					amount -= 1;
				} else {
					maxed[curIdx] = true;
				}
				// An attribute counts as maxed only after it has been visited and found full, so
				// this can end the loop only after all four have been checked.
				bool exaustedAll = true;
				foreach ( bool val in maxed ) {
					if (val == false) {
						 exaustedAll = false;
					}
				}
				if ( exaustedAll == true ) {
					break;
				}
				
				curIdx ++;
				if ( curIdx == attrCnt ) {
					curIdx = 0;
				}
			}
			
			Logger.Debug("<color=yellow>Distributed: "+string.Format("{0},{1},{2},{3}", distributed[0],distributed[1],distributed[2],distributed[3])+"</color>");
		}
		return distributed;
	}
	/// <summary>
	/// An index outside 0–3 returns 0.
	/// </summary>
	private float GetCurFoalAttributeFromIndex( int attrIdx, Horse foal )  {
		float retVal = 0f;
			switch(attrIdx){
				case 0:
					retVal = foal.attr1;
					break;
				
				case 1:
					retVal = foal.attr2;
					break;
					
				case 2:
					retVal = foal.attr3;
					break;
				
				case 3:
					retVal = foal.attr4;
					break;
			}
			return retVal;
	}
	
	private float GetMaxFoalAttributeFromIndex( int attrIdx, Horse foal ) {
		float retVal = 0f;
		switch(attrIdx) {
		case 0:
			retVal = foal.maxAttr1;
			break;
			
		case 1:
			retVal = foal.maxAttr2;
			break;
			
		case 2:
			retVal = foal.maxAttr3;
			break;
			
		case 3:
			retVal = foal.maxAttr4;
			break;
		}
		return retVal;
	}
}
