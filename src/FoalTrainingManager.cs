/*
 * A Unity component that wraps a FoalTrainer as a static singleton and broadcasts started,
 * finished and claimed events for foal training. Awake loads the activity config, so the static
 * accessors work only after it has run. Starting an activity schedules a local notification and
 * starts a coroutine that polls the in-progress activity until its time is up, then completes it
 * and raises the finished event. Claiming adds the activity's rewards to the foal's four
 * attributes and unlocks the activity, which frees the others. Loading through the RecordWriter
 * methods restarts the watcher for any restored in-progress activity.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FoalTrainingManager : MonoBehaviour, RecordWriter 
{
	/// <summary>
	/// Set in Awake; if several instances exist, the last one to wake wins.
	/// </summary>
	public static FoalTrainingManager Instance;
	public delegate void FoalTrainingStartedHandler( TrainingActivity activity );
	public delegate void FoalTrainingFinishedHandler( TrainingActivity activity );	
	public delegate void FoalTrainingClaimedHandler( TrainingActivity activity );	
	public static event FoalTrainingStartedHandler OnFoalTrainingStarted;
	public static event FoalTrainingFinishedHandler OnFoalTrainingFinished;
	public static event FoalTrainingClaimedHandler OnFoalTrainingClaimed;
	
	private FoalTrainer _foalTrainer;
	private IEnumerator _activityWatcher;
	
	void Log(string log)
	{
		Logger.Info("[FoalTrainingManager] " + log, "cyan");
	}

	// Use this for initialization
	void Awake ()
	{	
		Instance = this;
		
		_foalTrainer = new FoalTrainer();
		_foalTrainer.LoadActivityData(string.Empty);
	}
	
	public void WriteRecord(MainRecord record) 
	{
		// RecordWriter interface Save
		_foalTrainer.WriteRecord(record);
	}
	
	/// <summary>
	/// Skips the timer: fills every foal attribute to its maximum and raises finished and claimed
	/// while the activity is still in its old state, then marks it Complete, which also rolls
	/// TrainingRewards. The watcher stops on its next check because the state is no longer
	/// InProgress.
	/// </summary>
	public void InstantFinish(TrainingActivity activity)
	{	
		Horse foal = UserHorseManager.GetFoalIfExists();
		if(foal != null){
			foal.attr1 = foal.maxAttr1;
			foal.attr2 = foal.maxAttr2;
			foal.attr3 = foal.maxAttr3;
			foal.attr4 = foal.maxAttr4;
			foal.didInstantFinishFoal = true;
		}else{
			Logger.Error("Completing a speed up activity with no foal!!!");
		}
		
		RaiseActivityFinished(activity);
		RaiseActivityClaimed(activity);
		_foalTrainer.CompleteTraining(activity);	
	}
	
	public void BeginTrainingActivity( TrainingActivity activity ) 
	{	
		_foalTrainer.StartTraining( activity );
		RaiseActivityStarted( activity );
		// Must follow StartTraining so that GetInProgressTrainingActivity finds this activity.
		MonitorInProgressActivity();
		
		string notifMessage = (string) iLoc.T("trainCompleteNotif", new iLocHash( new string[]{"training", (string) iLoc.T(activity.TrainingLocTitle , null)} )) ;
		// The delay equals TrainingTimeSecs, matching the CompletionDate that Start sets.
		LocalNotifications.Schedule(notifMessage, activity.TrainingTimeSecs, NotificationType.FOAL_TRAINING);		
	}	
	
	public void ReadRecord(MainRecord record) 
	{
		
		// RecordWriter interface Load
		_foalTrainer.ReadRecord(record);
		MonitorInProgressActivity();
	}

	void MonitorInProgressActivity()
	{
		// Stops any earlier watcher so at most one poll loop runs.
		if ( _activityWatcher != null ) {
			StopCoroutine(_activityWatcher);
		}

		TrainingActivity activity = _foalTrainer.GetInProgressTrainingActivity();
		
		if ( activity != null ) {
			_activityWatcher = OptimizedActivityCompletionCheck(activity);
			StartCoroutine(_activityWatcher);
		}	
	}
	
	/// <summary>
	/// Checks every 0.75 s; once time is up, MarkActivityCompleted sets Complete and the loop ends
	/// at the next condition test without another yield. A state change made elsewhere also ends
	/// it.
	/// </summary>
	IEnumerator OptimizedActivityCompletionCheck(TrainingActivity activity)
	{
		while ( activity.TrainingState == TrainingActivity.State.InProgress ) {
			if ( activity.TimeIsUp == false ) {
				yield return new WaitForSeconds(0.75f);
			} else {
				MarkActivityCompleted(activity);
			}
		}
	}
	public void MarkActivityCompleted( TrainingActivity activity ) 
	{
		_foalTrainer.CompleteTraining( activity );
		RaiseActivityFinished( activity );
	}
	
	public void UnlockAll()
	{
		_foalTrainer.UnlockAll();
	}
	
	public void ClaimRewards( TrainingActivity activity ) 
	{	
		Horse foal = UserHorseManager.GetFoalIfExists();
	
		if(foal != null){
			// The clamp's lower bound is the current value, so an attribute never drops even on a
			// negative reward. Example: attr1 8, reward 5, max 10 gives 10. Expects
			// TrainingRewards to hold at least four entries, which Complete or a loaded record
			// provides.
			foal.attr1 = Mathf.Clamp( foal.attr1 + activity.TrainingRewards[0] , foal.attr1, foal.maxAttr1 );
			foal.attr2 = Mathf.Clamp( foal.attr2 + activity.TrainingRewards[1] , foal.attr2, foal.maxAttr2 );
			foal.attr3 = Mathf.Clamp( foal.attr3 + activity.TrainingRewards[2] , foal.attr3, foal.maxAttr3 );
			foal.attr4 = Mathf.Clamp( foal.attr4 + activity.TrainingRewards[3] , foal.attr4, foal.maxAttr4 );
		}else{
			Logger.Error("Completing a training activity with no foal!!!");
		}
		
		// Returns the activity to Unlocked and clears its rewards; with nothing in progress,
		// UpdateLocks then unlocks the others.
		_foalTrainer.UnlockTraining(activity); // Tries to unlock new activities now
		
		RaiseActivityClaimed( activity );
	}
	
	
	public static TrainingActivity GetActivityFromId( string id )
	{
		// The static accessors dereference Instance and fail before Awake has run.
		return Instance._foalTrainer.GetActivityFromId(id);
	}
	
	void RaiseActivityStarted(TrainingActivity activity)
	{
		// The null check skips the call when nothing is subscribed.
		if ( OnFoalTrainingStarted != null ) {
			OnFoalTrainingStarted( activity );
		}
	}

	void RaiseActivityFinished(TrainingActivity activity)
	{
		if ( OnFoalTrainingFinished != null ) {
			OnFoalTrainingFinished( activity );
		}
	}

	void RaiseActivityClaimed(TrainingActivity activity)
	{
		if ( OnFoalTrainingClaimed != null ) {
			OnFoalTrainingClaimed( activity );
		}
	}
	
	public static TrainingActivity GetInProgressTrainingActivity() 
	{
		return Instance._foalTrainer.GetInProgressTrainingActivity();
	}
	
	public static bool HasCompleteActivity()
	{
		return Instance._foalTrainer.HasCompleteActivity();
	}
	
	public void ReduceAdultTime(Horse foal, int secs){
		// Moves the adult date earlier by secs; a negative secs moves it later.
		TTDateTime newDate = foal.adultDate.AddSeconds(-secs);
		foal.adultDate = newDate;
	}
}
