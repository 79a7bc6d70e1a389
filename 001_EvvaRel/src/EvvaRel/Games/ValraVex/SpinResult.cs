/*
 * Turns a paid or free reel-spin response into the game's spin result, adding this game's
 * wheel-bonus and instant-free-spin components to the base model. Each constructor hands the base
 * class a builder made from the response. Each list inside the response is converted to generic
 * dictionaries through a JSON round trip. The paid constructor then reads the first reel-spin
 * event for bonus symbol count and instant free spins. The free constructor records which reel was
 * turned wild.
 */
using System.Linq;
using Newtonsoft.Json;
using System.Collections.Generic;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using EvvaRel.Framework;
using DorveRo.Network;
using DorveRo.Network.Models.Games.ValraVex;

namespace EvvaRel.Games.ValraVex
{
	/// <summary>
	/// ValraVex spin result has wheel bonus info and CSE's as well as the standard components.
	/// </summary>
	public class SpinResult : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.SpinResult
	{
		public int BonusAccumulatedSymbols { get; set; }
		public ReelSpinEventDTO_Paid RSE { get; set; }
		/// <summary>
		/// Built from the first instant-trigger entry of the first reel-spin event. It stays null
		/// when there is none.
		/// </summary>
		public DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.FreeSpinPackage FreeSpinsTriggerInstant { get; private set; }

		/// <summary>
		/// Set only by the free-spin constructor. It is copied as given, so it is zero-based.
		/// </summary>
		public int WildedOutReel;

		public SpinResult(ReelSpinDTO_Paid reelSpinDtoPaid) : base(
			GetSpinResultBuilder(reelSpinDtoPaid),
			GetBonusComponents()
			)
		{
			if (reelSpinDtoPaid.ReelSpinEvents != null && reelSpinDtoPaid.ReelSpinEvents.Length > 0)
			{
				// Only the first reel-spin event is read here. Later events reach the base model
				// only through the builder.
				RSE = reelSpinDtoPaid.ReelSpinEvents[0];
				// A zero count leaves BonusAccumulatedSymbols at its default 0, so a result
				// without new symbols reads the same as one with none reported.
				if (RSE.NewBonusSymbols != 0)
				{
					BonusAccumulatedSymbols = RSE.NewBonusSymbols;
				}
				if (reelSpinDtoPaid.ReelSpinEvents[0].FreeSpinsTriggerInstant != null && reelSpinDtoPaid.ReelSpinEvents[0].FreeSpinsTriggerInstant.Length > 0)
				{
					FreeSpinsTriggerInstant = new DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.FreeSpinPackage(reelSpinDtoPaid.ReelSpinEvents[0].FreeSpinsTriggerInstant[0]);
				}
			}
		}

		public SpinResult(ReelSpinDTO_Free reelSpinDtoFree) : base(
			GetSpinResultBuilder(reelSpinDtoFree),
			GetBonusComponents()
			)
		{
			WildedOutReel = reelSpinDtoFree.WildedOutReelIndex0Based;
		}
		

		/// <summary>
		/// Builds a new list on every call, so each spin result owns its own component instances.
		/// The wheel-bonus component is keyed by the game name and given the bonus activation
		/// callback.
		/// </summary>
		private static List<ISlotsModelComponent> GetBonusComponents()
		{
			var list = new List<ISlotsModelComponent>() 
			{
				new InstantFreeSpinsSpinResult(),
				new WheelBonusTriggeredComponent("Valravex", BonusModelUpdater.ActivateAndInitBonus)
			};
			return list;
		}

		private static SpinResultBuilder GetSpinResultBuilder(ReelSpinDTO_Paid reelSpinDtoPaid) 
		{
			var spinResultBuilder = new SpinResultBuilder(reelSpinDtoPaid.Common, reelSpinDtoPaid.ReelIndex, reelSpinDtoPaid.ReelsBySymbolIndex, reelSpinDtoPaid.PLW, reelSpinDtoPaid);
            if (reelSpinDtoPaid.ReelSpinEvents != null)
            {
                // Each event is serialized with Json.NET and parsed back through JSONWrapper into
                // a dictionary. Null entries stay null, so list positions match the response. An
                // entry that does not parse to a dictionary also becomes null through the 'as'
                // cast.
                spinResultBuilder.SetReelSpinEvents(reelSpinDtoPaid.ReelSpinEvents.Select(entry => entry == null ? null : JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.StadiumLightningJSONLibrary) as IDictionary<string, object>).ToList());
            }
			if (reelSpinDtoPaid.Progressive != null)
			{
				spinResultBuilder.SetProgressives(reelSpinDtoPaid.Progressive.Select(entry => entry == null ? null : JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.StadiumLightningJSONLibrary) as IDictionary<string, object>).ToList());
			}
			// Padding is passed through even when the event and progressive lists are absent.
			spinResultBuilder.SetSpinResultPaddingBefore(reelSpinDtoPaid.SpinResultPaddingBefore);
			spinResultBuilder.SetSpinResultPaddingAfter(reelSpinDtoPaid.SpinResultPaddingAfter);

			return spinResultBuilder;
		}

		/// <summary>
		/// Same conversion as the paid overload, applied to the free-spin response's fields.
		/// </summary>
		private static SpinResultBuilder GetSpinResultBuilder(ReelSpinDTO_Free reelSpinDtoFree) 
		{
			var spinResultBuilder = new SpinResultBuilder(reelSpinDtoFree.Common, reelSpinDtoFree.ReelIndex, reelSpinDtoFree.ReelsBySymbolIndex, reelSpinDtoFree.PLW, reelSpinDtoFree);

			if (reelSpinDtoFree.ReelSpinEvents != null)
			{
				spinResultBuilder.SetReelSpinEvents(reelSpinDtoFree.ReelSpinEvents.Select(entry => entry == null ? null : JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.StadiumLightningJSONLibrary) as IDictionary<string, object>).ToList());
			}
			if (reelSpinDtoFree.Progressive != null)
			{
				spinResultBuilder.SetProgressives(reelSpinDtoFree.Progressive.Select(entry => entry == null ? null : JSONWrapper.Deserialize(JsonConvert.SerializeObject(entry), JSONWrapper.JSONLibrary.StadiumLightningJSONLibrary) as IDictionary<string, object>).ToList());
			}
			
			spinResultBuilder.SetSpinResultPaddingBefore(reelSpinDtoFree.SpinResultPaddingBefore);
			spinResultBuilder.SetSpinResultPaddingAfter(reelSpinDtoFree.SpinResultPaddingAfter);

			return spinResultBuilder;
		}
	}
}
