/*
 * Abstract view strategy that hands out a GameObject on request. One subclass forwards each
 * request to an accumulator strategy.
 */
using UnityEngine;
using GameEngine2.Strategies;

namespace GameEngine2.Strategies
{
    public abstract class AGameObjectGettor : AViewStrategy
    {
        public abstract GameObject GetGameObject();
    }

    public class GraphicalAccumulatorObjectGettor : AGameObjectGettor
    {
        public GraphicalAccumulatorObjectGettor()
        {
        }

        public AGraphicalAccumulatorStrategy GraphicalAccumulator { get; set; }

        public override GameObject GetGameObject()
        {
            // GraphicalAccumulator must be assigned before this is called.
            return GraphicalAccumulator.GetNextCountObject();
        }
    }
}
