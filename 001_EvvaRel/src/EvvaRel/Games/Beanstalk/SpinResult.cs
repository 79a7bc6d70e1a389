/*
 * Converts a paid-spin DTO into the framework's spin result. It fills a builder from the DTO and
 * supplies this game's two bonus components. A null DTO throws NullReferenceException while the
 * builder is made, before the base constructor runs.
 */
using System.Linq;
using System.Collections.Generic;
using DorveRo.Network;
using DorveRo.Network.Models.Games.TypicalDTO;
using DorveRo.Network.Models.Games.Beanstalk;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using EvvaRel.Framework;
using Newtonsoft.Json;

namespace EvvaRel.Games.Beanstalk
{
	public class SpinResult : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult
	{
		public SpinResult(ReelSpinDTO_Paid reelSpinDtoPaid) : base(GetSpinResultBuilder(reelSpinDtoPaid), GetBonusComponents())
		{
		}

		// Model components instantiated here and are added to the same List whose
		// reference is passed into the base constructor; consider this when writing
		// any class with similar components
		static List<ISlotsModelComponent> GetBonusComponents()
		{
			// The order here sets the order in which BeanstalkSpinCompleteHandler handles
			// triggered bonuses: free spins first, then respins.
			return new List<ISlotsModelComponent>
			{
				new InstantFreeSpinsSpinResult(),
				new RespinsSpinResult()
			};
		}

		static SpinResultBuilder GetSpinResultBuilder(ReelSpinDTO_Paid reelSpinDtoPaid)
		{
			var spinResultBuilder = new SpinResultBuilder(
				reelSpinDtoPaid.Common,
				reelSpinDtoPaid.ReelIndex,
				reelSpinDtoPaid.ReelsBySymbolIndex,
				reelSpinDtoPaid.PLW,
				reelSpinDtoPaid
			);


			// A null list skips the setter entirely. Inside a list, each entry is serialized with
			// Newtonsoft and deserialized into a dictionary. A null entry stays null, and a result
			// that is not a dictionary also becomes null through the as cast.
			if (reelSpinDtoPaid.ReelSpinEvents != null)
			{
				spinResultBuilder.SetReelSpinEvents(reelSpinDtoPaid.ReelSpinEvents
					.Select(entry => entry == null ? null : JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.NEWTONSOFT) as IDictionary<string, object>)
					.ToList());
			}

			if (reelSpinDtoPaid.Progressive != null)
			{
				spinResultBuilder.SetProgressives(reelSpinDtoPaid.Progressive
					.Select(entry => entry == null ? null : JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.NEWTONSOFT) as IDictionary<string, object>)
					.ToList());
			}

			// The padding values are copied as given, with no null check, unlike the two lists
			// above.
			spinResultBuilder.SetSpinResultPaddingBefore(reelSpinDtoPaid.SpinResultPaddingBefore);
			spinResultBuilder.SetSpinResultPaddingAfter(reelSpinDtoPaid.SpinResultPaddingAfter);


			return spinResultBuilder;
		}
	}
}
