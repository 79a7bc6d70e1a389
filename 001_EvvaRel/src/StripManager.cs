/*
 * Singleton manager holding the current user's location info as a string-keyed dictionary.
 * GetInstance passes the static instance field by reference to the base Manager's generic lookup,
 * and the getter returns the dictionary directly.
 */
using System.Collections.Generic;
using System.Security.Cryptography;
using DorveRo.Analytics;
using DorveRo.LiteConfig;
using UnityEngine;
using DorveRo.Network;


public class StripManager : Manager
{
    static StripManager instance = null;

    private Dictionary<string, object> currentuserLocationInfo;
    public static StripManager GetInstance()
    {
        return GetInstance<StripManager>(ref instance);
    }

    public Dictionary<string, object> GetCurrentUserLocationInfo()
    {
        return currentuserLocationInfo;
    }
}
