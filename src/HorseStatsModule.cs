/*
 * Shows a horse's icon in a stats panel. SetData only updates the icon.
 */
using UnityEngine;

public class HorseStatsModule : MonoBehaviour {

	public HorseAppearanceIcon HorseIcon;

	public ReqIconScript SpeedBox;
    public ReqIconScript AccelerationBox;
	public ReqIconScript StaminaBox;

	public ReqIconScript FinishBox;

	// Use this for initialization
	void Start () {
	
	}

    public void SetData(Horse horse, int region, Mission activeMission)
    {
		SetHorseIcon (horse, region);
    }

	private void SetHorseIcon(Horse horse, int region) {

		// With no icon assigned, nothing is shown or changed.
		if (HorseIcon == null)
			return;

        // The lock check reads the region RegionDataManager is viewing, not the region argument.
        // The real icon shows only for an adult horse in an unlocked region. Otherwise the locked
        // image is shown.
        bool isLocked = RegionDataManager.Instance.GetIsRegionLocked (RegionDataManager.Instance.CUR_VIEWING_REGION);

        if ( !isLocked && horse.lifeStage == Horse.LifeStage.ADULT) {
			HorseIcon.SetHorseIcon (horse);
		} else {
			HorseIcon.SetLockedHorse ();
		}


	}
		

	// Update is called once per frame
	void Update () {
	
	}
}
