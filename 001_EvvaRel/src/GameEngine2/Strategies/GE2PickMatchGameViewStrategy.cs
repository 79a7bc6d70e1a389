using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GameEngine2.ModelStrategies;
using UnityEngine;

namespace GameEngine2.Strategies
{
	/// <summary>
	/// View of a pick match game: hands a picked symbol to the pick game evaluator, and reveals the
	/// pick symbols (through the pick symbol manager) and the match counters of each match category
	/// (a counter is earned once MatchCount picks of its category are made), reading the picks from
	/// the evaluator's model helpers. The reveal steps take [wait before, wait after] in seconds.
	/// </summary>
	public class GE2PickMatchGameViewStrategy : AViewStrategy
	{
		protected IGE2PickGameEvalStrategy currentEvaluator;

		public virtual IGE2PickGameEvalStrategy PickGameEvalStrategy
		{
			get { return currentEvaluator; }
			set { currentEvaluator = value; }
		}

		public virtual AGE2PickSymbolManager PickSymbolManager { get; set; }

		public virtual List<AGE2MatchIncrementSymbolManager> MatchIncrementSymbolManagers { get; set; }

		void OnDestroy()
		{
			DoOnDestroy();
		}

		public IEnumerator Init()
		{
			DoInit();
			yield return null;
		}

		public IEnumerator Reset()
		{
			DoReset();
			yield return null;
		}

		protected virtual void DoInit()
		{
			IGE2PickSymbolManager symbolManager = PickSymbolManager as IGE2PickSymbolManager;
			if (symbolManager != null)
			{
				// Removing first keeps a repeated DoInit from subscribing the handler twice.
				symbolManager.UnregisterPickSymbolHandler(OnPickSymbolSelected);
				symbolManager.RegisterPickSymbolHandler(OnPickSymbolSelected);
			}
			if (currentEvaluator != null)
			{
				currentEvaluator.Init();
			}
		}

		protected virtual void DoReset()
		{
			DoOnDestroy();
			if (PickSymbolManager != null)
			{
				StartCoroutine(PickSymbolManager.Reset());
			}
			if (MatchIncrementSymbolManagers != null)
			{
				MatchIncrementSymbolManagers.SelectMany(manager => manager.MatchIncrementSymbols).ToList().ForEach(symbol => StartCoroutine(symbol.Reset()));
			}
			if (currentEvaluator != null)
			{
				currentEvaluator.ResetEvaluator();
			}
		}

		protected virtual void DoOnDestroy()
		{
			IGE2PickSymbolManager symbolManager = PickSymbolManager as IGE2PickSymbolManager;
			if (symbolManager != null)
			{
				symbolManager.UnregisterPickSymbolHandler(OnPickSymbolSelected);
			}
		}

		/// <summary>
		/// Stages the picked symbol as the pick request, then lets the evaluator run the pick.
		/// </summary>
		protected virtual void OnPickSymbolSelected(string name, string tag, int displayPosition)
		{
			IGE2PickGameHelperWritableModel writableModelHelper = currentEvaluator.GetWritableModelHelper();
			writableModelHelper.SetPickRequestDisplayPosition(displayPosition);
			writableModelHelper.SetPickRequestSymbolName(name);
			currentEvaluator.ProcessPickSymbolSelected();
		}

		public virtual IEnumerator RevealLastPickSymbol(string[] stringParams)
		{
			PickIndexPair lastPick = currentEvaluator.GetWritableModelHelper().GetLastPick();
			PickDefinition pick = GetLastPickDefinition();
			yield return StartCoroutine(PickSymbolManager.RevealSelected(pick.PickValues, lastPick.PickIndex.Value, lastPick.DisplayPosition.Value, GetWait(stringParams, 0), GetWait(stringParams, 1)));
		}

		public virtual IEnumerator RevealSymbolsSelected(string[] stringParams)
		{
			int currentRound = currentEvaluator.GetWritableModelHelper().GetCurrentRound();
			yield return StartCoroutine(PickSymbolManager.RevealAllSelected(currentEvaluator.GetGameModelHelper().GetPicks(currentRound), currentEvaluator.GetWritableModelHelper().GetPickHistory(currentRound), GetWait(stringParams, 0), GetWait(stringParams, 1)));
		}

		public virtual IEnumerator RevealSymbolsNotSelected(string[] stringParams)
		{
			int currentRound = currentEvaluator.GetWritableModelHelper().GetCurrentRound();
			yield return StartCoroutine(PickSymbolManager.RevealAllNotSelected(currentEvaluator.GetGameModelHelper().GetPicks(currentRound), currentEvaluator.GetWritableModelHelper().GetPickHistory(currentRound), GetWait(stringParams, 0), GetWait(stringParams, 1)));
		}

		/// <summary>
		/// Reveals the counters the last pick earned: in each category of its values, the counter
		/// whose MatchCount is the number of picks of that category made so far.
		/// </summary>
		public IEnumerator RevealMatchIncrement(string[] stringParams)
		{
			List<string> categories = GetLastPickDefinition().PickValues.Select(value => value.Alternate).ToList();
			yield return StartCoroutine(RevealMatchIncrementSymbols(stringParams, manager => categories.Contains(manager.MatchCategory), (matchCount, matches) => matchCount == matches));
		}

		/// <summary>
		/// Reveals every counter earned so far (MatchCount up to the picks of its category).
		/// </summary>
		public IEnumerator RevealAllActiveMatchIncrementSymbols(string[] stringParams)
		{
			yield return StartCoroutine(RevealMatchIncrementSymbols(stringParams, manager => true, (matchCount, matches) => matchCount <= matches));
		}

		/// <summary>
		/// Reveals every counter not earned (MatchCount above the picks of its category).
		/// </summary>
		public IEnumerator RevealAllInactiveMatchIncrementSymbols(string[] stringParams)
		{
			yield return StartCoroutine(RevealMatchIncrementSymbols(stringParams, manager => true, (matchCount, matches) => matchCount > matches));
		}

		protected PickDefinition GetLastPickDefinition()
		{
			IGE2PickGameHelperWritableModel writableModelHelper = currentEvaluator.GetWritableModelHelper();
			return currentEvaluator.GetGameModelHelper().GetPickDefinition(writableModelHelper.GetCurrentRound(), writableModelHelper.GetLastPick().PickIndex.Value);
		}

		/// <summary>
		/// Counts, per chosen manager, the picks in this round's history with a value of its
		/// category, and reveals the counters that symbolFilter(MatchCount, that count) accepts.
		/// </summary>
		protected IEnumerator RevealMatchIncrementSymbols(string[] stringParams, Func<AGE2MatchIncrementSymbolManager, bool> managerFilter, Func<int, int, bool> symbolFilter)
		{
			if (MatchIncrementSymbolManagers == null)
			{
				yield break;
			}
			int currentRound = currentEvaluator.GetWritableModelHelper().GetCurrentRound();
			PickDefinition[] picks = currentEvaluator.GetGameModelHelper().GetPicks(currentRound);
			PickIndexPair[] pickHistory = currentEvaluator.GetWritableModelHelper().GetPickHistory(currentRound) ?? new PickIndexPair[0];

			yield return new WaitForSeconds(GetWait(stringParams, 0));
			foreach (AGE2MatchIncrementSymbolManager manager in MatchIncrementSymbolManagers.Where(managerFilter))
			{
				int matches = pickHistory.Count(pick => picks[pick.PickIndex.Value].PickValues.Any(value => value.Alternate == manager.MatchCategory));
				foreach (AGE2MatchDisplaySymbol symbol in manager.MatchIncrementSymbols.Where(symbol => symbolFilter(symbol.MatchCount, matches)))
				{
					yield return StartCoroutine(symbol.Reveal());
				}
			}
			yield return new WaitForSeconds(GetWait(stringParams, 1));
		}

		/// <summary>
		/// Seconds from stringParams[index]; 0 when it is missing.
		/// </summary>
		protected static float GetWait(string[] stringParams, int index)
		{
			return (stringParams != null && stringParams.Length > index) ? float.Parse(stringParams[index], CultureInfo.InvariantCulture) : 0.0f;
		}
	}
}
