/*
 * Free-spin controller that builds its banner texts from the game's free-spin value and, before
 * handing off to the accumulated free-spin start, turns off progressive symbols and hides the
 * progressive container when the game has one.
 */
using System.Collections;
using EvvaRel.Framework;
using UnityEngine;

namespace EvvaRel.Games.Generic
{
    public class GenericFreeSpinController : AccumulatedFreeSpinController
    {
        private bool isWaitingForFSChoice;

        public GenericFreeSpinController() : base() { }

        public override string GetFreeSpinMessage()
        {
            // For a free-spin value of 3 this yields "3X pays in FREE SPIN Bonus".
            return GameDataManager.GetFreeSpinValue(SubView.GameID) + "X pays in FREE SPIN Bonus";
        }

        public override string GetFreeSpinPayoutValue()
        {
            return GameDataManager.GetFreeSpinValue(SubView.GameID) + "X PAYOUTS";
        }

        /// <summary>
        /// Clears the flag that BeginFreeSpins polls; both arguments are unused.
        /// </summary>
        public void ContinueFS(int count, int multiplier = -1)
        {
            isWaitingForFSChoice = false;
        }

        public override IEnumerator BeginFreeSpins(int freespins)
        {
            if (GameDataManager.ShouldCreateFSDialog(SubView.GameID))
            {
                isWaitingForFSChoice = false;

                // Polls every 0.2 seconds for as long as the flag stays set.
                while (isWaitingForFSChoice)
                    yield return new WaitForSeconds(0.2f);
            }

            // Disable any progressives, as they interfere with free spins.
            if (MetaControllers.GetInstance().ProgressiveController.getGameHasProgressive(null))
            {
                MetaControllers.GetInstance().ProgressiveController.shouldShowProgressiveSymbols = false;
                MetaControllers.GetInstance().ProgressiveController.hideProgressiveContainer();
            }

            // The base start runs as its own coroutine and is not awaited here.
            StartCoroutine(Base_AccumulatedFreeSpinController_BeginFreeSpins(freespins));
        }
    }
}
