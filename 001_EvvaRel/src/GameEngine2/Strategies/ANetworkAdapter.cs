/*
 * Declares the network adapter contract: coroutines for a spin, a free spin and a generic request
 * taking string parameters, plus a call that adds network strategies by name.
 */
using System.Collections;
using System.Collections.Generic;
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
    public abstract class ANetworkAdapter : AViewStrategy
    {
        public abstract IEnumerator Spin();

        public abstract IEnumerator FreeSpin();

		public abstract IEnumerator GenericRequest(string[] stringParams);

		public abstract void AddNetworkStrategies(string[] strategyNames);
    }
}
