using System.Diagnostics;
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;

using static GameEngine2.GameEvents;

namespace GameEngine2.Strategies
{
    // <summary>
    // This strategy triggers a 'ReelStopSoundStrategy' but only if the symbol determined
    // by that strategy is present. The symbol has an animator attached and the animator will
    // play when the ReelStopSoundStrategy finds the symbol we are looking for and triggers 
    // a sound. See ReelStopSoundStrategy for more detail about the reel stop sound.
    // </summary>
    public class ReelStopSymbolAnimationAndSoundStrategy : ReelStopSoundStrategy
    {

        // <summary>
        // The animation name to play if the ReelStopSoundStrategy finds the symbol and
        // triggers a sound of a reel stop.
        // </summary>
        public string AnimationName { get; set; }

        // <summary>
        // If true, the animator will not be used. Instead an art event will be fired
        // so the configured slot symbol can be animated through art event manipulation.
        // </summary>
        protected bool dispatchArtEvents = false;

        // <summary>
        // Gets or sets a bool value that indicates whether or not to dispatch art events or focus
        // on the the animation name to play when the reel stop sound is triggered by the slot reel.
        // </summary>
        public bool DispatchArtEvents
        {
            set
            {
                this.dispatchArtEvents = value;
            }
            get
            {
                return this.dispatchArtEvents;
            }
        }

        // <summary>
        // Register the REEL_STOPPED event. This is run so that we can monitor when
        // a reel stops and evaluate if the symbol animation should play.
        /// <summary>
        public void Awake()
        {            
            // Register the event for REEL_STOPPED.
            GE2GameManager.GetInstance().Events.RegisterEvent(CoreEvents.REEL_STOPPED, this.Handle_REEL_STOPPED);
        }

        // <summary>
        // Unregister the REEL_STOPPED event when the game component is destroyed.
        // </summary>
        public void OnDestroy()
        {
            // Skipped while quitting, since the game manager may already be torn down and fetching
            // it then could recreate or touch a destroyed object.
            if (!GE2GameManager.isApplicationQuitting)
            {
                // Unregister the event for REEL_STOPPED.
                GE2GameManager.GetInstance().Events.UnRegisterEvent(CoreEvents.REEL_STOPPED, this.Handle_REEL_STOPPED);
            }
        }

        // <summary>
        // This method is run when a reel stops and determines if the animation should play based on the
        // looking for the symbol. The symbol is looked for in the ReelStopSoundStrategy, but this evalutes
        // to the same criteria.
        // <summary>
        // <param name="eventData">The slot reel that is being evaluated and contains the symbols.</param>
        private void Handle_REEL_STOPPED(object eventData)
        {
            // Depends on FindReelStopSoundName having run for this reel before the event, because
            // the triggered flag is what gates the animation.
            ASlotReelStrategy slotReel = eventData as ASlotReelStrategy;

            if (slotReel.ReelStopSoundTriggered)
            {
                foreach (ASlotSymbolStrategy slotSymbolStrategy in slotReel.SlotSymbolStrategies)
                {
                    // A negative row index marks a symbol outside the visible rows; the activeSelf
                    // check skips matching symbols whose object is hidden, and the dictionary
                    // lookup throws if the symbol name has no entry.
                    if ((slotSymbolStrategy.RowIndex > -1) && (slotSymbolStrategy.CurrentSymbolName == symbolName)
                            && slotSymbolStrategy.SymbolDictionary[symbolName].activeSelf)
                    {
                        // If we are configured to dispatch art events, do that so that 
                        // the symbol can be animated via art event xml file.
                        if (this.DispatchArtEvents)
                        {
                            // The art event carries the reel index and then the row index, in that
                            // order, so listeners can address one symbol cell.
                            GE2GameManager.GetInstance().Events.DispatchEvent(ArtEvent.ART_EVT_REEL_SYMBOL_ANIMATE, new List<int>() { slotReel.ReelIndex, slotSymbolStrategy.RowIndex });
                        }
                        else
                        {
                            // This is the animator attached to the symbol object.
                            Animator animator = slotSymbolStrategy.SymbolDictionary[symbolName].GetComponent<Animator>();

                            // If we did not find the animator, trace error.
                            if (animator == null)
                            {
                                Trace.TraceError("No animator attached to symbol [" + symbolName + "]");
                                // One symbol lacking an animator does not stop the others on the
                                // reel from animating.
                                continue;
                            }

                            // Play the symbol animation.
                            animator.Play(this.AnimationName);
                        }


                    }
                }
            }
        }

    }
}
