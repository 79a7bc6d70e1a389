/*
 * Builds this game's paid spin result by feeding the server DTO into the shared SpinResultBuilder.
 * It then attaches two bonus components, instant free spins and wild choice, for the base class.
 * List fields are turned into generic dictionaries before they reach the builder.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using DorveRo.Network;
using DorveRo.Network.Models.Games.MirageWildlife;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;

namespace EvvaRel.Games.MirageWildlife
{
	public class SpinResult : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult
	{

		public SpinResult(DorveRo.Network.Models.Games.MirageWildlife.ReelSpinDTO_Paid reelSpinDtoPaid)
			: base(GetSpinResultBuilder(reelSpinDtoPaid), GetBonusComponents())
		{

		}

		/// <summary>
		/// A new list is created per call, so each result owns its components.
		/// </summary>
		static private List<ISlotsModelComponent> GetBonusComponents()
		{
            List<ISlotsModelComponent> components = new List<ISlotsModelComponent>
			{
				new InstantFreeSpinsSpinResult(),
				new EvvaRel.Games.MirageWildlife.WildChoiceSpinResult()
			};
			return components;
		}

		static private SpinResultBuilder GetSpinResultBuilder(DorveRo.Network.Models.Games.MirageWildlife.ReelSpinDTO_Paid reelSpinDtoPaid)
		{
            DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResultBuilder spinResultBuilder = new DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResultBuilder(reelSpinDtoPaid.Common, reelSpinDtoPaid.ReelIndex, reelSpinDtoPaid.ReelsBySymbolIndex, reelSpinDtoPaid.PLW, reelSpinDtoPaid);

			// Mirage Wildlife can render a reelSpinDtoPaid with NO ReelSpinEvents, currently needs to be handled explicitly as the deserializer will not
			// create any even if the key isn't there.
			if (reelSpinDtoPaid.ReelSpinEvents != null)
			{
				// Each event is round-tripped through JSON into an IDictionary; null entries stay
				// null, keeping positions aligned with the DTO array.
				spinResultBuilder.SetReelSpinEvents(reelSpinDtoPaid.ReelSpinEvents.Select(entry => entry == null ? null : JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.JSONNet) as IDictionary<string, object>).ToList());
			}

			if (reelSpinDtoPaid.Progressive != null)
			{
				// Progressive entries are converted the same way, and only when the DTO has them.
				spinResultBuilder.SetProgressives(reelSpinDtoPaid.Progressive.Select(entry => entry == null ? null : JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.JSONNet) as IDictionary<string, object>).ToList());
			}

			spinResultBuilder.SetSpinResultPaddingBefore(reelSpinDtoPaid.SpinResultPaddingBefore);
			spinResultBuilder.SetSpinResultPaddingAfter(reelSpinDtoPaid.SpinResultPaddingAfter);

			return spinResultBuilder;
		}
	}
}
