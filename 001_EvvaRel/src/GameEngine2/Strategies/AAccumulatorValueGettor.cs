/*
 * Abstract view strategy that reports a total count and a latest count.
 */
using UnityEngine;

namespace GameEngine2.Strategies
{
    public abstract class AAccumulatorValueGettor : AViewStrategy
    {
        public abstract int GetTotalCount();
        public abstract int GetLatestCount();    
    }
}
