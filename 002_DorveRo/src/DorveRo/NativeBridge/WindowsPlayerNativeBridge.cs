/*
 * Windows player manager subclass that only inherits NativeBridgeManager behavior.
 */
using UnityEngine;

namespace DorveRo.NativeBridge
{
    public class WindowsPlayerNativeBridge : NativeBridgeManager
    {
    }
}
