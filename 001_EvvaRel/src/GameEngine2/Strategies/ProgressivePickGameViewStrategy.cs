/*
 * A view strategy for a progressive pick game that ties match-increment symbols to the diamond of
 * the level each pick reveals. Each reveal entry point splits its string parameters into a
 * match-increment pair and a pick-reveal pair. Where needed, it then sets the reveal parent of the
 * affected display symbols to a diamond GameObject, runs the match-increment reveal, and finally
 * runs the base pick reveal. It also tracks whether the paytable dialog is open through the dialog
 * strategy's event, which DoInit subscribes and DoReset and DoOnDestroy remove, so
 * WaitForDialogClose can hold play until the dialog closes.
 */
using System;
using System.Collections;
using GameEngine2.ModelStrategies;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

namespace GameEngine2.Strategies
{
	public class ProgressivePickGameViewStrategy : AProgressivePickGameViewStrategy
	{
		protected APaytableDialogStrategy paytableDialogStrategy;
		
		protected bool paytableDisplayed;
		
		public virtual APaytableDialogStrategy PaytableDialogStrategy
		{
			get { return paytableDialogStrategy; }
			set { paytableDialogStrategy = value; }
		}
		
		protected bool PaytableDisplayed 
		{
			get { return paytableDisplayed; }
			set { paytableDisplayed = value;}
		}
		
		/// <summary>
		/// Handles the dialog strategy's event. The name argument is ignored and only the open
		/// state is kept.
		/// </summary>
		protected void OnPaytableDialogAction(string name, bool opened)
		{
			this.PaytableDisplayed = opened;
		}
		
		public override IEnumerator WaitForDialogClose()
	    {
	        // Checks once per frame, then yields one more frame after the dialog reports closed.
	        while(PaytableDisplayed)
	        {
	            yield return null;
	        }
	        yield return null;
	    }
		
		protected override void DoOnDestroy ()
		{
			if (this.PaytableDialogStrategy != null)
			{
				this.PaytableDialogStrategy.OnPaytableDialogAction -= new PaytableDialogStrategyAction(OnPaytableDialogAction);
			}
			base.DoOnDestroy ();
		}
		
		protected override void DoInit ()
		{
			base.DoInit ();
			if (this.PaytableDialogStrategy != null)
			{
				// Removing first keeps a repeated DoInit from subscribing twice. A delegate made
				// with new for the same method and target compares equal, so this removal matches
				// the earlier subscription.
				this.PaytableDialogStrategy.OnPaytableDialogAction -= new PaytableDialogStrategyAction(OnPaytableDialogAction);
				this.PaytableDialogStrategy.OnPaytableDialogAction += new PaytableDialogStrategyAction(OnPaytableDialogAction);
			}
		}
		
		protected override void DoReset ()
		{
			if (this.PaytableDialogStrategy != null)
			{
				this.PaytableDialogStrategy.OnPaytableDialogAction -= new PaytableDialogStrategyAction(OnPaytableDialogAction);
			}
			base.DoReset ();
		}
		
		/// <summary>
		/// Elements 0 and 1 go to the match-increment pair and elements 2 and 3 to the pick-reveal
		/// pair, and a pair whose elements are missing comes back null. For example, three elements
		/// give [p0, p1] and null. A null array gives null for both, because index errors and null
		/// errors are both caught.
		/// </summary>
		protected void GetRevealParameters(string[] stringParams, out string[] matchIncrementParams, out string[] pickRevealParams)
        {
			try
			{
				matchIncrementParams = new string[2];
				matchIncrementParams[0] = stringParams[0];
				matchIncrementParams[1] = stringParams[1];
			}
			catch
			{
				matchIncrementParams = null;
			}
			try
			{
				pickRevealParams = new string[2];
				pickRevealParams[0] = stringParams[2];
				pickRevealParams[1] = stringParams[3];
			}
			catch
			{
				pickRevealParams = null;
			}
		}
		
		protected virtual IEnumerator SetMatchIncrementParent()
		{ 
			if (MatchIncrementSymbolManagers != null && PickSymbolManager != null)
			{
				IGE2PickGameHelperGameModel gameModelhelper = currentEvaluator.GetGameModelHelper();
                IGE2PickGameHelperWritableModel writableModelHelper = currentEvaluator.GetWritableModelHelper();
                int currentRound = writableModelHelper.GetCurrentRound();
				PickIndexPair lastPick = writableModelHelper.GetLastPick();
				PickDefinition pick = gameModelhelper.GetPickDefinition(currentRound, lastPick.PickIndex.Value);
				// The level is the Alternate string of the first value in the definition behind
				// the last pick. It selects both the diamond on the picked symbol and the
				// match-increment managers that take part, namely those whose MatchCategory equals
				// it.
				string level = pick.PickValues[0].Alternate;
				AProgressivePickGamePickSymbol pickSymbol = (PickSymbolManager as IGE2PickSymbolManager).GetPickSymbol(lastPick.DisplayPosition.Value) as AProgressivePickGamePickSymbol;
				GameObject revealParent = pickSymbol.DiamondController.GetDiamond(level);
				List<AGE2MatchIncrementSymbolManager> symbolManagers = MatchIncrementSymbolManagers.Where(symbolManager => symbolManager.MatchCategory == level).ToList();
				foreach (APPGMatchIncrementSymbolManager symbolManager in symbolManagers)
				{
					// Whatever the manager returns as activated for the round's full pick history
					// is reparented to this pick's diamond.
					List<AGE2MatchDisplaySymbol> activatedSymbols = symbolManager.GetActivated(gameModelhelper.GetPicks(currentRound), writableModelHelper.GetPickHistory(currentRound));
					activatedSymbols.ForEach(activatedSymbol =>
					{  
						(activatedSymbol as APPGMatchIncrementDisplaySymbol).SetRevealParent(revealParent.transform);
					});
				}
			}
			yield return null;
		}
		
		protected virtual IEnumerator SetAllInactiveMatchIncrementParents()
		{
			if (MatchIncrementSymbolManagers != null && PickSymbolManager != null)
			{
				IGE2PickGameHelperGameModel gameModelhelper = currentEvaluator.GetGameModelHelper();
				IGE2PickGameHelperWritableModel writableModelHelper = currentEvaluator.GetWritableModelHelper();
				int currentRound = writableModelHelper.GetCurrentRound();
				PickDefinition[] pickDefinitions = gameModelhelper.GetPicks(currentRound);
				PickIndexPair[] pickHistory = writableModelHelper.GetPickHistory(currentRound);
				// These are the display positions already picked; every pick symbol outside this
				// list is treated as unpicked.
				List<int> historyDisplayPositionList = pickHistory.Select(h => h.DisplayPosition.Value).ToList();
				List<AGE2PickSymbol> unpickedSymbolList = PickSymbolManager.PickSymbols.Where(s => (!historyDisplayPositionList.Contains(s.DisplayPosition))).ToList();
				// A new list copied from the history. It grows as each unpicked symbol is assigned
				// the next pick definition, and the recorded history is left unchanged.
				List<PickIndexPair> workingHistoryList = pickHistory.ToList();
				int pickIndex = pickHistory.Length;
				foreach (AProgressivePickGamePickSymbol unpickedSymbol in unpickedSymbolList)
				{
					// Unpicked symbols take the remaining definitions in list order. For example,
					// with 3 recorded picks the first unpicked symbol gets definition 3, the next
					// gets 4, and so on.
					PickDefinition pick = gameModelhelper.GetPickDefinition(currentRound, workingHistoryList.Count);
					string level = pick.PickValues[0].Alternate;				
					PickIndexPair newHistoryRecord = new PickIndexPair();
					newHistoryRecord.DisplayPosition = unpickedSymbol.DisplayPosition;
					newHistoryRecord.PickIndex = workingHistoryList.Count;
					workingHistoryList.Add(newHistoryRecord);	
					GameObject revealParent = unpickedSymbol.DiamondController.GetDiamond(level);
					List<AGE2MatchIncrementSymbolManager> symbolManagers = MatchIncrementSymbolManagers.Where(symbolManager => symbolManager.MatchCategory == level).ToList();
					foreach (APPGMatchIncrementSymbolManager symbolManager in symbolManagers)
					{
						// Each call sees the history with every synthetic record added so far, and
						// the returned symbols are reparented to the current symbol's diamond.
						List<AGE2MatchDisplaySymbol> inactiveSymbols = symbolManager.GetActivated(pickDefinitions, workingHistoryList.ToArray());
						inactiveSymbols.ForEach(activatedSymbol =>
						{  
							(activatedSymbol as APPGMatchIncrementDisplaySymbol).SetRevealParent(revealParent.transform);
						});
					}
					pickIndex++;
				}
			}
			yield return null;
		}
		
		public override IEnumerator RevealLastPickSymbol (string[] stringParams)
		{
			string[] matchIncrementParams = null;
			string[] pickRevealParams = null;
			GetRevealParameters(stringParams, out matchIncrementParams, out pickRevealParams);
			// The parent is set before RevealMatchIncrement runs, so that reveal runs with the
			// last pick's diamond as parent.
			yield return StartCoroutine (SetMatchIncrementParent());
			yield return StartCoroutine (RevealMatchIncrement(matchIncrementParams));
			yield return StartCoroutine (base.RevealLastPickSymbol(pickRevealParams));
		}
		
		public override IEnumerator RevealSymbolsSelected (string[] stringParams)
        {
			string[] matchIncrementParams = null; 
			string[] pickRevealParams = null;
			GetRevealParameters(stringParams, out matchIncrementParams, out pickRevealParams);
			// Selected symbols are revealed without any reveal parents being reassigned here.
			yield return StartCoroutine (RevealAllActiveMatchIncrementSymbols(matchIncrementParams));
			yield return StartCoroutine (base.RevealSymbolsSelected(pickRevealParams));
			yield return null;
        }
		
		public override IEnumerator RevealSymbolsNotSelected (string[] stringParams)
		{
			string[] matchIncrementParams = null;
			string[] pickRevealParams = null;
			GetRevealParameters(stringParams, out matchIncrementParams, out pickRevealParams);
			// Parents for the unpicked symbols are assigned before the inactive match-increment
			// symbols are revealed, and the base pick reveal runs last.
			yield return StartCoroutine(SetAllInactiveMatchIncrementParents());
			yield return StartCoroutine (RevealAllInactiveMatchIncrementSymbols(matchIncrementParams));
			yield return StartCoroutine (base.RevealSymbolsNotSelected(pickRevealParams));
			yield return null;
		}
	}
}
