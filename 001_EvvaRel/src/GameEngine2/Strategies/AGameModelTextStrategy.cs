using GameEngine2.ModelStrategies;
using UnityEngine;

namespace GameEngine2.Strategies
{
    /// <summary>
    /// A class that provides a data driven string with specific properties being serviced from an underlying series of models.
    /// </summary>
    public abstract class AGameModelTextStrategy : DynamicModelTextStrategy
    {
    }
}
