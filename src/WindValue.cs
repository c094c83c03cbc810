/*
 * Holds the scene-wide random and external cloth wind values that ClothWindChange reads every
 * frame.
 */
using UnityEngine;

public class WindValue : MonoBehaviour
{
    public GameObject ClothGlobalWindValues;

        public float RandomWindX;

        public float RandomWindY;

        public float RandomWindZ;

        public float ExternalWindX;
        
        public float ExternalWindY;

        public float ExternalWindZ;
    

}
