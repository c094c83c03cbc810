/*
 * Keeps a Cloth's random and external acceleration in step with the WindValue on the scene object
 * named ClothGlobalWindValues. Start only copies the six values into tracker fields, so the cloth
 * keeps its own settings until a shared value changes. Each Update reads the values again,
 * compares them with the trackers and, on any difference, writes both vectors to the Cloth and
 * updates the trackers.
 */
using System;
using UnityEngine;

[Serializable]
public class ClothWindChange : MonoBehaviour
{
    /// <summary>
    /// Set and cleared within one Update call, so it never carries state between frames.
    /// </summary>
    private bool windChanged;

    /// <summary>
    /// RandomX through ExternalZ hold the values last applied or read at Start; the Wind fields
    /// hold the values just read.
    /// </summary>
    private float RandomX;

    private float RandomY;

    private float RandomZ;

    private float ExternalX;

    private float ExternalY;

    private float ExternalZ;

    private float RandomWindX;

    private float RandomValueX;

    private float RandomWindY;

    private float RandomWindZ;

    private float ExternalWindX;

    private float ExternalWindY;

    private float ExternalWindZ;


	// Use this for initialization
	void Start ()
	{
	    // Needs a scene object with exactly this name carrying a WindValue; otherwise g or the
	    // component is null and the reads throw.
	    GameObject g = GameObject.Find("ClothGlobalWindValues");

        RandomWindX = g.GetComponent<WindValue>().RandomWindX;
        RandomWindY = g.GetComponent<WindValue>().RandomWindY;
        RandomWindZ = g.GetComponent<WindValue>().RandomWindZ;

        ExternalWindX = g.GetComponent<WindValue>().ExternalWindX;
        ExternalWindY = g.GetComponent<WindValue>().ExternalWindY;
        ExternalWindZ = g.GetComponent<WindValue>().ExternalWindZ;

        windChanged = false;                                // start with a known value

        // set tracker values
        RandomX = RandomWindX;
        RandomY = RandomWindY;
        RandomZ = RandomWindZ;

        ExternalX = ExternalWindX;
        ExternalY = ExternalWindY;
        ExternalZ = ExternalWindZ;
}
	
	// Update is called once per frame
	void Update ()
    {
        GameObject g = GameObject.Find("ClothGlobalWindValues");

        RandomWindX = g.GetComponent<WindValue>().RandomWindX;
        RandomWindY = g.GetComponent<WindValue>().RandomWindY;
        RandomWindZ = g.GetComponent<WindValue>().RandomWindZ;

        ExternalWindX = g.GetComponent<WindValue>().ExternalWindX;
        ExternalWindY = g.GetComponent<WindValue>().ExternalWindY;
        ExternalWindZ = g.GetComponent<WindValue>().ExternalWindZ;

        // Exact float comparison: a change from 0.5 to 0.5001 on any one axis writes both vectors.
        if (RandomX != RandomWindX || RandomY != RandomWindY || RandomZ != RandomWindZ || ExternalX != ExternalWindX || ExternalY != ExternalWindY || ExternalZ != ExternalWindZ )
            {
                windChanged = true;
            }

        if (windChanged)                                         // only run this on a new random value
        {
            transform.GetComponent<Cloth>().randomAcceleration = new Vector3 (RandomWindX, RandomWindY, RandomWindZ);
            transform.GetComponent<Cloth>().externalAcceleration = new Vector3(ExternalWindX, ExternalWindY, ExternalWindZ);

            RandomX = RandomWindX;
            RandomY = RandomWindY;
            RandomZ = RandomWindZ;

            ExternalX = ExternalWindX;
            ExternalY = ExternalWindY;
            ExternalZ = ExternalWindZ;

            Debug.Log("Changed");
            windChanged = false;
            }
        else if (RandomX == RandomWindX &&  RandomY == RandomWindY && RandomZ == RandomWindZ && ExternalX == ExternalWindX && ExternalY == ExternalWindY && ExternalZ == ExternalWindZ)
        {
            windChanged = false;
        }
        
	}
}
