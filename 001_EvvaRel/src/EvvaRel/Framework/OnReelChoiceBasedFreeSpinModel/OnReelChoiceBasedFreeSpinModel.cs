/*
 * Models an on-reel pick bonus and the server replies that follow it.
 * OnReelChoiceBasedFreeSpinModel parses the triggered pick games into PickGameData, each holding a
 * primary PickData and its alternates, and reports a trigger once any pick game arrives. The two
 * claim classes carry the result of claiming a pick. Each is built either from a transfer object
 * or from parsed JSON through FromJson.
 */
namespace EvvaRel.Framework.OnReelChoiceBasedFreeSpinModel
{
	using System.Collections.Generic;
	using System.Linq;
	using Newtonsoft.Json;
	using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
	using DorveRo.Network;
	using DorveRo.Network.Models.Games.Nero;
	using DorveRo.Network.DtoExtensions;
	using Common = DorveRo.Network.Models.Common;

	public class OnReelChoiceBasedFreeSpinModel : SlotsBonusComponent
	{
		public OnReelChoiceBasedFreeSpinModel()
		{

		}

		public bool BonusChoiceActivated
		{
			get;
			set;
		}

		public DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.FreeSpinPackage FreeSpinsTrigger { get; set; }

		/// <summary>
		/// Stays null until FromDictionary finds the pick-game key.
		/// </summary>
		public List<PickGameData> PickGameInformation;

		#region MSTBASE
		public override string GetName()
		{
			return "OnReelChoiceBasedBonus";
		}

		public override object GetData()
		{
			return this;
		}

		public override bool HasTriggered()
		{
			return this.BonusChoiceActivated;
		}

		public override void FromDictionary(IDictionary<string, object> dictionary)
		{
			if (dictionary.ContainsKey("PickGameTriggered"))
			{
				// The raw value is serialized and deserialized again so that Json.NET maps the
				// untyped dictionaries and lists onto PickGameData and PickData through their
				// JsonProperty fields.
				string pickGameChoices = JsonConvert.SerializeObject(dictionary["PickGameTriggered"]);
				// A JSON null here gives a null list, which the check below treats as no pick
				// games.
				PickGameInformation = JsonConvert.DeserializeObject<List<PickGameData>>(pickGameChoices);

				// The flag is set only here and only when at least one pick game was parsed. A
				// missing key or an empty list leaves it unchanged.
				if (PickGameInformation != null && PickGameInformation.Count > 0)
				{
					this.BonusChoiceActivated = true;
				}
			}
		}
		#endregion

	}

	public class PickGameData
	{
		[JsonProperty]
		public PickData Primary;

		[JsonProperty]
		public List<PickData> Alternates;

		public PickGameData()
		{
		}
		public PickGameData( PickGameDTO pickGameDto )
		{
			// A null transfer object is logged as a warning and leaves both fields null instead of
			// throwing.
			if( pickGameDto == null )
			{
				System.Diagnostics.Trace.TraceWarning( string.Format( "DataContract {0} should not be null when constructing {1}", typeof( PickGameDTO ), GetType() ) );
				return;
			}

			if( pickGameDto.Primary != null )
			{
				Primary = new PickData( pickGameDto.Primary );
			}
			if( pickGameDto.Alternates != null )
			{
				// Alternates keeps its length and order, mapping each null entry to null rather
				// than dropping it.
				Alternates = ( pickGameDto.Alternates ).Select
				(
					entry => entry == null ? null : new PickData( entry )
				).ToList();
			}
		}
	}

	public class PickData
	{
		[JsonProperty]
		public List<int> Chips;
		[JsonProperty]
		public List<int> FreeSpins;

		public PickData(){ }
		public PickData( PickGameChoiceDTO pickGameChoiceDto )
		{
			if( pickGameChoiceDto == null )
			{
				System.Diagnostics.Trace.TraceWarning( string.Format( "DataContract {0} should not be null when constructing {1}", typeof( PickGameChoiceDTO ), GetType() ) );
				return;
			}
			if( pickGameChoiceDto.Chips != null )
			{
				// Each chip value goes through an explicit int cast, while FreeSpins is copied
				// into a new list unchanged.
				Chips = ( pickGameChoiceDto.Chips ).Select
				(
					entry => (int)entry
				).ToList();
			}
			if( pickGameChoiceDto.FreeSpins != null )
			{
				FreeSpins = ( pickGameChoiceDto.FreeSpins ).ToList();
			}
		}
	}

	public sealed class PickGameClaimToChips : DorveRo.MyVegas.Mobile.Network.Models.ModelWithCommon, IJsonParser
	{
		public PickGameClaimToChips( PickToClaimChipsResponseDTO pickToClaimChipsResponseDto )
		{
			if( pickToClaimChipsResponseDto == null )
			{
				System.Diagnostics.Trace.TraceWarning( string.Format( "DataContract {0} should not be null when constructing {1}", typeof( PickToClaimChipsResponseDTO ), GetType() ) );
				return;
			}
			// Only the Common block is taken from the response. FromDictionary replaces it with a
			// fresh Common filled from the Common sub-dictionary.
			Common = pickToClaimChipsResponseDto.Common;
		}

		public void FromJson( object parsedJson )
		{
			FromDictionary( parsedJson.AsObjectDictionary() );
		}

		public void FromDictionary( IDictionary<string, object> dictionary )
		{
			Common = new Common().UpdateFromDictionary(
				dictionary.GetObjectDictionary( "Common" )
				);
		}

	}
	public sealed class PickGameClaimToFreeSpins : OnReelChoiceBasedFreeSpinModel, IJsonParser
	{
		public PickGameClaimToFreeSpins( FreeSpinPackageDTO freeSpinPackageDto )
		{
			if( freeSpinPackageDto == null )
			{
				System.Diagnostics.Trace.TraceWarning( string.Format( "DataContract {0} should not be null when constructing {1}", typeof( FreeSpinPackageDTO ), GetType() ) );
				return;
			}
			FreeSpinsTrigger = new DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.FreeSpinPackage( freeSpinPackageDto );
		}

		public void FromJson( object parsedJson )
		{
			FromDictionary( parsedJson.AsObjectDictionary() );
		}
		/// <summary>
		/// This override replaces the base pick-game parsing, so a claim reply only sets
		/// FreeSpinsTrigger from the whole dictionary and leaves BonusChoiceActivated false unless
		/// it is set elsewhere.
		/// </summary>
		public override void FromDictionary( IDictionary<string, object> dictionary )
		{
			FreeSpinsTrigger = new DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.FreeSpinPackage( dictionary );
		}

	}
}
