/*
 * Highlights the symbols of one winning payline on an overlay, one reel at a time, and highlights
 * every bonus symbol in the visible outcome. Init stores the reels, timings and the current
 * stage's payline table, so it has to run before any payline is cycled. CyclePaylineOutcome starts
 * HighlightPaylineSymbols and keeps its coroutine handle, so that EndCycleOutcomes can stop a
 * trace that is still running. Every symbol that gets lit is added to highlightingSlotSymbols, and
 * StopHighlightingSymbols later hides all of them, whether they came from a payline trace or from
 * the bonus highlight.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GameEngine2.Strategies
{
	#region Strategy
	
	internal class SlotSymbolHighlightOverlay : AWinCyclerSubStrategy
	{
		#region Construction

		public SlotSymbolHighlightOverlay()
			: base()
		{ }

		#endregion
		#region Init & Cleanup

		public override IEnumerator Init(List<ASlotReelStrategy> slotReelStrategies, float resolveSpeed, float waitTime)
		{
			SlotReelStrategies = slotReelStrategies;
			ResolveSpeed = resolveSpeed;
			WaitTime = waitTime;
			// Each entry holds one row index per reel for a payline. The table is read once here,
			// so a later change of stage is not seen until Init runs again.
			parsedPaylines = GE2GameManager.GetInstance().getCurrentStage().MetaData.Paylines.PaylineList;

			yield return null;
		}

		#endregion
		#region internal methods

		// Hightlights on the outcome display by highlighting the symbols that
		// overlantes on the slot machine display.
		protected IEnumerator HighlightPaylineSymbols(int paylineIndex, int paylineMask)
		{
			List<int> symbolIndecies = parsedPaylines[paylineIndex];
			float accumulatedResolveTime = 0.0f;
			// Reels are visited in order, and a reel is lit only if its bit is set in paylineMask.
			// For example, with 5 reels and a mask of 7 (binary 00111), only reels 0, 1 and 2 are
			// highlighted.
			for (int reelIndex = 0; reelIndex < symbolIndecies.Count; reelIndex++)
			{
				// Isolates bit reelIndex and shifts it down to 0 or 1. A symbol the overlay marks
				// as disabled is passed over and adds no delay.
				if ( ( ( paylineMask & ( 1 << (reelIndex) ) ) >> reelIndex ) == 1 &&
				     OverlayController.SymbolEnabled[reelIndex][symbolIndecies[reelIndex]] == true)
				{
					ASlotSymbolStrategy slotSymbol = OverlayController.GetOverlaySlotSymbol(reelIndex, symbolIndecies[reelIndex]);
					if (slotSymbol != null)
					{
						highlightingSlotSymbols.Add(slotSymbol);
						slotSymbol.ShowHighlight();
						// Each lit symbol waits one equal share of ResolveSpeed. With ResolveSpeed
						// 1 on 5 reels and 3 lit symbols, 0.6 s is used up here.
						accumulatedResolveTime += ResolveSpeed / symbolIndecies.Count;

						yield return new WaitForSeconds(ResolveSpeed/symbolIndecies.Count);
					}
				}
			}
			
			// Waits for whatever part of ResolveSpeed was not used, plus WaitTime, so a trace
			// takes ResolveSpeed + WaitTime however many symbols light up. In the example above
			// the wait is WaitTime + 0.4 s.
			yield return new WaitForSeconds(WaitTime + ResolveSpeed - accumulatedResolveTime);
			StopHighlightingSymbols();
		}
		
		#endregion
		#region Data

		protected List<List<int>>		parsedPaylines;
		/// <summary>
		/// Holds every symbol currently lit by this overlay, from paylines and from bonus
		/// highlights alike. StopHighlightingSymbols empties it.
		/// </summary>
		protected List<ASlotSymbolStrategy>		highlightingSlotSymbols = new List<ASlotSymbolStrategy>();
		protected Coroutine					coPaylineTrace;
		
		#endregion
		#region Properties

		protected string evalType { get; set; }
		public override string EvalType { get { return evalType ; } set { evalType = value; } }
		protected float resolveSpeed { get; set; }
		public override float ResolveSpeed { get { return resolveSpeed ; } set { resolveSpeed = value; } }
		protected float waitTime { get; set; }
		public override float WaitTime { get { return waitTime ; } set { waitTime = value; } }

		public OverlayControllerStrategy OverlayController { get; protected set; }

		#endregion
		#region IWinCycler Implementation

		public override IEnumerator ShowOutcomes()
		{
			yield return null;
		}

		public override IEnumerator HideOutcomes()
		{
			yield return null;
		}

		public override IEnumerator EndCycleOutcomes()
		{
			if (coPaylineTrace != null) { StopCoroutine(coPaylineTrace); }
			StopHighlightingSymbols();

			yield return null;
		}

		public override IEnumerator CyclePaylineOutcome(long[] index)
		{
			// index is one payline-win triple: element 0 is the payline index and element 2 is the
			// reel bitmask. The handle is stored so EndCycleOutcomes can stop the trace partway
			// through.
			coPaylineTrace = StartCoroutine(HighlightPaylineSymbols((int)index[0], (int)index[2]));
			yield return coPaylineTrace;
		}
		
		public override IEnumerator ShowBonusHighlight()
		{
			for ( int reelIndex = 0 ; reelIndex < SlotReelStrategies.Count ; reelIndex++ )
			{
				ASlotReelStrategy slotReel = SlotReelStrategies[ reelIndex ];
				
				for ( int symbolIndex = 0 ; symbolIndex < slotReel.OutcomeSymbolsCount ; symbolIndex++ )
				{	
					// Skips the BeforeOutcomeSymbolsCount symbols at the start of the reel strip,
					// so only the visible outcome window is checked.
					ASlotSymbolStrategy slotSymbol = slotReel.SlotSymbolStrategies[ slotReel.BeforeOutcomeSymbolsCount + symbolIndex ];

					string nextSymbolName = slotSymbol.CurrentSymbolName;
					// This is a substring match, so any symbol name that contains BonusSymbolName
					// counts as a bonus symbol.
					if ( nextSymbolName.Contains(BonusSymbolName) )
					{
						highlightingSlotSymbols.Add ( slotSymbol );
						slotSymbol.ShowHighlight ();
					}
				}
			}
			// The bonus highlights are not removed here; they stay lit until HideBonusHighlight or
			// EndCycleOutcomes runs.
			yield return new WaitForSeconds(WaitTime);
		}

		public override IEnumerator HideBonusHighlight()
		{
			StopHighlightingSymbols();
			
			yield return null;
		}
		public void StopHighlightingSymbols ()
		{
			if (highlightingSlotSymbols != null)
			{
				foreach( ASlotSymbolStrategy symbol in highlightingSlotSymbols)
				{
					if ( symbol != null )
					{
						symbol.HideHighlight ();
					}
				}
				
				// The list is replaced with a new one instead of being cleared, which starts the
				// next set of highlights empty.
				highlightingSlotSymbols = new List<ASlotSymbolStrategy>();
			}
		}
		#endregion
	}

	#endregion
}
