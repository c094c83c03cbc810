/*
 * Reports whether the device has any network route by reading Application.internetReachability.
 * Only NotReachable gives false, and any other value, including unlisted ones, gives true. This
 * shows that a route exists, not that a server answers.
 */
using UnityEngine;

public class TTNetworkTester {

    public TTNetworkTester() { }

    public static bool IsOnline()
    {
        bool returnCode = false;

        NetworkReachability reachabilityReturnCode = Application.internetReachability;
        switch (reachabilityReturnCode)
        {
            case NetworkReachability.NotReachable:
                returnCode = false;
                break;
            case NetworkReachability.ReachableViaLocalAreaNetwork:
            case NetworkReachability.ReachableViaCarrierDataNetwork:
            default:
                returnCode = true;
                break;
        }

        return returnCode;
    }
}
