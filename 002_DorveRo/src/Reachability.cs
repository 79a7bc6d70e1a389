/*
 * Captures once, at construction, whether Unity reports the internet reachable over carrier data
 * or a local network.
 */
using UnityEngine;

  public class Reachability
  {

    public readonly bool canReachInternet;

    public Reachability()
    {
        canReachInternet = CheckReachability();
    }

    private bool CheckReachability()
    {
        bool reachable = false;

        // Any other state, including NotReachable, leaves the result false, and the value never
        // refreshes after construction.
        if(Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork 
          || Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            reachable = true;
        }

        return reachable;
    }

  }
