/*
 * Returns an empty string as the Fyber user id for Tapjoy callbacks.
 */
using UnityEngine;


namespace TapjoyUnity
{
	public class TapjoyCallbacksSample : TapjoyRuntimeCallbacks
	{
        public override string GetFyberUserId()
        {
            return string.Empty;
        }
	}
}
