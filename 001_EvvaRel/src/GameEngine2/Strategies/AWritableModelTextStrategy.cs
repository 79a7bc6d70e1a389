using GameEngine2.ModelStrategies;
using UnityEngine;

namespace GameEngine2.Strategies
{
    /// <summary>
    /// A class that provides a data driven string with specific properties being serviced from a writable model in a GE2 framework.
    /// </summary>
    public abstract class AWritableModelTextStrategy : DynamicModelTextStrategy
    {
    }
}
