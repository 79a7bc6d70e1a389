/*
 * Records once, at construction, whether Unity reports internet reachability over a local area
 * network or a carrier data network.
 */
using UnityEngine;

public class Reachability
{
    /// <summary>
    /// Readonly and set only in the constructor, so a new instance is needed to see a changed
    /// network state.
    /// </summary>
    public readonly bool canReachInternet;

    // Initializes this instance.
    public Reachability()
    {
        canReachInternet = CheckReachability();
    }

    // Check reachability
    private bool CheckReachability()
    {
        bool canReachInternet = false;

        if( Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork
            || Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork )
        {
            canReachInternet = true;
        }

        return canReachInternet;
    }
}
