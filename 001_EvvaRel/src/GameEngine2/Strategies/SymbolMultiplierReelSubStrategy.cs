/*
 * Shows a multiplier on multiplier symbols. Init attaches one SymbolMultiplierSubStrategy to each
 * symbol object, so Init must run before either reel hook. At reel start, every visible listed
 * symbol is deactivated under MultiplierParentName. At reel stop, the first multiplier of the
 * first wild feature in RevealOutcomesModelStrategy is activated on those symbols.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
    public class SymbolMultiplierReelSubStrategy : ASlotReelSubStrategy
    {
        /// <summary>
        /// Filled by Init with one entry for each symbol, and both hooks index it directly.
        /// </summary>
        protected Dictionary<ASlotSymbolStrategy, SymbolMultiplierSubStrategy> multiplierStrategies;
        protected string multiplierParentName = string.Empty;

        #region ASlotReelSubStrategy properties
        public List<string> MultiplierSymbolNames
        {
            get;
            set;
        }

        public string MultiplierParentName
        {
        	get{ return multiplierParentName; }
        	set{ multiplierParentName = value; }
        }
		#endregion
        
        public override void Init (ASlotReelStrategy slotReelStrategy)
        {
            SlotReelStgy = slotReelStrategy;
            multiplierStrategies = new Dictionary<ASlotSymbolStrategy, SymbolMultiplierSubStrategy>();
            foreach (ASlotSymbolStrategy symbol in slotReelStrategy.SlotSymbolStrategies)
            {
                SymbolMultiplierSubStrategy strategy = symbol.SlotSymbolObject.AddComponent<SymbolMultiplierSubStrategy> ();
                strategy.Init( symbol);
                multiplierStrategies.Add( symbol, strategy );
            }
        }
        

      	/// <summary>
      	/// Returns null when the model is absent or has no PossibleWildFeature, so callers need
      	/// only one null check.
      	/// </summary>
      	protected RevealOutcomesModelStrategy GetRevealOutcomeResult()
        {
	        RevealOutcomesModelStrategy outcome = GameEngine2.GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<RevealOutcomesModelStrategy>(string.Empty, string.Empty, true);
        	
        	if ( outcome != null && outcome.PossibleWildFeature != null )
        		return outcome;
        	else
        		return null;
        }
        
        
        public override IEnumerator OnReelStart ()
        {
			foreach (ASlotSymbolStrategy symbol in SlotReelStgy.SlotSymbolStrategies)
			{
			    if (symbol.RowIndex > -1 
				&& MultiplierSymbolNames.Contains(symbol.CurrentSymbolName))
			    {
					// Symbols whose current visual is inactive are skipped, both here and at stop.
					if ( symbol.SymbolDictionary[symbol.CurrentSymbolName].activeSelf )
						multiplierStrategies[symbol].Deactivate( MultiplierParentName );
			    }
			}
			            
            yield return null;
        }
        
        public override IEnumerator OnReelStop ()
        {
			RevealOutcomesModelStrategy result = GetRevealOutcomeResult();
			
			// An empty feature array also ends the coroutine before anything is activated.
			if ( result == null || result.PossibleWildFeature == null || result.PossibleWildFeature.Length == 0 )
				yield break;

            // With no multipliers listed, nothing is activated and any multiplier shown earlier
            // stays cleared from reel start.
            if (result.PossibleWildFeature[0].PossibleMultiplier.Length > 0)
            {
                // Only the first entry is used. Example: PossibleMultiplier {3,5} shows 3 on every
                // matching symbol.
                int multiplier = result.PossibleWildFeature[0].PossibleMultiplier[0];

                foreach (ASlotSymbolStrategy symbol in SlotReelStgy.SlotSymbolStrategies)
                {
                    if (symbol.RowIndex > -1
                    && MultiplierSymbolNames.Contains(symbol.CurrentSymbolName))
                    {
						if ( symbol.SymbolDictionary[symbol.CurrentSymbolName].activeSelf )
                        	multiplierStrategies[symbol].Activate( MultiplierParentName, multiplier );
                    }
                }
            }
            yield return null;
        }
        
    }
}
