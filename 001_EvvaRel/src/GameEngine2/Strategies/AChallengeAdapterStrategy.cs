/*
 * Declares the challenge adapter contract: a coroutine Init plus calls that open the challenge
 * dialog and the help dialog from a named asset bundle.
 */
using System.Collections;
using System.Collections.Generic;
using GameEngine2.ModelStrategies;

using DorveRo.Network.Models;


namespace GameEngine2.Strategies
{
    public abstract class AChallengeAdapterStrategy : AViewStrategy
    {
        public abstract IEnumerator Init();
		public abstract void ShowChallengeDialog(string bundleName);
		public abstract void ShowHelpDialog(string bundleName);
    }
}
