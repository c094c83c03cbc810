using UnityEngine;
using System.Collections;

public class TimedEnergyManager : MonoBehaviour 
{
	public static TimedEnergyManager Instance;

	////////////////////////////////////////////////////////////////////////////////////
	
	// Span of time from last generated energy
	private System.TimeSpan curSessionTimeSinceEnergyFill;


	////////////////////////////////////////////////////////////////////////////////////

	// Is the manager counting?
	private bool isCounting;
	private int minutesBetweenFills = 10;

	void Awake() { Instance = this; }

	void Start()
	{
		minutesBetweenFills = TTRuntime.Instance.Variables.minBetweenEnergyRecharge;
		StartCoroutine(TimedCheck());
	}

	private IEnumerator TimedCheck()
	{
		while (this != null)
		{
			// calcualte time since last refill
			curSessionTimeSinceEnergyFill = TTDateTime.Now - UserDataManager.Instance.userData.lastEnergyFill;
			
			// Check if one energy should be added
			minutesBetweenFills = TTRuntime.Instance.Variables.minBetweenEnergyRecharge;
			if (curSessionTimeSinceEnergyFill > System.TimeSpan.FromMinutes(minutesBetweenFills))
			{
				// calc how many energy to fill
				int amountAdded = ((int)curSessionTimeSinceEnergyFill.TotalMinutes / minutesBetweenFills);
				if (amountAdded > 0) // make sure we are adding at least 1 energy before changing lastEnergyFill
				{
					AddEnergy(amountAdded);
					if (HUDScript.Instance != null)
					{
						HUDScript.Instance.DoHUDUpdate();
					}

					// calc how much time to add to last refill
					System.TimeSpan ToAddFromLastFill = System.TimeSpan.FromMinutes(minutesBetweenFills * amountAdded);
					
					// Add this time to last refill
					UserDataManager.Instance.userData.lastEnergyFill = UserDataManager.Instance.userData.lastEnergyFill + ToAddFromLastFill;
									
					if (UserDataManager.Instance != null)
					{
						Logger.Info("Time Check: amountAdded= " + amountAdded + ", userEnergy=" + UserDataManager.Instance.userData.energy + ", lastEnergyFill=" + UserDataManager.Instance.userData.lastEnergyFill, "cyan");
					}
				}
			}
			
			yield return new WaitForSeconds(1);
		}
	}

	private void AddEnergy(int energy)
	{
		if (ResourceManager.Instance != null)
		{
			if (HUDScript.Instance != null)
			{
				HUDScript.Instance.DoHUDUpdate();
			}
			ResourceManager.Instance.AddEnergy( energy, ResourceManager.Category.EnergyTimer, "TimedEnergyManager::AddEnergy()" );
		}
		else // try and delay it for when the user account is initialized
		{
			StartCoroutine(DelayedEnergyAdd(energy));
		}
	}
	
	private IEnumerator DelayedEnergyAdd(int amt)
	{
		bool waitingToAdd = true;
		while (waitingToAdd)
		{
			if (ResourceManager.Instance != null)
			{
				ResourceManager.Instance.AddEnergy( amt, ResourceManager.Category.EnergyTimer, "TimedEnergyManager::DelayedEnergyAdd()" );
				waitingToAdd = false;
			}
			
			yield return new WaitForSeconds(.2f);
		}
	}
	
	private System.TimeSpan GetSpanUntilNextRecharge()
	{
		minutesBetweenFills = TTRuntime.Instance.Variables.minBetweenEnergyRecharge;
		System.TimeSpan timeSpanTilNextEnergy = System.TimeSpan.FromMinutes(minutesBetweenFills);
		System.TimeSpan timeUntil = timeSpanTilNextEnergy.Subtract(curSessionTimeSinceEnergyFill);

		Logger.Debug(timeUntil.TotalSeconds + " seconds in span");
		// check to see if energy system is frozen and reset
		if (timeUntil.TotalMinutes > minutesBetweenFills || timeUntil.TotalSeconds < -1)
		{
			UserDataManager.Instance.userData.lastEnergyFill = TTDateTime.Now;
			timeUntil = timeSpanTilNextEnergy;
			Logger.Debug("Resetting " + minutesBetweenFills + " minutes in span");
		}

		return timeUntil;
	}

	public string GetTimeStringUntilNextRecharge()
	{
		minutesBetweenFills = TTRuntime.Instance.Variables.minBetweenEnergyRecharge;
		System.TimeSpan span = GetSpanUntilNextRecharge();
		string result = string.Empty;

		if(span.Hours > 0)
		{
			result += span.Hours.ToString() + (string)iLoc.T("timeH", null) + " ";
		}

		if(span.Minutes > 0)
		{
			result += span.Minutes.ToString() + (string)iLoc.T("timeM", null) + " ";
		}

		if(span.Seconds > 0)
		{
			result += span.Seconds.ToString("##") + (string)iLoc.T("timeS", null);
		}

		return result;
	}
}
