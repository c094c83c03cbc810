using UnityEngine;

/// Class for inheriting common functions and data for UI objects
public class TTUIBase : MonoBehaviour
{

}
