using UnityEngine;

//breeding screen reconfigure

public class HorseBreedingScreenScript : MonoBehaviour
{
       
}
