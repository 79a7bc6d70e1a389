/*
 * Highlights a listed, active symbol by reusing or adding a BounceScript component and calling
 * Bounce with the configured layer, scale, offset and duration. Symbols for which IsUnderOverlay
 * returns true are skipped. IsUnderOverlay reads the overlay controller's SymbolEnabled entry for
 * the symbol's reel and row, and returns false when no controller is set. When a highlight sound
 * is named, ShowHighlight dispatches a play event once and sets playingHighlightSound. Further
 * ShowHighlight calls on this instance send no more play events until HideHighlight dispatches the
 * stop event and clears the flag.
 */
using System.Collections.Generic;
using UnityEngine;
using static GameEngine2.GameEvents;

namespace GameEngine2.Strategies
{
    internal class SymbolBounce : ASlotSymbolSubStrategy
    {
    // Private Variables
        protected bool playingHighlightSound = false;

    // Serialized variables
        protected float bounceLayer = 0.0f;
        protected Vector3 bounceOffset = Vector3.zero;
        /// <summary>
        /// Scale handed to BounceScript.Bounce.
        /// </summary>
        protected float bounceScale = 1.5f;
        /// <summary>
        /// Duration handed to BounceScript.Bounce.
        /// </summary>
        protected float bounceDuration = 5.0f;
        /// <summary>
        /// Symbols that bounce; an entry at index 0 equal to AllSymbolsName makes any symbol
        /// bounce.
        /// </summary>
        protected List<string> symbolNames = new List<string>();
        /// <summary>
        /// An empty name turns the highlight sound off; both play and stop are skipped.
        /// </summary>
        protected string highlightSoundName = string.Empty;

    // Constructor
        public SymbolBounce()
        {
        }

        public override void Init(ASlotSymbolStrategy slotSymbol)
        {
        }

    // Public Accessors
        public float BounceLayer
        {
            get
            {
                return bounceLayer;
            }
            set
            {
                bounceLayer = value;
            }
        }

        public Vector3 BounceOffset
        {
            get
            {
                return bounceOffset;
            }
            set
            {
                bounceOffset = value;
            }
        }

        public float BounceScale
        {
            get
            {
                return bounceScale;
            }
            set
            {
                bounceScale = value;
            }
        }

        public float BounceDuration
        {
            get
            {
                return bounceDuration;
            }
            set
            {
                bounceDuration = value;
            }
        }
        
        /// <summary>
        /// Optional; when null, no symbol counts as under the overlay.
        /// </summary>
        public AOverlayControllerStrategy OverlayController
        {
            get;
            set;
        }
        
        public override List<string> SymbolNames
        {
            get
            {
                return symbolNames;
            }
            set
            {
                symbolNames = value;
            }
        }

        public string HighlightSoundName
        {
            get
            {
                return highlightSoundName;
            }
            set
            {
                highlightSoundName = value;
            }
        }

        public override System.Collections.IEnumerator ShowHighlight(ASlotSymbolStrategy slotSymbol)
        {
            // The current name must be a key in SymbolDictionary.
            GameObject symbol = slotSymbol.SymbolDictionary[slotSymbol.CurrentSymbolName];

            // When the current name is not listed, index 0 is read, so SymbolNames needs at least
            // one entry.
            if (SymbolNames.Contains(slotSymbol.CurrentSymbolName) || SymbolNames[0] == AllSymbolsName)
            {
                if (symbol.activeInHierarchy && !IsUnderOverlay(slotSymbol))
                {
                    // The component is reused when present, so repeated highlights do not stack
                    // several BounceScripts on one symbol.
                    BounceScript bounce = symbol.GetComponent<BounceScript>();

                    if (bounce == null)
                    {
                        bounce = symbol.AddComponent<BounceScript>();
                    }

                    // BounceLayer is stored as a float but passed as an int, so it is truncated:
                    // 2.7 becomes layer 2.
                    bounce.Bounce((int)BounceLayer, BounceScale, BounceOffset, BounceDuration);

                    // The flag keeps repeated ShowHighlight calls on this instance from starting
                    // the sound again until HideHighlight has run.
                    if (HighlightSoundName != string.Empty && !playingHighlightSound)
                    {
                        SoundEventData eventData = new SoundEventData();
                        eventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
                        eventData.SoundName = HighlightSoundName;

                        // Plays through the game manager's event system as a SOUND_EVENT rather
                        // than calling a sound player directly.
                        GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, eventData);
                        playingHighlightSound = true;
                    }
                }
            }
            yield return null;
        }

        protected bool IsUnderOverlay(ASlotSymbolStrategy slotSymbol)
        {
            if (OverlayController != null)
            {
                // Indexed by reel first, then row; both indices must lie within the controller's
                // arrays.
                return OverlayController.SymbolEnabled[slotSymbol.ReelIndex][slotSymbol.RowIndex];
            }
            else
            {
                return false;
            }
        }

        public override System.Collections.IEnumerator HideHighlight(ASlotSymbolStrategy slotSymbol)
        {
            // A stop is sent only when this instance started the sound, so a hide without a prior
            // show dispatches nothing.
            if (HighlightSoundName != string.Empty && playingHighlightSound)
            {
                SoundEventData eventData = new SoundEventData();
                eventData.Handler = SoundEventData.SoundEventHandler.StopSoundEffect;
                eventData.SoundName = HighlightSoundName;

                GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, eventData);
                playingHighlightSound = false;
            }

            // Yields one frame so callers can run this as a coroutine like ShowHighlight.
            yield return null;
        }
    }
}
