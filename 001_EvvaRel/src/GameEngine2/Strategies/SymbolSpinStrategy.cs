/*
 * Animates a symbol's shape child as a scrolling strip texture, where the vertical texture offset
 * selects an entry of StripSymbolNames and entry i sits at i divided by the count.
 * ShowSymbolOverlay may snap the offset straight to the current symbol. Instead, when an outcome
 * provider returns a different name for the symbol's reel and row, it starts SpinSymbolToOutcome.
 * That coroutine eases the offset through SpinDownRotations full turns onto the outcome over
 * SpinDownTime seconds and dispatches optional sounds. spinningSymbolCount counts spins in
 * progress, so WaitForSpinningSymbols can wait for all of them and then stop the looping sound.
 * The looping flag keeps that sound from being started again while it plays.
 */
using System.Collections.Generic;
using static GameEngine2.GameEvents;
using UnityEngine;

namespace GameEngine2.Strategies
{
    internal class SymbolSpinStrategy : ASlotSymbolSubStrategy
    {
        /// <summary>
        /// Raised when a spin starts and lowered when its easing loop ends; WaitForSpinningSymbols
        /// waits for it to reach zero.
        /// </summary>
        protected int spinningSymbolCount = 0;
        /// <summary>
        /// Shared across spins on this instance; set when the loop sound starts and cleared only by
        /// WaitForSpinningSymbols.
        /// </summary>
        protected bool loopingSpinDownSoundIsPlaying = false;
        /// <summary>
        /// When null, no spin happens and the shape snaps to the current symbol.
        /// </summary>
        protected IGetSymbolSpinOutcome symbolSpinOutcomeProvider = null;

        // Serialized variables
        protected List<string> stripSymbolNames = new List<string>();
        /// <summary>
        /// Name of the direct child whose renderer's main texture offset is moved.
        /// </summary>
        protected string shapeName = "Shape";
        protected float spinSpeed = 5.0f;
        /// <summary>
        /// Whole texture turns added before the offset settles on the outcome.
        /// </summary>
        protected int spinDownRotations = 3;
        /// <summary>
        /// Seconds the eased spin lasts.
        /// </summary>
        protected float spinDownTime = 3.0f;
        /// <summary>
        /// An empty name turns that sound off; the same holds for the two sound names below.
        /// </summary>
        protected string spinDownSoundName = string.Empty;
        protected string loopingSpinDownSoundName = string.Empty;
        protected string spinDownStartSoundName = string.Empty;

        // Constructor
        public SymbolSpinStrategy()
        {
        }

        /// <summary>
        /// Sets the offset at once with no animation; a null transform or a name not on the strip
        /// leaves it unchanged.
        /// </summary>
        protected void SnapToSymbol(Transform shapeTransform, string symbolName)
        {
            if (shapeTransform == null || symbolName == string.Empty)
            {
                return;
            }

            int symbolIndex = StripSymbolNames.IndexOf(symbolName);
            if (StripSymbolNames != null && (StripSymbolNames.Count > 0) && (symbolIndex >= 0))
            {
                // With 8 strip entries, index 3 gives an offset of 0.375.
                float yOffset = symbolIndex / (float)StripSymbolNames.Count;
                // Only the vertical offset is replaced; the horizontal one is kept.
                Vector2 initialOffsets = shapeTransform.gameObject.GetComponent<Renderer>().material.GetTextureOffset("_MainTex");
                Vector2 currentOffsets = initialOffsets;
                currentOffsets.y = yOffset;
                shapeTransform.gameObject.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", currentOffsets);
            }
        }

        public IGetSymbolSpinOutcome SymbolSpinOutcomeProvider
        {
            get
            {
                return symbolSpinOutcomeProvider;
            }
            set
            {
                symbolSpinOutcomeProvider = value;
            }
        }

        /// <summary>
        /// Order matters, because an entry's position in this list sets its texture offset.
        /// </summary>
        public List<string> StripSymbolNames
        {
            get
            {
                return stripSymbolNames;
            }
            set
            {
                stripSymbolNames = value;
            }
        }

        public string ShapeName
        {
            get
            {
                return shapeName;
            }
            set
            {
                shapeName = value;
            }
        }

        public float SpinSpeed
        {
            get
            {
                return spinSpeed;
            }
            set
            {
                spinSpeed = value;
            }
        }

        public int SpinDownRotations
        {
            get
            {
                return spinDownRotations;
            }
            set
            {
                spinDownRotations = value;
            }
        }

        public float SpinDownTime
        {
            get
            {
                return spinDownTime;
            }
            set
            {
                spinDownTime = value;
            }
        }

        public string SpinDownSoundName
        {
            get
            {
                return spinDownSoundName;
            }
            set
            {
                spinDownSoundName = value;
            }
        }

        public string LoopingSpinDownSoundName
        {
            get
            {
                return loopingSpinDownSoundName;
            }
            set
            {
                loopingSpinDownSoundName = value;
            }
        }

        public string SpinDownStartSoundName
        {
            get
            {
                return spinDownStartSoundName;
            }
            set
            {
                spinDownStartSoundName = value;
            }
        }

        public override void ShowSymbolOverlay(ASlotSymbolStrategy slotSymbol)
        {
            string currentSymbolName = slotSymbol.CurrentSymbolName;
            // The current name must be a key in SymbolDictionary.
            GameObject symbol = slotSymbol.SymbolDictionary[currentSymbolName];
            // Find with a plain name checks direct children; without a shape child, nothing
            // happens.
            Transform shapeTransform = symbol.transform.Find(ShapeName);

            if (shapeTransform != null)
            {
                // A -1 reel or row skips the provider and snaps.
                if (slotSymbol.ReelIndex == -1 || slotSymbol.RowIndex == -1)
                {
                    SnapToSymbol(shapeTransform, currentSymbolName);
                }
                else
                {
                    string symbolNameViaOutcome = currentSymbolName;
                    if (SymbolSpinOutcomeProvider != null)
                    {
                        symbolNameViaOutcome = SymbolSpinOutcomeProvider.GetSymbolSpinOutcome(currentSymbolName, slotSymbol.ReelIndex, slotSymbol.RowIndex);
                    }

                    // Providers return the input name when nothing changes, so only a different
                    // name triggers a spin; for example, "A" with an outcome of "A3" spins to
                    // "A3".
                    if (symbolNameViaOutcome != currentSymbolName)
                    {
                        StartCoroutine(SpinSymbolToOutcome(shapeTransform, symbolNameViaOutcome));
                    }
                    else
                    {
                        SnapToSymbol(shapeTransform, currentSymbolName);
                    }
                }
            }
        }

        /// <summary>
        /// An outcome name that is not on the strip ends the coroutine at once, leaving the offset
        /// and the count unchanged.
        /// </summary>
        public System.Collections.IEnumerator SpinSymbolToOutcome(Transform shapeTransform, string symbolName)
        {

            int symbolIndex = StripSymbolNames.IndexOf(symbolName);

            if (shapeTransform == null || symbolIndex == -1)
            {
                yield break;
            }

            // Counted only after the early exit, so aborted spins never hold up
            // WaitForSpinningSymbols.
            spinningSymbolCount++;
           
            float yOffset = symbolIndex / (float)StripSymbolNames.Count;
            Vector2 initialOffsets = shapeTransform.gameObject.GetComponent<Renderer>().material.GetTextureOffset("_MainTex");
            Vector2 targetOffsets = initialOffsets;
            Vector2 currentOffsets = initialOffsets;
            // Keeps the whole part of the current offset and adds the turns plus the target: from
            // 0.375 with 3 turns to a target at 0.5, the goal is 0 + 3 + 0.5 = 3.5 and the delta
            // is 3.125. The fractional part matches what SnapToSymbol would set.
            targetOffsets.y = (int)initialOffsets.y + SpinDownRotations + yOffset;
            float yOffsetDelta = targetOffsets.y - initialOffsets.y;


            if (SpinDownStartSoundName != string.Empty)
            {
                SoundEventData eventData = new SoundEventData();
                eventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
                eventData.SoundName = SpinDownStartSoundName;
                GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, eventData);
            }

            // The loop sound starts with the first spin and is not restarted by spins that begin
            // while it plays.
            if (!loopingSpinDownSoundIsPlaying && LoopingSpinDownSoundName != string.Empty)
            {
                SoundEventData eventData = new SoundEventData();
                eventData.Handler = SoundEventData.SoundEventHandler.LoopSoundEffect;
                eventData.SoundName = LoopingSpinDownSoundName;
                GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, eventData);
                loopingSpinDownSoundIsPlaying = true;
            }
            
            // One-shot sounds, unlike the loop, are sent for each spin.
            if (SpinDownSoundName != string.Empty)
            {
                SoundEventData eventData = new SoundEventData();
                eventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
                eventData.SoundName = SpinDownSoundName;
                GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, eventData);
            }

            float spinDownStartTime = Time.time;
            float currentTime = 0.0f;
            
            // The condition uses the elapsed time from the previous frame, so one more frame with
            // time at or past SpinDownTime is drawn before the loop exits.
            while (currentTime < SpinDownTime)
            {
                currentTime = Time.time - spinDownStartTime;
                // Called with elapsed time, start value, total change and duration, so the offset
                // moves from the start value toward start plus delta with a small bounce at the
                // end.
                currentOffsets.y = GoEaseBack.EaseOutSmallBounce(currentTime, initialOffsets.y, yOffsetDelta, SpinDownTime);
                shapeTransform.gameObject.GetComponent<Renderer>().material.SetTextureOffset("_MainTex", currentOffsets);
                yield return null;
            }

            spinningSymbolCount--;
        }

        /// <summary>
        /// Callers yield on this after starting spins so they resume only once all spins on this
        /// instance have finished.
        /// </summary>
        public System.Collections.IEnumerator WaitForSpinningSymbols()
        {
            // Checks once per frame.
            while (spinningSymbolCount > 0)
            {
                yield return null;
            }

            // Stops the loop sound only if this instance started it, and clears the flag so the
            // next spin can start it again.
            if (loopingSpinDownSoundIsPlaying && LoopingSpinDownSoundName != string.Empty)
            {
                SoundEventData eventData = new SoundEventData();
                eventData.Handler = SoundEventData.SoundEventHandler.StopLoopingSoundEffect;
                eventData.SoundName = LoopingSpinDownSoundName;
                GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.SOUND_EVENT, eventData);
                loopingSpinDownSoundIsPlaying = false;
            }
        }
    }
}
