/*
 * Reveals symbols whose outcome differs from what is shown, with SymbolSpinOutcomeProvider
 * deciding each outcome name. If no provider is set, every name maps to itself and nothing is
 * revealed. ShowOnReels redraws the reels' outcome slots in place and can play a sound named after
 * each new symbol. ShowOnOverlay builds the names from the spin model's symbol indices and
 * activates overlay symbols instead. TransferOverlaySymbolToReels copies overlay names onto the
 * reel slots and deactivates those overlay symbols, while ClearOverlay deactivates every outcome
 * position. Each show waits its delay only when at least one remap happened.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
	public class RevealRemappedSymbolsStrategy : ARevealRemappedSymbolsStrategy
	{
		/// <summary>
		/// Both reveals wait 2 seconds unless configured otherwise.
		/// </summary>
		protected float showOnReelsDelayTime = 2f;
		protected float showOnOverlayDelayTime = 2f;
		
		public override float ShowOnReelsDelayTime
		{
			get{ return showOnReelsDelayTime; }
			set{ showOnReelsDelayTime = value; }
		}
		
		public override float ShowOnOverlayDelayTime
		{
			get { return showOnOverlayDelayTime; }
			set { showOnOverlayDelayTime = value; }
		}
		
		public override IEnumerator ShowOnReels()
		{
			bool symbolRemapsFound = false;
			
			for ( int reelIndex = 0; reelIndex < ReelSet.SlotReelStrategies.Count; reelIndex++ )
			{
				ASlotReelStrategy reel = ReelSet.SlotReelStrategies[reelIndex];
				
				for ( int outcomeIndex = 0; outcomeIndex < reel.OutcomeSymbolsCount; outcomeIndex++ )
				{
					// Outcome slots start after the padding slots. Example: with one padding slot,
					// outcomeIndex 0 reads slot 1.
					ASlotSymbolStrategy slotSymbol = reel.SlotSymbolStrategies[reel.BeforeOutcomeSymbolsCount + outcomeIndex];
					string currentReelSymbol = slotSymbol.CurrentSymbolName;
					
					string symbolSpinOutcomeName = currentReelSymbol;
					
					if ( SymbolSpinOutcomeProvider != null )
					{
						// The reel and row come from the slot itself, not from the loop counters.
						symbolSpinOutcomeName = SymbolSpinOutcomeProvider.GetSymbolSpinOutcome(currentReelSymbol, slotSymbol.ReelIndex, slotSymbol.RowIndex);
					}

					// we need to change it, and have outcome to reveal remapping
					if ( currentReelSymbol != symbolSpinOutcomeName )
					{
						symbolRemapsFound = true;
						slotSymbol.DisplaySymbol( symbolSpinOutcomeName, -1, -1, true );

						// A sound plays only if the current stage's SoundList has a key equal to
						// the new symbol name, and that name is also used as the sound name.
						if ( GE2GameManager.GetInstance().getCurrentStage().MetaData.SoundList.ContainsKey( symbolSpinOutcomeName ))
						{
			                SoundEventData soundEventData = new SoundEventData();
							soundEventData.Handler = SoundEventData.SoundEventHandler.PlaySoundEffect;
							soundEventData.SoundName = symbolSpinOutcomeName;
							GE2GameManager.GetInstance().Events.DispatchEvent( GameEvents.CoreEvents.SOUND_EVENT, soundEventData );
						}
					}
				}
			}
			
			if ( symbolRemapsFound )
			{
				// A single wait covers every reel, not one wait per remapped symbol.
				yield return new WaitForSeconds(ShowOnReelsDelayTime);
			}
		}

		public override IEnumerator ShowOnOverlay()
		{
			bool symbolRemapsFound = false;
			
			GameModel model = GE2GameManager.GetInstance().GameModel;
			// SymbolsAtIndexPosition maps symbol indices to names. ReelsBySymbolIndex stores, for
			// each reel and row, an index into that list, so a stored value of 3 resolves to
			// symbolNames[3].
			SpinMetaDataModelStrategy spinMetaDataModel = GE2GameManager.GetInstance().GameModel.ComponentModel.getModel<SpinMetaDataModelStrategy>(string.Empty, string.Empty, true);

			IList<string> symbolNames = null;
			
			if ( spinMetaDataModel != null && spinMetaDataModel.SymbolsAtIndexPosition != null )
			{
				symbolNames = spinMetaDataModel.SymbolsAtIndexPosition;
			}
			
			SpinModelStrategy spinModel = model.ComponentModel.getModel<SpinModelStrategy>(string.Empty, string.Empty, true);
			
			// If the names, the spin model or its indices are missing, the coroutine ends with no
			// reveal and no wait.
			if ( symbolNames != null && spinModel != null && spinModel.ReelsBySymbolIndex != null )
			{
				// reconstruct reel strips from reelsBySymbolIndex
				int[][] reelsBySymbolIndex = spinModel.ReelsBySymbolIndex;
				for ( int reelIndex = 0; reelIndex < reelsBySymbolIndex.Length; ++reelIndex )
				{
					int[] reelBySymbolIndex = reelsBySymbolIndex[ reelIndex ];
					// rowIndex here is the position in the index array. It is passed to both the
					// provider and the overlay.
					for ( int rowIndex = 0; rowIndex < reelBySymbolIndex.Length; ++rowIndex )
					{
						int symbolIndex = reelBySymbolIndex[ rowIndex ];
						string currentReelSymbol = symbolNames[ symbolIndex ];
						
						string symbolSpinOutcomeName = currentReelSymbol;
						
						if ( SymbolSpinOutcomeProvider != null )
						{
							symbolSpinOutcomeName = SymbolSpinOutcomeProvider.GetSymbolSpinOutcome(currentReelSymbol, reelIndex, rowIndex);
						}
						
						// we need to change it, and have outcome to reveal remapping
						if ( currentReelSymbol != symbolSpinOutcomeName )
						{
							symbolRemapsFound = true;
							OverlayController.ActivateSymbol( reelIndex, rowIndex, symbolSpinOutcomeName, true );
						}
					}
				}
				
				if ( symbolRemapsFound )
				{
					yield return new WaitForSeconds( ShowOnOverlayDelayTime );
				}
				
			}
		}
		
		public override void TransferOverlaySymbolToReels()
		{
			for ( int reelIndex = 0; reelIndex < ReelSet.SlotReelStrategies.Count; reelIndex++ )
			{
				ASlotReelStrategy reel = ReelSet.SlotReelStrategies[reelIndex];
				
				for ( int outcomeIndex = 0; outcomeIndex < reel.OutcomeSymbolsCount; outcomeIndex++ )
				{
					// The overlay is addressed by reel and outcome position, matching the reel
					// slot read below.
					ASlotSymbolStrategy overlaySlotSymbol = OverlayController.GetOverlaySlotSymbol( reelIndex, outcomeIndex );
					
					if ( overlaySlotSymbol != null )
					{
						string symbolName = overlaySlotSymbol.CurrentSymbolName;
						
						// An overlay slot with no name is left alone and its reel slot is not
						// changed.
						if ( !string.IsNullOrEmpty(symbolName) )
						{
							ASlotSymbolStrategy actualSlotSymbol = reel.SlotSymbolStrategies[reel.BeforeOutcomeSymbolsCount + outcomeIndex];
							
							if ( actualSlotSymbol != null )
							{
								actualSlotSymbol.DisplaySymbol( symbolName, -1, -1, true );
							}
							
							// Deactivates the overlay symbol after its name has been copied to the
							// reel, so it is not shown twice.
							OverlayController.ActivateSymbol( reelIndex, outcomeIndex, null, false );
						}
					}
				}
			}
		}
		
		public override void ClearOverlay()
		{
			for ( int reelIndex = 0; reelIndex < ReelSet.SlotReelStrategies.Count; reelIndex++ )
			{
				ASlotReelStrategy reel = ReelSet.SlotReelStrategies[reelIndex];
				
				for ( int outcomeIndex = 0; outcomeIndex < reel.OutcomeSymbolsCount; outcomeIndex++ )
				{
					ASlotSymbolStrategy slotSymbol = reel.SlotSymbolStrategies[reel.BeforeOutcomeSymbolsCount + outcomeIndex];
					
					// Deactivates every outcome position, whether or not it was activated.
					OverlayController.ActivateSymbol( reelIndex, outcomeIndex, null, false );
				}
			}			
		}
		
	}
}
