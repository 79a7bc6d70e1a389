/*
 * Runs the win presentation after a spin, handing each scatter, ways and payline win to its
 * sub-strategies in turn. FetchData reads the three win models from the game model into fields,
 * and ShowOutcomes, HighlightAllWinningSymbols and the cycling coroutine all read those fields.
 * Sub-strategies whose name is in IgnoredSubStrategyNames are skipped everywhere except
 * HideOutcomes. One whose EvalType is "Wait" or "wait" is awaited before the next one starts,
 * while the others run alongside. An "OnSkip" state change sets skipPressed, which stops showing
 * and cycling until Reset. EndCycleOutcomes clears isCyclingOutcomes, and the running loops check
 * that flag between steps so they stop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using static GameEngine2.GameEvents;
using GameEngine2.ModelStrategies;
using UnityEngine;

namespace GameEngine2.Strategies
{
	#region Strategy
	
	public class WinCyclerStrategy : AWinCyclerStrategy
	{
		#region Construction
		
		public WinCyclerStrategy()
			: base()
		{ }
		
		#endregion
		#region Init & Cleanup
		
		public override IEnumerator Init()
		{
			// Handle_CHANGE_STATE receives every CHANGE_STATE dispatch from now on, including the
			// NextEvent that this class dispatches itself. Each sub-strategy's Init is awaited in
			// list order.
			GE2GameManager.GetInstance().Events.RegisterEvent(CoreEvents.CHANGE_STATE, Handle_CHANGE_STATE);
			foreach ( AWinCyclerSubStrategy subStrategy in SubStrategies )
			{
				yield return StartCoroutine(subStrategy.Init(SlotReelStrategies, ResolveSpeed, WaitTime));
			}
			
			yield return null;
		}
		
		public void OnDestroy()
		{
			// Skips unregistering while the application is quitting.
			if ( !GE2GameManager.isApplicationQuitting )
			{
				GE2GameManager.GetInstance().Events.UnRegisterAll(this);
			}
		}
		
		protected void Handle_CHANGE_STATE(System.Object eventData)
		{
			// Only the "OnSkip" payload is handled. Hiding and ending both start in the same frame
			// without waiting on each other, and skipPressed stays set until Reset.
			if ( eventData as string == "OnSkip")
			{
				skipPressed=true;
				StartCoroutine(HideOutcomes());
				StartCoroutine(EndCycleOutcomes());
			}
		}
		#endregion
		#region Data 
		
		protected bool isCyclingOutcomes = false;
		protected bool skipPressed = false;
		
		/// <summary>
		/// Holds only the outer cycling coroutine. EndCycleOutcomes stops it, but coroutines it
		/// started are not stopped by that; they exit when they next check isCyclingOutcomes.
		/// </summary>
		private Coroutine LastStartedCoroutine;
		/// <summary>
		/// Set only by CycleOutcomesOnce. It makes CycleSingleOutcomes dispatch NextEvent once
		/// cycling ends.
		/// </summary>
		protected bool nextEventActive;
		#endregion
		#region Properties

		protected List<AWinCyclerSubStrategy> subStrategies;
		public override List<AWinCyclerSubStrategy> SubStrategies { get { return subStrategies; } set { subStrategies = value; } }
		
		private List<string> ignoredSubStrategyNames = new List<string>();
		public List<string> IgnoredSubStrategyNames { get { return ignoredSubStrategyNames; } set { ignoredSubStrategyNames = value; } }
		
		protected List<ASlotReelStrategy> slotReelStrategies;
		public override List<ASlotReelStrategy> SlotReelStrategies { get { return slotReelStrategies; } set { slotReelStrategies = value; } }

		protected float showOutcomesDelay;
		public override float ShowOutcomesDelay { get { return showOutcomesDelay; } set { showOutcomesDelay = value; } }

		protected float resolveSpeed { get; set; }
		public override float ResolveSpeed { get { return resolveSpeed; } set { resolveSpeed = value; } }

		protected float waitTime  { get; set; }
		public override float WaitTime { get { return waitTime; } set { waitTime = value; } }

		protected bool highlightSymbolsOnShowOutcomes;
		public override bool HighlightSymbolsOnShowOutcomes { get { return highlightSymbolsOnShowOutcomes; } set { highlightSymbolsOnShowOutcomes = value; } }
		/// <summary>
		/// A flat array of triples: payline index, a second value not read in this class, and a
		/// bitmask of contributing reels. For example, {3, x, 7, 0, y, 31} is two wins.
		/// </summary>
		protected long[] PayLineWins = new long[0];
		protected ScatterPayModelStrategy ScatterPayWins = new ScatterPayModelStrategy();
		protected WaysModelStrategy WaysWins = new WaysModelStrategy();
		
		public float CycleGapWaitTime{ get; set; }
		
		protected string nextEvent = "OnSkip";
		public override string NextEvent { get { return nextEvent; } set { nextEvent = value; } }
		
		protected string paylineModelName = "PaylineModelStrategy";
		public override string PaylineModelName { get { return paylineModelName; } set { paylineModelName = value; } }

		protected string waysModelName = "WaysModelStrategy";
		public override string WaysModelName { get { return waysModelName; } set { waysModelName = value; } }

		protected string scatterModelName = "ScatterPayModelStrategy";
		public override string ScatterModelName { get { return scatterModelName; } set { scatterModelName = value; } }

		#endregion
		#region IWinCycler imlementation
		

		public override void Reset ()
		{
			skipPressed = false;
		}

		public override IEnumerator FetchData()
		{
			// Each model is looked up by its configured name. A missing payline model sets
			// PayLineWins to null, and the scatter and ways fields simply take whatever the lookup
			// returns; every reader checks these values for null.
			GameModel model = GE2GameManager.GetInstance().GameModel;
			PaylineModelStrategy paylineModel = model.ComponentModel.getModel<PaylineModelStrategy>(PaylineModelName);
			ScatterPayModelStrategy scatterPayModel = model.ComponentModel.getModel<ScatterPayModelStrategy>(ScatterModelName);
			WaysModelStrategy waysPayModel = model.ComponentModel.getModel<WaysModelStrategy>(WaysModelName);

			if (paylineModel != null)
			{
				PayLineWins = paylineModel.PLW;
			}
			else
			{
				PayLineWins = null;	
			}

			ScatterPayWins = scatterPayModel;
			WaysWins = waysPayModel;
			
			yield return null;
		}
		
		public override IEnumerator ShowOutcomes()
		{
			if (skipPressed)
				yield break;
			
			foreach ( AWinCyclerSubStrategy subStrategy in SubStrategies )
			{
				if ( IgnoredSubStrategyNames.Contains(subStrategy.name) == true )
				{
					continue; 
				}
				
				// Sub-strategy ShowOutcomes calls are started and not awaited.
				StartCoroutine(subStrategy.ShowOutcomes());
			}
			
			// FetchData does all its work before its first yield, and StartCoroutine runs a
			// coroutine up to its first yield at once, so the fields are filled before the check
			// below.
			StartCoroutine(FetchData());
			
			// The delay and the optional highlight happen only when at least one kind of win
			// exists; a spin with no wins returns at once.
			if ( ( ScatterPayWins != null && ScatterPayWins.ProcessedScatter != null      && ScatterPayWins.ProcessedScatter.Count > 0 ) ||
			     ( WaysWins       != null && WaysWins.ProcessedWays       != null      && WaysWins.ProcessedWays.Count       > 0 ) ||
				 ( PayLineWins    != null && PayLineWins.Length           > 0 ) )
			{		
				if ( HighlightSymbolsOnShowOutcomes )
				{
					HighlightAllWinningSymbols();
				}
				
				// Waits ShowOutcomesDelay seconds one frame at a time, checking skipPressed each
				// frame so a skip cuts the wait short.
				float currentTime = Time.time;
				float targetTime = currentTime + ShowOutcomesDelay;
				while ( currentTime < targetTime )
				{
					if (skipPressed)
						break;
						
					yield return null;
					currentTime = Time.time;
				}
			}
		}
		
		public override IEnumerator HideOutcomes()
		{
			foreach ( AWinCyclerSubStrategy subStrategy in SubStrategies )
			{
				StartCoroutine(subStrategy.HideOutcomes());
			}
			
			yield return null;
		}
		
		public override void HighlightAllWinningSymbols()
		{
			int i = 0;
			string tags;
			List<string> symbolTagLists = new List<string>();
			// Each position is collected as a "reel,row" string so that a symbol belonging to
			// several wins appears only once.
			if (ScatterPayWins != null && ScatterPayWins.ProcessedScatter != null)
			{
				for (i= 0; i < ScatterPayWins.ProcessedScatter.Count; i++)
				{

					SingleScatterPayModelStrategy pay = ScatterPayWins.ProcessedScatter[i];

					foreach (int[] reelRow in pay.ReelRowsContributing)
					{
						if (reelRow.Length==2)
						{
							tags = reelRow[0].ToString() + "," + reelRow[1].ToString();
							if (!symbolTagLists.Contains(tags))
							{
								symbolTagLists.Add(tags);	
							}
						}
					}
				}
			}
				
			if (WaysWins != null && WaysWins.ProcessedWays != null)
			{
				for (i = 0; i < WaysWins.ProcessedWays.Count; i++)
				{

					SingleWaysModelStrategy pay = WaysWins.ProcessedWays[i];
					
					foreach (int[] reelRow in pay.ReelRowsContributing)
					{
						if (reelRow.Length==2)
						{
							tags = reelRow[0].ToString() + "," + reelRow[1].ToString();
							if (!symbolTagLists.Contains(tags))
							{
								symbolTagLists.Add(tags);
							}
						}
					}
				}
			}

			if (PayLineWins != null && GE2GameManager.GetInstance().getCurrentStage().MetaData.Paylines!=null)
			{
				List<List<int>> parsedPaylines = GE2GameManager.GetInstance().getCurrentStage().MetaData.Paylines.PaylineList;

				// Steps through PayLineWins three values at a time. For payline 3 with mask 7,
				// reels 0 to 2 add "0,r0", "1,r1" and "2,r2", where each r is paylineIndices at
				// that reel.
				for (i=0; i < PayLineWins.Length; i+=3)
				{
					long[] tempPay = new List<long>(PayLineWins).GetRange(i, 3).ToArray();
					int payLine = (int)tempPay[0];
					int payAmount = (int)tempPay[2];
				
					List<int> paylineIndices = parsedPaylines[payLine];
					for (int j = 0; j<paylineIndices.Count; ++j)
					{
						if ( ( ( payAmount & ( 1 << (j) ) ) >> j ) == 1 )
						{
							tags = j.ToString() + "," + paylineIndices[j].ToString();
							if (!symbolTagLists.Contains(tags))
							{
								symbolTagLists.Add(tags);
							}
						}
					}
				}
			}

			// Turns the strings back into int pairs of reel and row. Every sub-strategy is sent
			// the same set, ignored ones included.
			int[][] symbolTags  = symbolTagLists.Select(symbolTag => symbolTag.Split(',').Select(s=>int.Parse(s)).ToArray()).ToArray();
			foreach ( AWinCyclerSubStrategy subStrategy in SubStrategies )
			{
				StartCoroutine(subStrategy.HighlightSymbols(symbolTags));
			}
		}

		public override void CycleOutcomes()
		{
			if (skipPressed)
				return;

			// Uses the default loop of -1, which keeps repeating the wins until EndCycleOutcomes
			// or a skip stops it.
			LastStartedCoroutine = StartCoroutine(CycleSingleOutcomes());
		}

		public override IEnumerator CycleOutcomesOnce()
		{
			nextEventActive = true;
			// Runs one pass over all wins, then dispatches NextEvent. With the default value of
			// "OnSkip", that reaches Handle_CHANGE_STATE and ends the presentation.
			LastStartedCoroutine = StartCoroutine(CycleSingleOutcomes(1));
			
			yield return null;
		}

		// cycles through pays
		protected virtual IEnumerator CycleSingleOutcomesScatterWaysPaylines(int loop)
		{
			if (skipPressed)
				yield break;
			isCyclingOutcomes = true;
			GameModel model = GE2GameManager.GetInstance().GameModel;
			// This lookup passes no model name, unlike FetchData. If it returns a non-null PLW,
			// that replaces the payline wins read earlier.
			PaylineModelStrategy paylineModel = model.ComponentModel.getModel<PaylineModelStrategy>();
			if (paylineModel != null && paylineModel.PLW != null)
			{
				PayLineWins = paylineModel.PLW;
			}
			int i = 0;
			int numScatter = 0;
			int numWays = 0;
			int numPaylines = 0;

			if (ScatterPayWins != null && ScatterPayWins.ProcessedScatter != null && ScatterPayWins.ProcessedScatter.Count > 0)
			{
				numScatter = ScatterPayWins.ProcessedScatter.Count;
			}

			if (WaysWins != null && WaysWins.ProcessedWays != null && WaysWins.ProcessedWays.Count > 0)
			{
				numWays = WaysWins.ProcessedWays.Count;
			}
			if (PayLineWins != null && PayLineWins.Length>0)
			{
				numPaylines = PayLineWins.Length;
			}
			// With no wins of any kind, loop is set to 0 and the while loop never runs.
			if (numWays == 0 && numScatter == 0 && numPaylines == 0)
			{
				loop = 0;
			}
			// A negative loop never reaches zero, because it is decremented only while positive,
			// so the cycle repeats until stopped. A loop of 1 gives exactly one pass over scatter,
			// then ways, then payline wins.
			while ( loop != 0 )
			{
				if (ScatterPayWins != null && ScatterPayWins.ProcessedScatter != null && numScatter > 0)
				{
					for (i= 0; i < ScatterPayWins.ProcessedScatter.Count; i++)
					{
						foreach ( AWinCyclerSubStrategy subStrategy in SubStrategies )
						{
							// This check comes before each sub-strategy, so clearing
							// isCyclingOutcomes ends the coroutine at the next sub-strategy or the
							// next win.
							if ( isCyclingOutcomes == false )
							{
								yield break;
							}
							
							if ( IgnoredSubStrategyNames.Contains(subStrategy.name) == true )
							{
								continue;
							}
							
							if (subStrategy.EvalType == "Wait" || subStrategy.EvalType == "wait")
							{
								yield return StartCoroutine(subStrategy.CycleScatterPayOutcome(ScatterPayWins.ProcessedScatter[i]));	
							}
							else
							{
								StartCoroutine(subStrategy.CycleScatterPayOutcome(ScatterPayWins.ProcessedScatter[i]));									
							}
						}
						float currentTime = Time.time;
						// Waits at least 0.1 s between wins even if CycleGapWaitTime is zero or
						// negative; a skip ends the wait early.
						float targetTime = currentTime + Math.Max(0.1f,CycleGapWaitTime);
						while (currentTime < targetTime)
						{
							if ( skipPressed )
							{
								break;
							}
							
							yield return null;
							currentTime = Time.time;
						}
						
						if ( skipPressed )
						{
							// A skip clears the cycling flag, so the next check exits the
							// coroutine.
							isCyclingOutcomes = false;
						}
					}
				}

				if (WaysWins != null && WaysWins.ProcessedWays != null && numWays > 0)
				{

					for (i = 0; i < WaysWins.ProcessedWays.Count; i++)
					{
						foreach ( AWinCyclerSubStrategy subStrategy in SubStrategies )
						{
							if ( isCyclingOutcomes == false )
							{
								yield break;
							}
							
							if ( IgnoredSubStrategyNames.Contains(subStrategy.name) == true )
							{
								continue;
							}
							
							if ( subStrategy.EvalType == "Wait" || subStrategy.EvalType == "wait" )
							{
								yield return StartCoroutine(subStrategy.CycleWaysWinOutcome(WaysWins.ProcessedWays[i]));
							}
							else
							{
								StartCoroutine(subStrategy.CycleWaysWinOutcome(WaysWins.ProcessedWays[i]));
							}
						}	
						float currentTime = Time.time;
						float targetTime = currentTime + Math.Max(0.1f,CycleGapWaitTime);
						while (currentTime < targetTime)
						{
							if ( skipPressed )
							{
								break;
							}
							
							yield return null;
							currentTime = Time.time;
						}
						
						if ( skipPressed )
						{
							isCyclingOutcomes = false;
						}
					}
				}

				if (PayLineWins!=null &&  numPaylines > 0)
				{
					for (i= 0; i < PayLineWins.Length; i+=3)
					{
						// Copies one triple out of the flat array, which is the layout the
						// sub-strategies expect for CyclePaylineOutcome.
						long[] winParameters = new List<long>( PayLineWins). GetRange (i, 3).ToArray();

						foreach ( AWinCyclerSubStrategy subStrategy in SubStrategies )
						{
							if ( isCyclingOutcomes == false )
							{
								yield break;
							}
							
							if ( IgnoredSubStrategyNames.Contains(subStrategy.name) == true )
							{
								continue;
							}
							
							if (subStrategy.EvalType == "Wait" || subStrategy.EvalType == "wait")
							{
								yield return StartCoroutine(subStrategy.CyclePaylineOutcome(winParameters));
							}
							else
							{
								StartCoroutine(subStrategy.CyclePaylineOutcome(winParameters));
							}
						}
						float currentTime = Time.time;
						float targetTime = currentTime + Math.Max(0.1f,CycleGapWaitTime);
						while (currentTime < targetTime)
						{
							if ( skipPressed )
							{
								break;
							}
							
							yield return null;
							currentTime = Time.time;
						}
						
						if ( skipPressed )
						{
							isCyclingOutcomes = false;
						}
					}
				}

				// Yields one frame before the next pass begins.
				yield return null;
				
				if ( loop > 0 )
				{
					--loop;
				}
			}
		}

		public virtual IEnumerator CycleSingleOutcomes(int loop=-1)
		{
			yield return StartCoroutine(CycleSingleOutcomesScatterWaysPaylines(loop));
			// Only a cycle begun by CycleOutcomesOnce dispatches NextEvent. The flag is cleared
			// afterwards, so the event goes out once.
			if (nextEventActive && !string.IsNullOrEmpty(NextEvent))
			{
				GE2GameManager.GetInstance().Events.DispatchEvent(CoreEvents.CHANGE_STATE, NextEvent);
				nextEventActive = false;
			}
		}

		
		public override IEnumerator EndCycleOutcomes()
		{
			// Both flags are cleared first, so inner loops stop at their next check and no
			// NextEvent is dispatched later.
			isCyclingOutcomes = false;
			nextEventActive = false;
			
			if ( LastStartedCoroutine != null )
			{
				StopCoroutine(LastStartedCoroutine);
			}
			
			LastStartedCoroutine = null;
			
			foreach ( AWinCyclerSubStrategy subStrategy in SubStrategies )
			{
				if ( IgnoredSubStrategyNames.Contains(subStrategy.name) == true )
				{
					continue; 
				}
				
				StartCoroutine(subStrategy.EndCycleOutcomes());
			}
			
			yield return null;
		}

		public override IEnumerator ShowBonusHighlight()
		{
			// Bonus highlights are shown only when the component model reports that something was
			// triggered; otherwise this method does nothing.
			if ( GE2GameManager.GetInstance().GameModel.ComponentModel.getAnyTriggered() == true )
			{
				foreach ( AWinCyclerSubStrategy subStrategy in SubStrategies )
				{
					if ( IgnoredSubStrategyNames.Contains(subStrategy.name) == true )
					{
						continue; 
					}
					
					if ( subStrategy.EvalType == "Wait" || subStrategy.EvalType == "wait" )
					{
						yield return StartCoroutine(subStrategy.ShowBonusHighlight());
					}
					else
					{
						StartCoroutine(subStrategy.ShowBonusHighlight());
					}
				}
			}
		}
		
		public override IEnumerator HideBonusHighlight()
		{
			foreach ( AWinCyclerSubStrategy subStrategy in SubStrategies )
			{
				if ( IgnoredSubStrategyNames.Contains(subStrategy.name) == true )
				{
					continue; 
				}
				
				if ( subStrategy.EvalType == "Wait" || subStrategy.EvalType == "wait" )
				{
					yield return StartCoroutine(subStrategy.HideBonusHighlight());
				}
				else
				{
					StartCoroutine(subStrategy.HideBonusHighlight());
				}
			}
			
			yield return null;
		}
		#endregion
		#region API
		
		public void SetIgnoredSubStrategies(string[] parameters)
		{
			// Replaces the whole list. Names are matched against each sub-strategy's object name
			// exactly.
			IgnoredSubStrategyNames = new List<string>();
			
			foreach ( string ignoredSubStrategyName in parameters )
			{
				IgnoredSubStrategyNames.Add(ignoredSubStrategyName);
			}
		}
		
		public void ClearIgnoredSubStrategies()
		{
			IgnoredSubStrategyNames = new List<string>();
		}
		
		#endregion
	}
	
	#endregion
}
