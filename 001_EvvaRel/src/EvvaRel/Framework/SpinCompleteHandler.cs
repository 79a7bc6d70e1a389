namespace EvvaRel.Framework
{
    using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;
    

    /// <summary>
    /// Per-game bonus and state flow that runs after a spin. SlotsSpinController reads its two
    /// public flags to decide whether to unlock the HUD, start payline cycles or allow the next
    /// spin.
    /// </summary>
    public abstract class SpinCompleteHandler : MonoBehaviour
    {
        
     
        /// <summary>
        /// Spin type definielation of order in which spins complete process.
        /// </summary>
        public enum SpinState
        {
            SPIN, FREESPIN, SHAQSPIN, RESPIN, SPINTILWIN
        }

        /// <summary>
        /// Set when a bonus game will follow this spin. EndAutoSpins clears it.
        /// </summary>
        public bool willEnterBonusGame = false;
        /// <summary>
        /// Set from CheckBlockingBonusEvents on every result. While true, IsReadyToSpin refuses new
        /// spins.
        /// </summary>
        public bool blockingBonusInProgress = false;

        public SpinState PreviousSpinState { get; set; }
      
        protected SpinState CurrentSpinState;
        protected SlotsSubView SubView;
        
        //Per state behaviour
        public abstract void   Initialize(SlotsSubView subview);
        public abstract void   Activate();
        
        //State Transition
        public abstract void ExitCurrentState();
        public abstract void TransitionToState(SpinState newState);
        
        
        //Triggers
        public abstract bool   FreeSpinTriggered(ISpinResult spinResult);
        public abstract bool   BonusTriggered   (ISpinResult spinResult);
        /// <summary>
        /// Awaited by DisplaySpinResults after the reels and paylines are shown. Switching
        /// controllers here stops the autospin continuation in the caller.
        /// </summary>
        public abstract IEnumerator HandleBonusEvents(ISpinResult spinResult);

        /// <summary>
        /// Starts the bonus game; any exception is logged and willEnterBonusGame cleared, so the
        /// caller goes on with the remaining components.
        /// </summary>
        protected void TryPlayBonusGame(DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents.SlotsBonusComponent bonusGame)
        {
            try
            {
                SubView.PlayBonusGame(bonusGame);
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
                willEnterBonusGame = false;
            }
        }
    
    }

}
