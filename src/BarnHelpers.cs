/*
 * Scene controller for the barn that switches between its 3D cameras and places the boat models in
 * their stalls using the user's horse data. Awake publishes the Instance and records each model's
 * starting stall position. Start subscribes to foal, region and horse-data events, and all of them
 * call RefreshStable. OnDestroy unsubscribes those handlers. _lastCamera remembers the view to
 * restore. Slot 0 of FrontEndHorses is the active horse at the main stall, and slots 1 to
 * MAX_REGIONS hold the other tiers. Upgrade views use a separate camera group that a coroutine
 * switches on after a short delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using PhotoFinish.Storage;

/// <summary>
/// 1) Keep track of all the cameras
/// 2) Position horses in the correct stalls
/// </summary>
public class BarnHelpers : MonoBehaviour {
    /// <summary>
    /// Assigned in Awake; other code reaches the barn through this static reference.
    /// </summary>
    public static BarnHelpers Instance;
    /// <summary>
    /// Picks which upgrade camera DelayedCameraSwitch turns on; each value matches one
    /// UpgradeCamera field.
    /// </summary>
    public enum UpgradeCam {Harness, Bridle, Saddle, Stirrup, Whip, Shoes, Bit}
    public GameObject CameraMain;
    public GameObject CameraBreeding;
    public GameObject CameraBreedingFinal;
    public GameObject CameraActiveCinematic;
    public GameObject CameraFoalFinalize;

    [Header("Stable Camera Work")]
    public GameObject CameraStable;
    public GameObject StableLookTarget;
    
    /// <summary>
    /// The camera most recently chosen by an Enable method or ShowStableCamera. EnableLastCamera
    /// restores it, and it starts as CameraMain.
    /// </summary>
    private GameObject _lastCamera;
    
    [Header("Horses")]
    public GameObject[] FrontEndHorses;
    public GameObject FoalBoat;

    [Header("Stalls")]
    public Transform StallPositionMain;
    public Transform BreedingSpawnStall;
    public Transform BreedingStall;
    public Transform FoalFinalizePos;
    
    /// <summary>
    /// Captured once in Awake from the scene layout, so PutHorsesInStalls can return each model to
    /// its stall after a camera method moves it.
    /// </summary>
    private Vector3[] FrontEndHorseStallPositions;

    [Header("Upgrade Stuff")]
    public GameObject UpgradeCameraGroup;
    public Camera UpgradeCameraHarness;
    public Camera UpgradeCameraBridle;
    public Camera UpgradeCameraSaddle;
    public Camera UpgradeCameraStirrup;
    public Camera UpgradeCameraWhip;
    public Camera UpgradeCameraShoes;
    public Camera UpgradeCameraBit;

    [Header("Trophy Cup thing")]
    public GameObject TrophyContainer;
    
    public StallSignHelper StallSigns;
    
    public bool IsBreedingActive { get; set; }
    
    void Awake() {
        Instance = this;
        _lastCamera = CameraMain;
        
        QualitySettings.shadowDistance = 200f;
        
        FrontEndHorseStallPositions = new Vector3[FrontEndHorses.Length];
        for(int i = 0, n = FrontEndHorses.Length; i < n; ++i) {
            FrontEndHorseStallPositions[i] = FrontEndHorses[i].transform.position;
        }
        
        PersistentData.SetIsGameplayActive(false);
    }
    
    void Start()
    {
        FoalManager.OnFoalToAdult += OnFoalToAdult;
        RegionDataManager.OnRegionChange += OnRegionChange;
        UserHorseManager.OnUserHorseDataChanged += OnUserHorseDataChanged;
        
        RefreshStable(forceLastCamera: true);
    }
    
    void OnUserHorseDataChanged()
    {
        RefreshStable(forceLastCamera: true);
    }
    
    void OnRegionChange(int newRegion)
    {
        RefreshStable(forceLastCamera: true);
    }
    
    /// <summary>
    /// Every event handler passes true, so on those paths only the last camera is restored and the
    /// horses are not repositioned. Passing false enables the main camera, which itself runs
    /// PutHorsesInStalls.
    /// </summary>
    public void RefreshStable(bool forceLastCamera = true)
    {
        DisableUpgradeCameras();
        // HideTrophyPresentation also calls EnableLastCamera, so the last camera is already back
        // on before the branch below. TrophyContainer must be assigned, because every refresh goes
        // through here.
        HideTrophyPresentation();
        if(StallSigns != null)
            StallSigns.UpdateSigns();
        
        if(forceLastCamera) {
            EnableLastCamera();
        }
        else {
            EnableMainCamera();
            PutHorsesInStalls();
        }
    }
    
    /// <summary>
    /// The events are static and would otherwise keep calling into this destroyed component.
    /// </summary>
    void OnDestroy()
    {
        FoalManager.OnFoalToAdult -= OnFoalToAdult;
        RegionDataManager.OnRegionChange -= OnRegionChange;
        UserHorseManager.OnUserHorseDataChanged -= OnUserHorseDataChanged;
    }
    
    // When a foal turns to an adult, update the stalls
    void OnFoalToAdult(Horse adultHorse)
    {
        RefreshStable(forceLastCamera: true);
    }


    /// <summary>
    /// For each tier from 1 to MAX_REGIONS: an adult outside the current region is shown in its own
    /// slot; the adult of the current region is shown in slot 0 with its crew hidden and its own
    /// slot hidden; non-adults are hidden. For example, with MAX_REGIONS 3, CUR_REGION 2 and only
    /// tier 3 a foal, slots 0 and 1 are shown and slots 2 and 3 are hidden. GetHorseByTier must
    /// return a horse for every tier.
    /// </summary>
    void PutHorsesInStalls()
    {
        // Turn off the active horse stall - they'll get activated if they are adult
        FrontEndHorses[0].SetActive(false);
      
        // Put other horses in stalls
        for(int r = 1; r <= RegionDataManager.Instance.MAX_REGIONS; ++r) {
            Horse h = UserHorseManager.GetHorseByTier(r);

            if(h.lifeStage == Horse.LifeStage.ADULT && RegionDataManager.Instance.CUR_REGION != r) {
                FrontEndHorses[r].SetActive(true);
                
                BoatAppearanceHelper bah = FrontEndHorses[r].GetComponentInChildren<BoatAppearanceHelper>();
                if(bah != null) {
                    bah.SetAppearanceFromBoat(h);
                }
            }
            else {
                FrontEndHorses[r].SetActive(false);
            }
            
            // Active Horse
            if(h.lifeStage == Horse.LifeStage.ADULT && RegionDataManager.Instance.CUR_REGION == r) {
                FrontEndHorses[0].SetActive(true);
                BoatAppearanceHelper bah = FrontEndHorses[0].GetComponentInChildren<BoatAppearanceHelper>();
                if(bah != null) {
                    bah.SetDudeVisibility(false);
                    bah.SetAppearanceFromBoat(h);
                }
            }
        }
        
        // Reset stall positions
        for(int i = 1, n = FrontEndHorses.Length; i < n; ++i) {
            FrontEndHorses[i].transform.position = FrontEndHorseStallPositions[i];
            if(i < 5) {
                FrontEndHorses[i].transform.localRotation = Quaternion.Euler(new Vector3(0, -90, 0));
            }
            else {
                FrontEndHorses[i].transform.localRotation = Quaternion.Euler(new Vector3(0, 90, 0));
            }
        }
    }
    
    void LookAtActiveHorseAndFoalIfExists(GameObject cam)
    {
    }
    
    /// <summary>
    /// Turns all six 3D cameras off, then turns back on only the remembered one. It does not touch
    /// the upgrade group or the horses.
    /// </summary>
    public void EnableLastCamera() {
        Disable3dCameras();
        SafeSetActive(_lastCamera, true);
    }
    
    public void Disable3dCameras()
    {
        SafeSetActive(CameraMain, false);
        SafeSetActive(CameraBreeding, false);
        SafeSetActive(CameraBreedingFinal, false);
        SafeSetActive(CameraActiveCinematic, false);
        SafeSetActive(CameraFoalFinalize, false);
        SafeSetActive(CameraStable, false);
    }
    
    public void EnableMainCamera()
    {
        // Runs first so slot 0 is activated and dressed before it is moved to the main stall
        // below.
        PutHorsesInStalls();

        SafeSetActive(CameraMain, true);
        LookAtActiveHorseAndFoalIfExists(CameraMain);
        SafeSetActive(CameraBreeding, false);
        SafeSetActive(CameraBreedingFinal, false);
        SafeSetActive(CameraActiveCinematic, false);
        SafeSetActive(CameraFoalFinalize, false);
        SafeSetActive(CameraStable, false);
        
        // Assign the active horse to the stall
        GameObject activeHorse = FrontEndHorses[0];
        if(activeHorse != null && activeHorse.transform != null && StallPositionMain != null) {
            activeHorse.transform.position = StallPositionMain.position;
            activeHorse.transform.rotation = StallPositionMain.rotation;
        }
        
        _lastCamera = CameraMain;
    }
    
    public void EnableBreedingCamera()
    {
        ScreenManager.Instance.SetBackgroundVisibility(false);

        SafeSetActive(CameraMain, false);
        SafeSetActive(CameraBreeding, true);
        LookAtActiveHorseAndFoalIfExists(CameraBreeding);
        SafeSetActive(CameraBreedingFinal, false);
        SafeSetActive(CameraActiveCinematic, false);
        SafeSetActive(CameraFoalFinalize, false);
        SafeSetActive(CameraStable, false);
        
        // BUILD yourself at the breeding spawn point
        BoatAppearanceHelper bah = FoalBoat.GetComponentInChildren<BoatAppearanceHelper>();
        // Colors the foal boat with the region color one tier above the active horse's; for
        // example, active tier 2 gives the color of region 3. The textures are reset to plain.
        // FoalBoat must have a BoatAppearanceHelper child.
        Color c = UIUtils.GetColorForRegion(UserHorseManager.GetActiveHorse().tier + 1);
        bah.SetHull(c, "Shell_Plain");
        bah.SetTrim(Color.white, "Trim_Plain");
        bah.SetOars(c, "Oars_Plain");
        
        _lastCamera = CameraBreeding;
    }

    /// <summary>
    /// Skips unassigned fields, so optional cameras can be left empty. Unity's equality also treats
    /// destroyed objects as null.
    /// </summary>
    void SafeSetActive(GameObject obj, bool active)
    {
        if(obj != null)
            obj.SetActive(active);
    }
    
    public void EnableFinalBreedingCamera()
    {
        SafeSetActive(CameraMain, false);
        SafeSetActive(CameraBreeding, false);
        SafeSetActive(CameraBreedingFinal, true);
        SafeSetActive(CameraActiveCinematic, false);
        SafeSetActive(CameraFoalFinalize, false);
        SafeSetActive(CameraStable, false);
        
        // Slot 0 is dressed directly from the active horse here, without PutHorsesInStalls, so its
        // look does not depend on life stage and its active state is left unchanged.
        GameObject activeHorse = FrontEndHorses[0];
        activeHorse.transform.position = StallPositionMain.position;
        activeHorse.transform.rotation = StallPositionMain.rotation;
        BoatAppearanceHelper bah = activeHorse.GetComponentInChildren<BoatAppearanceHelper>();
        if(bah != null) {
            bah.SetAppearanceFromBoat(UserHorseManager.GetActiveHorse());
        }
        
        _lastCamera = CameraBreedingFinal;
    }
    
    public void EnableActiveCinematicCamera()
    {
        SafeSetActive(CameraMain, false);
        SafeSetActive(CameraBreeding, false);
        SafeSetActive(CameraBreedingFinal, false);
        SafeSetActive(CameraActiveCinematic, true);
        LookAtActiveHorseAndFoalIfExists(CameraActiveCinematic);
        SafeSetActive(CameraFoalFinalize, false);
        SafeSetActive(CameraStable, false);
        
        GameObject activeHorse = FrontEndHorses[0];
        activeHorse.transform.position = StallPositionMain.position;
        activeHorse.transform.rotation = StallPositionMain.rotation;
        BoatAppearanceHelper bah = activeHorse.GetComponentInChildren<BoatAppearanceHelper>();
        if(bah != null) {
            bah.SetAppearanceFromBoat(UserHorseManager.GetActiveHorse());
        }
        
        _lastCamera = CameraActiveCinematic;
    }
    
    public void EnableFoalFinalizeCamera()
    {
        SafeSetActive(CameraMain, false);
        SafeSetActive(CameraBreeding, false);
        SafeSetActive(CameraBreedingFinal, false);
        SafeSetActive(CameraActiveCinematic, false);
        SafeSetActive(CameraFoalFinalize, true);
        SafeSetActive(CameraStable, false);
        
        GameObject activeHorse = FrontEndHorses[0];
        activeHorse.transform.position = StallPositionMain.position;
        activeHorse.transform.rotation = StallPositionMain.rotation;
        BoatAppearanceHelper bah = activeHorse.GetComponentInChildren<BoatAppearanceHelper>();
        if(bah != null) {
            bah.SetAppearanceFromBoat(UserHorseManager.GetActiveHorse());
        }
        // CameraFoalFinalize must be assigned here; only a missing CameraMover is tolerated.
        CameraMover cm = CameraFoalFinalize.GetComponent<CameraMover>();
        if(cm != null)
            cm.StartMoving();
        
        _lastCamera = CameraFoalFinalize;
    }
    
    public void EnableUpgradeCamera(UpgradeCam cam)
    {
        // Unity's overloaded equality makes this != null false once the component is destroyed.
        // Coroutines cannot start on an inactive object, so the request is ignored when this
        // object is disabled.
        if(this != null && gameObject != null && gameObject.activeSelf) {
            StartCoroutine(DelayedCameraSwitch(cam));
        }
    }
    
    private IEnumerator DelayedCameraSwitch(UpgradeCam cam)
    {
        // A DisableUpgradeCameras call during this wait does not stop the switch: the coroutine
        // turns the group back on afterwards.
        yield return new WaitForSeconds(0.15f);
        
        UpgradeCameraGroup.SetActive(true);
        // Every child is turned off first, so only the camera selected below stays on. This
        // assumes the upgrade cameras are children of the group.
        for(int i = 0; i < UpgradeCameraGroup.transform.childCount; ++i) {
            UpgradeCameraGroup.transform.GetChild(i).gameObject.SetActive(false);
        }
        
        switch(cam) {
        case UpgradeCam.Bit:
            UpgradeCameraBit.gameObject.SetActive(true);
            break;
        case UpgradeCam.Bridle:
            UpgradeCameraBridle.gameObject.SetActive(true);
            break;
        case UpgradeCam.Harness:
            UpgradeCameraHarness.gameObject.SetActive(true);
            break;
        case UpgradeCam.Saddle:
            UpgradeCameraSaddle.gameObject.SetActive(true);
            break;
        case UpgradeCam.Shoes:
            UpgradeCameraShoes.gameObject.SetActive(true);
            break;
        case UpgradeCam.Stirrup:
            UpgradeCameraStirrup.gameObject.SetActive(true);
            break;
        case UpgradeCam.Whip:
            UpgradeCameraWhip.gameObject.SetActive(true);
            break;
        }
    }
    
    public void DisableUpgradeCameras()
    {
        if(this != null && gameObject != null && gameObject.activeSelf && UpgradeCameraGroup != null) {
            UpgradeCameraGroup.SetActive(false);
        }
    }
    
    /// <summary>
    /// Slot 0 is the target when isActiveHorse is true or index exceeds MAX_REGIONS, but index
    /// still decides the side. The camera tweens for 0.3 s to the target's x and z at height 2.
    /// Below index 5 it is offset -5 on x and turned to yaw 90; otherwise it is offset +5 with yaw
    /// -90. For example, a tier-2 boat at x = 10 puts the camera at x = 5 facing +x.
    /// </summary>
    public void LookAtHorseOfTier(int index, bool isActiveHorse = false)
    {
        Logger.Debug("Want to look at horse " + index);
        GameObject target = FrontEndHorses[0];
        if(!isActiveHorse && index <= RegionDataManager.Instance.MAX_REGIONS) {
            target = FrontEndHorses[index];
        }
    
        if(target != null) {
            Vector3 oldPosition = target.transform.position;
            oldPosition.y = 2.0f;
            Vector3 rot = new Vector3(0, 90, 0);
            if(index < 5) {
                oldPosition.x -= 5f;
            }
            else {
                oldPosition.x += 5f;
                rot.y = -90;
            }
            
            CameraMain.transform.DOMove(oldPosition, 0.3f, false);
            CameraMain.transform.DOLocalRotate(rot, 0.3f);
        }
    }
    
    /// <summary>
    /// All 3D cameras go off while the trophy is shown; HideTrophyPresentation undoes this by
    /// restoring the last camera.
    /// </summary>
    public void ShowTrophyPresentation()
    {
        Disable3dCameras();

        TrophyContainer.SetActive(true);
    }
    
    public void HideTrophyPresentation()
    {
        TrophyContainer.SetActive(false);
        
        EnableLastCamera();
    }
    
    /// <summary>
    /// A tier equal to the active horse's maps to slot 0, where that horse is displayed. Only
    /// CameraStable is enabled here; the other cameras are left as they were.
    /// </summary>
    public void ShowStableCamera(int horseTierToLookAt)
    {
        if(horseTierToLookAt == UserHorseManager.GetActiveHorseTier()) {
            horseTierToLookAt = 0;
        }
        _lastCamera = CameraStable;
        
        SafeSetActive(CameraStable, true);
        // StableLookTarget is parented to the horse for a moment to build a pose in the horse's
        // local space: 2 up and 6.02 forward, then turned 175 degrees.
        StableLookTarget.transform.SetParent(FrontEndHorses[horseTierToLookAt].transform);
        TTUtils.ResetToZero(StableLookTarget.transform);
        StableLookTarget.transform.localPosition += new Vector3(0, 2.0f, 6.02f);
        StableLookTarget.transform.Rotate(new Vector3(0, 175, 0));
        
        // The end position is read now, before the reset below. When the 0.65 s move ends, the
        // camera is parented to the look target and keeps its world pose.
        CameraStable.transform.DOMove(StableLookTarget.transform.position, 0.65f).OnComplete(() => {
            CameraStable.transform.SetParent(StableLookTarget.transform);
        });
        // The camera ends with the look target's yaw and a fixed 24 degree pitch. For example, if
        // the target yaw comes out as 85, the camera rotates to (24, 85, 0) over 0.6 s.
        Vector3 rot = StableLookTarget.transform.rotation.eulerAngles;
        rot.x = 24;
        CameraStable.transform.DORotate(rot, 0.6f);
        TTUtils.ResetToZero(StableLookTarget.transform);
        StableLookTarget.transform.SetParent(null);
    }
}
