/*
 * Exposes a HiddenObjectGameInPlayDTO as hog bonus state whose properties read and write that DTO
 * directly, with Type set to the configured hog bonus game name for "Atw". Only DaysRemaining can
 * be set from outside, and Update replaces all four fields from a server dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using DorveRo.Network.Models.Games.Atw;

namespace EvvaRel.Games.Atw
{
	public sealed class HogBonusState : BonusState
	{
		public HogBonusState(HiddenObjectGameInPlayDTO hiddenObjectGameInPlay)
		{
			Type = ConfigManager.Config.GetGameName("Atw", CommonConfig.CommonGameTypes.HogBonus);
			_dto = hiddenObjectGameInPlay;
		}

		private HiddenObjectGameInPlayDTO _dto;

		public string LocationName
		{
			get
			{
				return _dto.LocationName;
			}
			private set
			{
				_dto.LocationName = value;
			}
		}

		public int ItemCount
		{
			get
			{
				return _dto.ItemCount;
			}
			private set
			{
				_dto.ItemCount = value;
			}
		}

		public decimal DaysRemaining
		{
			get
			{
				return _dto.DaysRemaining;
			}
			set
			{
				_dto.DaysRemaining = value;
			}
		}

		public int[] FoundItems
		{
			get
			{
				return _dto.FoundItems;
			}
			private set
			{
				_dto.FoundItems = value;
			}
		}

		public void Update(IDictionary<string, object> dictionary)
		{
			LocationName = dictionary.GetString("LocationName");
			ItemCount = dictionary.GetInt("ItemCount");
			DaysRemaining = dictionary.GetDecimal("DaysRemaining");
			// Each FoundItems element is converted with AsInt. Because writes go to the wrapped
			// DTO, they land inside the game state DTO when MetaData passed in its own entry.
			FoundItems = dictionary.GetEnumerable("FoundItems").Select(x => x.AsInt()).ToArray();
		}
	}
}
