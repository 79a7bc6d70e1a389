/*
 * Collects the values a slots State needs in typed form. The constructor takes the required fields
 * and the whole server data contract, and the Set methods supply the optional parts.
 * State(StateBuilder, components) copies each property once and hands Dictionary to every
 * component, so all Set calls must come before that State is built.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using DorveRo.Network;
using System.Linq;
using DorveRo.Network.Models;
using DorveRo.Network.Models.Games;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;

namespace DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels
{
	public class StateBuilder
	{
		/// <summary>
		/// Replaced in the constructor by the parsed contract. Because of the `as` cast, this
		/// becomes null if parsing yields anything other than a string-keyed dictionary.
		/// </summary>
		IDictionary<string, object> _dictionary = new Dictionary<string, object>();

		public StateBuilder (Common common, string[] symbolsAtIndexPosition, long[] validPaylineWagers, int[][] reelsBySymbolIndex, DorveRo.Network.Models.Games.Tiberius.WinCelebrationThresholdData winCelebrationThresholdData, object dataContract)
		{
			Common = common;
			// Copies the array into a new list; a null array stays null.
			SymbolsAtIndexPosition = symbolsAtIndexPosition == null ? null : symbolsAtIndexPosition.ToList<string> ();
			ValidPaylineWagers = validPaylineWagers;
			ReelsBySymbolIndex = reelsBySymbolIndex;
			// Wraps each entry and keeps null entries as null, so positions match the source; for
			// example [a, null, b] becomes [T(a), null, T(b)]. A null data object or null Entries
			// gives a null array.
			CelebrationThreshHolds = winCelebrationThresholdData == null || winCelebrationThresholdData.Entries == null ? null : winCelebrationThresholdData.Entries.Select ((entry) => {
				if (entry == null) {
					return null;
				}

				return new CelebrationThreshHolds(entry);
			}).ToArray();

			// Serializes the contract with Json.NET and parses it back through JSONWrapper using
			// JsonFx. Components then read a plain string-keyed map, in the same form
			// FromDictionary receives.
			_dictionary = JSONWrapper.Deserialize(JsonConvert.SerializeObject(dataContract), JSONWrapper.JSONLibrary.JsonFx) as IDictionary<string, object>;
		}

		public void SetFreeSpinState(FreeSpinState[] freeSpinState)
		{
			FreeSpinState = freeSpinState;
		}

		public void SetSpinResultPaddingBefore(int[][] spinResultPaddingBefore)
		{
			this.SpinResultPaddingBefore = spinResultPaddingBefore;
		}

		public void SetSpinResultPaddingAfter(int[][] spinResultPaddingAfter)
		{
			this.SpinResultPaddingAfter = spinResultPaddingAfter;
		}

		public void SetRespinModeState(RespinModeState[] respinModeState)
		{
			this.RespinModeState = respinModeState;
		}

		public void SetSpinTilWinPackage(SpinTilWinPackage[] spinTilWinPackage)
		{
			this.SpinTilWinState = spinTilWinPackage;
		}

		public Common Common { get; private set; }

		public IList<string> SymbolsAtIndexPosition { get; private set; }

		public long[] ValidPaylineWagers { get; private set; }

		public int[][] ReelsBySymbolIndex { get; private set; }

		public FreeSpinState[] FreeSpinState { get; private set; }

        public CelebrationThreshHolds[] CelebrationThreshHolds { get; private set; }

        public int[][] SpinResultPaddingBefore { get; private set; }
        
        public int[][] SpinResultPaddingAfter { get; private set; }

		public RespinModeState[] RespinModeState { get; private set; }

		public SpinTilWinPackage[] SpinTilWinState { get; private set; }

		public IDictionary<string, object> Dictionary {
			get { return _dictionary; }
		}
	}
}
