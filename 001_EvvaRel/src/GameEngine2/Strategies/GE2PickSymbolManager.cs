/*
 * Coordinates a list of pick symbols for a pick feature: it sets their display positions, passes
 * enable, show, value and reset calls on to each symbol, and relays any symbol's selection to the
 * callbacks registered with it. Every lookup matches on DisplayPosition, which
 * ConfigurePickSymbols assigns here. The reveal coroutines pair pick history with pick
 * definitions: picked symbols use their history entry's PickIndex, and unpicked symbols take the
 * definitions that follow the history, in list order. The public reveal coroutines run shared
 * protected versions with a recovery flag that chooses the symbol's recovery animation or its
 * normal reveal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using UnityEngine;

using GameEngine2;
using GameEngine2.ModelStrategies;

namespace GameEngine2.Strategies
{
	public class GE2PickSymbolManager : AGE2PickSymbolManager, IGE2PickSymbolManager
	{
		#region Members

		/// <summary>
		/// When true, several methods write Trace information messages; warnings and errors are
		/// logged whatever its value.
		/// </summary>
		protected bool debugOutput = false;

		/// <summary>
		/// The manager subscribes its own PickSymbolSelectedHandler to each symbol and forwards
		/// each selection through this delegate.
		/// </summary>
		protected PickSymbolSelected OnPickSymbolSelected;
		protected List<AGE2PickSymbol> pickSymbols;

		#endregion

		#region Properties

		public bool DebugOutput
		{
			get { return debugOutput; }
			set { debugOutput = value; }
		}

		public override List<AGE2PickSymbol> PickSymbols
		{
			get { return pickSymbols; }
			set { pickSymbols = value; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Calls Init on each symbol through IGE2PickSymbol; a null list only logs a warning.
		/// </summary>
		public virtual void Init()
		{
			if (PickSymbols != null)
			{
				PickSymbols.ForEach(pickSymbol =>
				{
					(pickSymbol as IGE2PickSymbol).Init();
				});
			}
			else
			{
				Trace.TraceWarning("GE2PickSymbolManager.Init:  No PickSymbols configured.");
			}
		}

		/// <summary>
		/// Positions are assigned in list order and fall back to the symbol's list index when
		/// displayPositions is null or too short; for example, three symbols with displayPositions
		/// [4, 0] get positions 4, 0 and 2.
		/// </summary>
		public virtual void ConfigurePickSymbols(int[] pickOrder, int[] displayPositions)
		{
			int pickNum = 0;
			foreach (AGE2PickSymbol pickSymbol in PickSymbols)
			{
				if (displayPositions != null && pickNum < displayPositions.Length)
				{
					// Configure the symbol display position
					pickSymbol.DisplayPosition = displayPositions[pickNum];
				}
				else
				{
					pickSymbol.DisplayPosition = pickNum;
				}
				pickNum++;
			}
		}

		/// <summary>
		/// Find returns the first match, so if positions are duplicated the earlier symbol in the
		/// list wins; when nothing matches, an error is logged and null is returned.
		/// </summary>
		public virtual AGE2PickSymbol GetPickSymbol(int displayPosition)
		{
			AGE2PickSymbol pickSymbol = PickSymbols.Find((symbol) =>
			{
				return symbol.DisplayPosition == displayPosition;
			});

			if (pickSymbol != null)
			{
				return pickSymbol;
			}
			else
			{
				Trace.TraceError("GE2PickSymbolManager.GetPickSymbol, unable to find pick symbol with display position: " + displayPosition);
			}

			return null;
		}

		public virtual void RegisterPickSymbolHandler(PickSymbolSelected onPickSymbolSelected)
		{
			if (DebugOutput)
			{
				Trace.TraceInformation("GE2PickSymbolManager.RegisterPickSymbolHandler");
			}

			// Removing the callback before adding it keeps a repeated registration from adding the
			// same callback twice, which would make it fire twice per selection.
			OnPickSymbolSelected -= onPickSymbolSelected;
			OnPickSymbolSelected += onPickSymbolSelected;
			if (PickSymbols != null)
			{
				PickSymbols.ForEach(pickSymbol =>
				{
					(pickSymbol as IGE2PickSymbol).RegisterPickSymbolHandler(PickSymbolSelectedHandler);
				});
			}
		}

		/// <summary>
		/// Removes the caller's callback and also asks every symbol to unregister the manager's own
		/// handler, even if other callbacks are still subscribed.
		/// </summary>
		public virtual void UnregisterPickSymbolHandler(PickSymbolSelected onPickSymbolSelected)
		{
			OnPickSymbolSelected -= onPickSymbolSelected;
			if (PickSymbols != null)
			{
				PickSymbols.ForEach(pickSymbol =>
				{
					(pickSymbol as IGE2PickSymbol).UnregisterPickSymbolHandler(PickSymbolSelectedHandler);
				});
			}
		}

		protected virtual void Enable(bool enable)
		{
			if (PickSymbols != null)
			{
				// Enable/disable the symbols
				PickSymbols.ForEach(pickSymbol =>
				{
					(pickSymbol as IGE2PickSymbol).Enable(enable);
				});
			}
		}

		/// <summary>
		/// Only the first parameter is read, and only a case-insensitive "true" enables; a missing
		/// parameter or any other text disables. The coroutine always yields once, even when there
		/// are no symbols.
		/// </summary>
		public override IEnumerator Enable(string[] stringParams)
		{
			if (PickSymbols != null)
			{
				bool enable = false;
				if (stringParams != null && stringParams.Length > 0)
				{
					enable = stringParams[0].ToLower() == "true";
				}
				if (DebugOutput)
				{
					Trace.TraceInformation("GE2PickSymbolManager.Enable: " + enable);
				}

				// Enable/disable the symbols
				Enable(enable);
			}

			yield return null;
		}

		/// <summary>
		/// Enables every symbol, then disables each one whose position appears in the history; for
		/// example, history positions 1 and 4 leave every other position enabled.
		/// </summary>
		public override IEnumerator EnableByState(PickIndexPair[] pickHistory)
		{
			Enable(true);
			if (pickHistory != null)
			{
				// Disable all the symbols except for those in pickHistory.
				List<PickIndexPair> history = new List<PickIndexPair>(pickHistory);
				foreach (PickIndexPair pickAndIndex in history)
				{
					IGE2PickSymbol pickSymbol = PickSymbols.Find(symbol =>
					{
						return symbol.DisplayPosition == pickAndIndex.DisplayPosition.Value;
					})as IGE2PickSymbol;

					if (pickSymbol != null)
					{
						// Disable the symbol
						pickSymbol.Enable(false);
					}
				}
			}

			yield return null;
		}

		/// <summary>
		/// Parses its parameter the same way as Enable: only a case-insensitive "true" shows the
		/// symbols.
		/// </summary>
		public override IEnumerator ShowSymbol(string[] stringParams)
		{
			if (PickSymbols != null)
			{
				bool show = false;
				if (stringParams != null && stringParams.Length > 0)
				{
					show = stringParams[0].ToLower() == "true";
				}
				if (DebugOutput)
				{
					Trace.TraceInformation("GE2PickSymbolManager.ShowSymbol: " + show);
				}

				// Show/hide the symbols
				PickSymbols.ForEach(pickSymbol =>
				{
					(pickSymbol as IGE2PickSymbol).ShowSymbol(show);
				});
			}

			yield return null;
		}

		protected virtual void ShowValue(bool show)
		{
			if (PickSymbols != null)
			{
				// Show/hide the symbol values
				PickSymbols.ForEach(pickSymbol =>
				{
					(pickSymbol as IGE2PickSymbol).ShowValue(show);
				});
			}
		}

		/// <summary>
		/// Parses its first parameter like Enable and hides values when it is missing.
		/// </summary>
		public override IEnumerator ShowValue(string[] stringParams)
		{
			if (PickSymbols != null)
			{
				bool show = false;
				if (stringParams != null && stringParams.Length > 0)
				{
					show = stringParams[0].ToLower() == "true";
				}

				// Show/hide the symbol values
				ShowValue(show);
			}

			yield return null;
		}

		/// <summary>
		/// Hides every value, then for each history entry loads pickDefinitions[PickIndex] into the
		/// symbol at that position and shows it; for example, an entry with position 3 and index 1
		/// shows pickDefinitions[1].PickValues on the symbol at position 3.
		/// </summary>
		public override IEnumerator ShowValueByState(PickDefinition[] pickDefinitions, PickIndexPair[] pickHistory)
		{
			ShowValue(false);

			if (pickHistory != null)
			{
				List<PickIndexPair> history = new List<PickIndexPair>(pickHistory);
				foreach (PickIndexPair pickAndIndex in history)
				{
					IGE2PickSymbol pickSymbol = PickSymbols.Find(symbol =>
					{
						return symbol.DisplayPosition == pickAndIndex.DisplayPosition.Value;
					}) as IGE2PickSymbol;

					if (pickSymbol != null)
					{
						// An out-of-range PickIndex skips SetValue, but the symbol still shows
						// whatever value it already held.
						if (pickAndIndex.PickIndex < pickDefinitions.Length)
						{
							pickSymbol.SetValue(pickDefinitions[(int)pickAndIndex.PickIndex].PickValues);
						}
						pickSymbol.ShowValue(true);
					}
				}
			}

			yield return null;
		}

		/// <summary>
		/// Called by the symbols; the null check skips the forwarding when no callback is
		/// registered.
		/// </summary>
		protected virtual void PickSymbolSelectedHandler(string name, string tag, int displayPosition)
		{
			if (DebugOutput)
			{
				Trace.TraceInformation("GE2PickSymbolManager.PickSymbolSelectedHandler: " + name + ":" + tag + ":" + displayPosition);
			}

			// Notify whoever is listening that a symbol was selected
			if (OnPickSymbolSelected != null)
			{
				OnPickSymbolSelected(name, tag, displayPosition);
			}
		}

		public override IEnumerator Reset()
		{
			PickSymbols.ForEach(pickSymbol =>
			{
				(pickSymbol as IGE2PickSymbol).Reset();
			});

			yield return null;
		}

		/// <summary>
		/// A null or empty pickValues logs an error and ends the coroutine before any symbol
		/// changes; otherwise the value is set and shown before the reveal animation starts.
		/// </summary>
		public override IEnumerator RevealSelected(PickValue[] pickValues, int pickIndex, int displayPosition, float waitBeforeReveal, float waitAfterReveal)
		{
			if (pickValues == null || pickValues.Length <= 0)
			{
				Trace.TraceError("GE2PickSymbolManager.RevealPickSymbol, Invalid pickValues received.");
				yield break;
			}

			if (DebugOutput)
			{
				Trace.TraceInformation("GE2PickSymbolManager.RevealPickSymbol (" + pickIndex + "," + displayPosition + ")");
			}

			if (PickSymbols != null)
			{
				AGE2PickSymbol selectedSymbol = PickSymbols.Find(symbol =>
				{
					return symbol.DisplayPosition == displayPosition;
				});

				// Get the symbol for the selection
				(selectedSymbol as IGE2PickSymbol).SetValue(pickValues);
				(selectedSymbol as IGE2PickSymbol).ShowValue(true);

				// Wait for specified time before revealing
				yield return new WaitForSeconds(waitBeforeReveal);

				// Reveal the symbol
				yield return StartCoroutine(selectedSymbol.RevealSelected());

				// Wait for specified time before continuing
				yield return new WaitForSeconds(waitAfterReveal);
			}

			yield return null;
		}

		/// <summary>
		/// Symbols are walked in PickSymbols order, and each takes the value of the history entry
		/// with its own display position.
		/// </summary>
		protected virtual IEnumerator RevealAllSelected(bool isRecovery, PickDefinition[] pickDefinitions, PickIndexPair[] pickHistory, float waitBeforeReveal, float waitAfterReveal)
		{
			// Empty definitions stop the coroutine with an error before any symbol is touched.
			if (pickDefinitions == null || pickDefinitions.Length <= 0)
			{
				Trace.TraceError("GE2PickSymbolManager.RevealAllSelected, Invalid pickDefinitions received.");
				yield break;
			}

			// With no history or no symbols, nothing is revealed and the coroutine just yields
			// once.
			if (pickHistory != null && pickHistory.Length > 0 && PickSymbols != null && PickSymbols.Count > 0)
			{
				// Get list of pick symbols containing history
				List<int> historyList = pickHistory.Select(h => (int)h.DisplayPosition).ToList<int>();
				// A symbol is listed once even if its position appears several times in the
				// history, and each one is revealed in turn with both delays.
				List<AGE2PickSymbol> symbolList= PickSymbols.Where(s => historyList.Contains(s.DisplayPosition)).ToList<AGE2PickSymbol>();

				// Show all symbols in pick history - set to selected symbols
				foreach (AGE2PickSymbol pickSymbol in symbolList)
				{
					if (DebugOutput)
					{
						Trace.TraceInformation("GE2PickSymbolManager.RevealAllSelected (" + pickSymbol.DisplayPosition + ")");
					}

					// The history entry's PickIndex is checked against pickDefinitions before use.
					PickIndexPair pickAndIndex = pickHistory.First(h => (int)h.DisplayPosition == pickSymbol.DisplayPosition);
					// For example, with three definitions and a PickIndex of 5, no value is set,
					// but the symbol is still revealed below.
					if (pickAndIndex.PickIndex < pickDefinitions.Length)
					{
						(pickSymbol as IGE2PickSymbol).SetValue(pickDefinitions[(int)pickAndIndex.PickIndex].PickValues);
						(pickSymbol as IGE2PickSymbol).ShowValue(true);
					}

					// Wait for specified time before revealing
					yield return new WaitForSeconds(waitBeforeReveal);

					// Reveal the symbol
					if (isRecovery)
					{
						// Recovery uses the symbol's recovery reveal instead of the normal one;
						// the delays apply in both cases.
						yield return StartCoroutine(pickSymbol.RecoveryRevealSelected());
					}
					else
					{
						yield return StartCoroutine(pickSymbol.RevealSelected());
					}

					// Wait for specified time before continuing
					yield return new WaitForSeconds(waitAfterReveal);
				}
			}
			yield return null;
		}

		public override IEnumerator RevealAllSelected(PickDefinition[] pickDefinitions, PickIndexPair[] pickHistory, float waitBeforeReveal, float waitAfterReveal)
		{
			// Runs the shared reveal with recovery off and waits for it to finish.
			yield return StartCoroutine(RevealAllSelected(false, pickDefinitions, pickHistory, waitBeforeReveal, waitAfterReveal));
		}

		public override IEnumerator RecoverRevealAllSelected(PickDefinition[] pickDefinitions, PickIndexPair[] pickHistory, float waitBeforeReveal, float waitAfterReveal)
		{
			// Runs the shared reveal with recovery on.
			yield return StartCoroutine(RevealAllSelected(true, pickDefinitions, pickHistory, waitBeforeReveal, waitAfterReveal));
		}

		protected virtual IEnumerator RevealAllNotSelected(bool isRecovery, PickDefinition[] pickDefinitions, PickIndexPair[] pickHistory, float waitBeforeReveal, float waitAfterReveal)
		{
			if (pickDefinitions == null || pickDefinitions.Length <= 0)
			{
				Trace.TraceError("GE2PickSymbolManager.RevealAllNotSelected, Invalid pickDefinitions received.");
				yield break;
			}

			if (pickHistory == null || pickHistory.Length <= 0 || PickSymbols == null || PickSymbols.Count <= 0)
			{
				// For an empty history or symbol list this yield does not stop the coroutine, so
				// the code below still runs with the same inputs.
				yield return null;
				// Only null inputs end the coroutine here; an empty history falls through, so
				// every symbol counts as unselected and takes definitions from index 0, while an
				// empty symbol list just skips the loop.
				if (pickHistory == null || PickSymbols == null)
				{
					yield break;
				}
			}

			// Find the symbols that were not selected that contain the next picks that were not selected
			List<int> historyList = pickHistory.Select(h => (int)h.DisplayPosition).ToList<int>();
			List<AGE2PickSymbol> symbolList= PickSymbols.Where(s => !historyList.Contains(s.DisplayPosition)).ToList<AGE2PickSymbol>();
			// Unpicked symbols take the definitions after the picked ones; for example, two picks,
			// five definitions and five symbols give the three unpicked symbols definitions 2, 3
			// and 4 in list order.
			int pickIndex = pickHistory.Length;
			foreach (AGE2PickSymbol pickSymbol in symbolList)
			{
				if (DebugOutput)
				{
					Trace.TraceInformation("GE2PickSymbolManager.RevealAllNotSelected (" + pickSymbol.DisplayPosition + ")");
				}

				// Symbols beyond the last definition are still revealed, but without a value being
				// set.
				if (pickIndex < pickDefinitions.Length)
				{
					(pickSymbol as IGE2PickSymbol).SetValue(pickDefinitions[pickIndex].PickValues);
					(pickSymbol as IGE2PickSymbol).ShowValue(true);
				}
				pickIndex++;

				// Wait for specified time before revealing
				yield return new WaitForSeconds(waitBeforeReveal);

				// Reveal the symbol
				if (isRecovery)
				{
					yield return StartCoroutine(pickSymbol.RecoveryRevealNotSelected());
				}
				else
				{
					yield return StartCoroutine(pickSymbol.RevealNotSelected());
				}

				// Wait for specified time before continuing
				yield return new WaitForSeconds(waitAfterReveal);
			}
			yield return null;
		}

		public override IEnumerator RevealAllNotSelected(PickDefinition[] pickDefinitions, PickIndexPair[] pickHistory, float waitBeforeReveal, float waitAfterReveal)
		{
			// Runs the shared unselected reveal with recovery off.
			yield return StartCoroutine(RevealAllNotSelected(false, pickDefinitions, pickHistory, waitBeforeReveal, waitAfterReveal));
		}

		public override IEnumerator RecoverRevealAllNotSelected(PickDefinition[] pickDefinitions, PickIndexPair[] pickHistory, float waitBeforeReveal, float waitAfterReveal)
		{
			// Runs the shared unselected reveal with recovery on, which uses
			// RecoveryRevealNotSelected.
			yield return StartCoroutine(RevealAllNotSelected(true, pickDefinitions, pickHistory, waitBeforeReveal, waitAfterReveal));
		}

		#endregion
	}
}
