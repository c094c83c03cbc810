/*
 * Keeps an AI racer close to the user's racer. After Activate, the SpeedCheck coroutine wakes
 * every 0.5 to 1.2 seconds, compares the race progress of both HorseControllers and sets
 * _targetSpeed from the user's current speed. Each frame, Update eases this racer's current speed
 * toward that target, capped at its top speed. Deactivate clears _isEnabled, which stops Update at
 * once, while the coroutine finishes its current pass and then exits.
 */
using UnityEngine;
using System.Collections;
using System;


[RequireComponent(typeof(HorseController))]
public class SlingshotAI : MonoBehaviour
{
    /// <summary>
    /// HorseController of the User
    /// </summary>
    public HorseController UserHorseController;

    /// <summary>
    /// HorseController of this AI
    /// </summary>
    private HorseController _myHorseController;

    /// <summary>
    /// Is this AI enabled or not?
    /// </summary>
    private bool _isEnabled;

    /// <summary>
    /// Speed that horse will try to maintain
    /// </summary>
    public float _targetSpeed;



    private bool DisplayLog = false;


    void Awake()
    {
        // Disabled from the start, so nothing happens until Activate is called.
        Deactivate();
    }
    
	// Use this for initialization
	void Start ()
    {
        _myHorseController = GetComponent<HorseController>();
	}
    
    void Update()
    {
        if(_isEnabled)
        {
            // A target of 0, the value before the first SpeedCheck pass unless set in the
            // inspector, leaves the speed alone.
            if (_targetSpeed > 0.0f)
            {

                float maxSpeed = _myHorseController._physics_top_speed;
                float target = Mathf.Clamp(_targetSpeed, 0.0f, maxSpeed);
                // The blend factor is deltaTime times 0.5, so at 60 fps it is about 0.0083. Going
                // from 10 toward 12, one frame gives about 10.017, so changes are gradual.
                _myHorseController._physics_cur_speed = Mathf.Lerp(_myHorseController._physics_cur_speed, target,  Time.deltaTime * 0.5f);
            }
        }
    }

    

    /// <summary>
    /// Each Activate call starts its own loop. All running loops write to the same _targetSpeed.
    /// </summary>
    IEnumerator SpeedCheck()
    {
        while (_isEnabled)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(0.5f,1.2f));

            if (DisplayLog == true)
            {
                Logger.Debug("RaceProgress: " + _myHorseController.GetRaceProgress() * 100f + " (user at " + UserHorseController.GetRaceProgress() * 100f + ")");
            }
            
            float targetSpeed = UserHorseController._physics_cur_speed;
            // If this racer is ahead, it aims 10% below the user's speed, so a user at 20 gives
            // 18. If it is behind, it aims 10% above, giving 22. When progress is exactly equal,
            // the current speeds decide, with a random cut of 1 to 8% or a boost of 1 to 9%.
            if (_myHorseController.GetRaceProgress() > UserHorseController.GetRaceProgress())
            {
                targetSpeed *= 0.9f;
                if (DisplayLog == true)
                {
                    Logger.Info("Slowing Down to " + targetSpeed, "cyan");
                }
            }
            else if (_myHorseController.GetRaceProgress() < UserHorseController.GetRaceProgress())
            {
                targetSpeed *= 1.1f;

                if (DisplayLog == true)
                {
                    Logger.Info("Speeding up to " + targetSpeed, "cyan");
                }
            }
            else if (_myHorseController._physics_cur_speed > UserHorseController._physics_cur_speed)
            {
                targetSpeed *= UnityEngine.Random.Range(0.92f,0.99f);
            }
            else
            {
                targetSpeed *= UnityEngine.Random.Range(1.01f, 1.09f);
            }

            _targetSpeed = targetSpeed;
        }
    }
    


    


    public void Activate()
    {
        _isEnabled = true;
        // UserHorseController must already be assigned and Start must have run, because both loops
        // read the user controller and _myHorseController.
        StartCoroutine(SpeedCheck());
    }

    public void Deactivate()
    {
        _isEnabled = false;
    }
}
