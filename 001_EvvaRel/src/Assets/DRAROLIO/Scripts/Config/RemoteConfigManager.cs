/*
 * Declares an empty class whose only member is a parameterless constructor that does nothing.
 */
using UnityEngine;

namespace Assets.DRAROLIO.Scripts.Config
{
    class RemoteConfigManager
    {
        public RemoteConfigManager()
        {
        }
    }
}
