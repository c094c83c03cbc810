using UnityEngine;

namespace TapjoyUnity.Internal
{
	/// <summary>
	/// This class installs the Android API binding when it wakes.
	/// </summary>
	public sealed class TapjoyUnityInit : MonoBehaviour
	{
        private void Awake()
        {

            ApiBindingAndroid.Install();
        }
 
	}
}
