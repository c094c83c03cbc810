/*
 * Holds the catalogue of training activities keyed by id, built from newline-separated config
 * text, and keeps only one activity running at a time by locking every unlocked activity while any
 * is in progress. LoadActivityData must run before any other method, because it creates the
 * dictionary that all the others read. Starting, completing and unlocking go through here so that
 * locks are recomputed after each state change. Saving writes only in-progress and complete
 * activities, and loading applies saved state to activities already loaded from config.
 */
using System.Collections.Generic;
using System;

public class FoalTrainer
{
	/// <summary>
	/// Null until LoadActivityData builds it; keyed by TrainingId, so a later config line with the
	/// same id replaces an earlier one.
	/// </summary>
	Dictionary<string, TrainingActivity> TrainingActivities;
	
	public FoalTrainer()
	{
	}

	public void WriteRecord(MainRecord record)
	{
		record.trainingManager = new TrainingManagerRecord ();
		
		// save only the important activities
		record.trainingManager.inProgressTraining = new Dictionary< string, TrainingActivityRecord> ();
		// Unlocked and Locked activities are not saved; on load they keep the Initialize default
		// of Unlocked and UpdateLocks recomputes any locking.
		foreach ( var act in TrainingActivities.Values ) {
			if ( act.TrainingState == TrainingActivity.State.InProgress || act.TrainingState == TrainingActivity.State.Complete ) {
				var actRec = act.WriteToRecord ();
				record.trainingManager.inProgressTraining.Add (act.TrainingId, actRec);
			}
		}
	}

	public void ReadRecord( MainRecord record )
	{
		// With no saved training section, every activity keeps the defaults set by
		// LoadActivityData.
		if (record.trainingManager == null) {
			return;
		}
		
		// Initialize self with data in MainRecord...
		foreach ( var kvp in record.trainingManager.inProgressTraining ) {
			var activityID = kvp.Key;
			var activityRec = kvp.Value;
			
			if ( TrainingActivities.ContainsKey(activityID) ) {
				var act = TrainingActivities[activityID];
				act.InitFromRecord(activityRec);
			} else {
				Logger.Error("Oh No!  We loaded in an activity that isn't in our data: "+activityID);
			}
			// Runs once per saved entry inside the loop, so an empty saved dictionary leaves locks
			// uncomputed.
			UpdateLocks();
		}
		
	}

	public void LoadActivityData(string testStr="")
	{
		string inactivityText = string.Empty;
		// A non-empty test string takes precedence over the text asset; with neither, the text
		// stays empty and splits into one empty line, giving no activities.
		if ( testStr != string.Empty ) {
			inactivityText = testStr;
		} else if ( TextAssetManager.Instance != null && TextAssetManager.Instance.TRAINING_ACTIVITY_DATA != null ) {
			inactivityText = TextAssetManager.Instance.TRAINING_ACTIVITY_DATA.text;
		}

		// "\n"[0] is the character '\n'; if that yields a single line, the text is split on '\r'
		// instead, and with "\r\n" endings each line keeps a trailing '\r'.
		string[] lines = inactivityText.Split("\n"[0]);
		if (lines.Length == 1) {
			lines = inactivityText.Split("\r"[0]);
		}

		TrainingActivities = new Dictionary<string,TrainingActivity>();
		foreach(string config in lines) {
			// Skips blank lines such as the one after a trailing newline.
			if (config.Length > 0 ) {
				TrainingActivity act = new TrainingActivity();
				act.Initialize(config);
				TrainingActivities[act.TrainingId] = act;
			}
		}
	}

	/// <summary>
	/// Two passes: the first finds whether any activity is InProgress, the second locks every
	/// Unlocked activity if so, or unlocks every Locked one if not. Complete activities are
	/// untouched either way. Example: A InProgress, B Unlocked, C Complete gives B Locked; once A
	/// completes, B is unlocked again.
	/// </summary>
	void UpdateLocks() // locks stuff that shouldn't be started if something else is in progress
	{
		bool foundInProgress = false;
		foreach (TrainingActivity act in TrainingActivities.Values) 	{
			if ( act.TrainingState == TrainingActivity.State.InProgress ) {
				foundInProgress = true;
			}
		}

		foreach (TrainingActivity act in TrainingActivities.Values) {

			if ( foundInProgress ) {
				if ( act.TrainingState == TrainingActivity.State.Unlocked ) {
					act.Lock();
				}
			} else {
				if ( act.TrainingState == TrainingActivity.State.Locked ) {
					act.Unlock();
				}
			}
		}
	}

	/// <summary>
	/// Unlock runs on every activity whatever its state, clearing rewards and completion dates, and
	/// locks are not recomputed afterwards.
	/// </summary>
	public void UnlockAll() 
	{
		foreach (TrainingActivity act in TrainingActivities.Values) {
			act.Unlock();
		}
	}

	MysteryBox GenerateMysteryBoxFromClassIndex(int idx)
	{
		MysteryBox mb = new MysteryBox ();
		mb.Id = "mysteryBox" + idx;
		mb.Class = (CollectibleClass)idx;
		return mb;
	}

	/// <summary>
	/// The activity's state changes first so that UpdateLocks sees the new state.
	/// </summary>
	public void StartTraining( TrainingActivity activity ) 
	{
		activity.Start();
		UpdateLocks();
	}

	public void CompleteTraining( TrainingActivity activity ) 
	{
		activity.Complete();
		UpdateLocks();
	}

	public void UnlockTraining( TrainingActivity activity ) 
	{
		activity.Unlock();
		UpdateLocks();
	}

	/// <summary>
	/// Returns null for an unknown id instead of throwing.
	/// </summary>
	public TrainingActivity GetActivityFromId(string id)
	{
		TrainingActivity retVal = null;
		if ( TrainingActivities.ContainsKey(id) == true ) {
			retVal = TrainingActivities[id];
		}
		return retVal;
	}

	/// <summary>
	/// Returns the first InProgress activity in dictionary order, or null if none.
	/// </summary>
	public TrainingActivity GetInProgressTrainingActivity() 
	{
		foreach (TrainingActivity act in TrainingActivities.Values) 	{
			if ( act.TrainingState == TrainingActivity.State.InProgress ) {
				return act;
			}
		}
		return null;
	}

	/// <summary>
	/// Stops at the first Complete activity found.
	/// </summary>
	public bool HasCompleteActivity()
	{
		bool retVal = false;
		foreach (TrainingActivity act in TrainingActivities.Values) 	{
			if ( act.TrainingState == TrainingActivity.State.Complete ) {
				retVal = true;
				break;
			}
		}
		return retVal;
	}

}
