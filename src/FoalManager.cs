using UnityEngine;
using Facebook.Unity;

public class FoalManager : MonoBehaviour
{
	public static FoalManager Instance;
	
	public delegate void FoalToAdultHandler(Horse adultHorse);
	public static event FoalToAdultHandler OnFoalToAdult;
	
	void Awake ()
	{
		Instance = this;
	}
	
	public void Refresh()
	{
		CheckForFoal();
	}

	// Use this for initialization
	void Start () {
        CheckForFoal();
	}

	void GoToFoalTraining()
	{
		ScreenManager.Instance.InitializeNewScreen(Screens.SCREEN_FOALTRAINING, ScreenTweens.TWEEN_LEFT, true);
	}
	
	public void CheckForFoal(bool isBirth=false)
	{

	}
	
	public void LoadFoalPrefab(Horse horse, bool isBirth=false)
	{

	}
	
	public void GraduateFoalToAdult()
	{
		Horse foal = UserHorseManager.GetFoalIfExists();
		if(foal!=null)
		{
			foal.lifeStage = Horse.LifeStage.ADULT;
			foal.adultDate = TTDateTime.Now;
			   
            // make their min stats for an adult their current stats so we don't experience any regression
            foal.minAttr1 = foal.attr1;
            foal.minAttr2 = foal.attr2;
            foal.minAttr3 = foal.attr3;
            foal.minAttr4 = foal.attr4;

            // "Growing up" (i.e. growing down)
            // ComputeMaxAttributeValues for adults, as we just converted a foal to an adult
            // if we don't do this, it causes a bug in the internal bar where it uses the fattest growth rate meter's range (200x)
            // since the horse has just graduated, the range should be the same as all other meters, 50x.
            foal.ComputeMaxAttributeValues();

			TTAnalyticsManager.Instance.TrackFoalToAdult(foal);
			Helpers.CheckForRegionUnlock();
			
			if(OnFoalToAdult!=null)
			{
				OnFoalToAdult(foal);
				TTAnalyticsManager.Instance.TrackCustomEvent(TTAMEventType.Info, "foal", "finalized");
			}

			FoalTrainingManager.Instance.UnlockAll();
			CheckForFoal();
		} else {
			Logger.Error("OH NO, NO FOAL EXISTS TO GRADUATE????");
		}
	}
	
	public double GetPercentageTilAdulthood(out System.TimeSpan timeTilAdult)
	{
		double percentageTilAdult = 1;
		Horse foal = UserHorseManager.GetFoalIfExists();
		timeTilAdult = new System.TimeSpan();
		
		if(foal!=null)
		{
			System.TimeSpan totalToAdultTimeSpan = foal.adultDate - foal.bornDate;
			timeTilAdult = foal.adultDate - TTDateTime.Now;
			percentageTilAdult = 1 - (timeTilAdult.TotalSeconds/totalToAdultTimeSpan.TotalSeconds);
		}
		
		return percentageTilAdult;
	}
}
