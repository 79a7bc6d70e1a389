/*
 * Collects the reel symbol objects on winning paylines where every reel shows either the line's
 * first symbol or the wildcard, for the base five-of-a-kind celebration to use.
 */
using EvvaRel.Games.Garvetra.Common;
using System;
using System.Collections.Generic;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using UnityEngine;
using EvvaRel.Framework;

namespace EvvaRel.Games.Garvetra.LionFestival
{
	public class LionFestivalFiveOfAKindCelebration : GarvetraFiveOfAKindCelebration
	{
		private const string WILDCARD = "A1F";
		public LionFestivalFiveOfAKindCelebration(ISpinResult mostRecentResult,
			GameObject fxPrefab,
			IList<string> validSymbols,
			IList<string> symbolsAtIndexPosition,
			SlotReel[] slotReels)
			: base(mostRecentResult,
				fxPrefab,
				validSymbols,
				symbolsAtIndexPosition,
				slotReels,
				WILDCARD)
		{

		}

		protected override void CheckSymbolsFiveOfKind()
		{
			int winIndex = 0;
			symbolsInFiveOfAKind.Clear();
			List<GameObject> lineSymbols = new List<GameObject>();
			// PLW is read in steps of three, and the payline index sits in the first slot of each
			// triple.
			for (; winIndex < m_mostRecentResult.PLW.Length; winIndex += 3)
			{
				int paylineIndex = (int)m_mostRecentResult.PLW[winIndex];
				List<int> payline = GameManager.GetInstance().GetMetaData().GetSlotPaylines()[paylineIndex];
				int firstSymbol = m_mostRecentResult.ReelsBySymbolIndex[0][payline[0]];
				// The first symbol is taken from reel 0 at the raw table row, and lines whose
				// first symbol is not in the valid list are skipped.
				if (m_validSymbols.Contains(m_symbolsAtIndexPosition[firstSymbol]))
				{
					for (int reel = 0; reel < payline.Count; reel++)
					{
						// The row comes from ReelRow instead of straight from the table, because
						// ReelRow also takes the payline index into account.
						int row = LionFestivalSlotsSubView.ReelRow(reel, payline[reel], paylineIndex);
						int symbol = m_mostRecentResult.ReelsBySymbolIndex[reel][row];
						if (symbol != firstSymbol && m_symbolsAtIndexPosition[symbol] != m_wildSymbol)
						{
							// A mismatch empties the list collected for this line, so the AddRange
							// below adds nothing for it.
							lineSymbols.Clear();
							break;
						}
						lineSymbols.Add(m_slotReels[reel].getSymbolByLocation(row));
					}
					symbolsInFiveOfAKind.AddRange(lineSymbols);
				}
			}
		}
	}
}
