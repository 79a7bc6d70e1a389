/*
 * Holds golf bonus progress: the hole, the position, the three next moves, the chips already paid
 * and a possible game-over result. The constructor seeds it from in-play data at game load. Update
 * later overwrites only the fields whose keys appear in a bonus dictionary. The game-over result
 * is the exception and is reset on every call.
 */
using DorveRo.Network.Models;
using DorveRo.Network.Models.Games.CaddyShaq;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsComponents;
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using DorveRo.Network;
using System.Collections.Generic;
using System;
using System.Linq;
using Newtonsoft.Json;
using EvvaRel.Framework;

namespace EvvaRel.Games.CaddyShaq
{
	public sealed class GolfBonusState : BonusState
	{
		public int GolfHole;
		public int PositionAlongLength;
		public SingleMovePackageDTO[] NextMoveSet;
		public GolfGameOverDTO PossibleGolfGameOver;
		public long[] ChipPayHistoryAlreadyPaid;
		public bool holeInOne;
		
		public GolfBonusState( GolfBonusInPlayDTO golfBonusInPlayDto )
		{
			// Type is set before the null check, so even an empty state names the golf bonus game
			// that BonusModelUpdater launches.
			Type = ConfigManager.Config.GetGameName( "CaddyShaq", CommonConfig.CommonGameTypes.GolfBonus );

			if ( golfBonusInPlayDto == null )
			{
				return;
			}
			GolfHole = golfBonusInPlayDto.GolfHole;
			PositionAlongLength = golfBonusInPlayDto.PositionAlongLength;
			
			if ( golfBonusInPlayDto.NextMoveSet != null )
			{
				NextMoveSet = new SingleMovePackageDTO[]
				{
					golfBonusInPlayDto.NextMoveSet.Best,
					golfBonusInPlayDto.NextMoveSet.Medium,
					golfBonusInPlayDto.NextMoveSet.Worst
				};
			}
			ChipPayHistoryAlreadyPaid = golfBonusInPlayDto.ChipPayHistoryAlreadyPaid;
		}
		
		public void Update( IDictionary<string, object> dictionary )
		{
			if ( dictionary.ContainsKey( "GolfHole" ) )
			{
				// Convert.ToInt32 accepts any convertible numeric type the parsed dictionary
				// holds, such as a long or a double.
				GolfHole = Convert.ToInt32( dictionary[ "GolfHole" ] );
			}

			if ( dictionary.ContainsKey( "PositionAlongLength" ) )
			{
				PositionAlongLength = Convert.ToInt32( dictionary[ "PositionAlongLength" ] );
			}

			if ( dictionary.ContainsKey( "ChipPayHistoryAlreadyPaid" ) )
			{
				var chipPayHistoryAlreadyPaid = dictionary.GetEnumerable( "ChipPayHistoryAlreadyPaid" ).ToArray();
				// Replaced by a fresh array sized to the incoming list, so a shorter history drops
				// the old entries.
				ChipPayHistoryAlreadyPaid = new long[chipPayHistoryAlreadyPaid.Length];
				for ( int i = 0; i < chipPayHistoryAlreadyPaid.Length; i++ )
				{
					ChipPayHistoryAlreadyPaid[ i ] = chipPayHistoryAlreadyPaid[ i ].AsLong();
				}
			}
			
			if ( dictionary.ContainsKey( "NextMoveSet" ) )
			{
				var nextMoveSet = dictionary.GetObjectDictionary( "NextMoveSet" );
				// The tiers are read worst first, but the slots keep the best, medium, worst order
				// at indexes 0, 1 and 2.
				NextMoveSet = new SingleMovePackageDTO[3];
				IDictionary<string, object> moveSet = nextMoveSet.GetObjectDictionary( "Worst" );
				NextMoveSet[ 2 ] = new SingleMovePackageDTO()
				{
					Swing = Convert.ToInt32( moveSet[ "Swing" ] ),
					Gopher = Convert.ToInt32( moveSet[ "Gopher" ] )
				};
				moveSet = nextMoveSet.GetObjectDictionary( "Medium" );
				NextMoveSet[ 1 ] = new SingleMovePackageDTO()
				{
					Swing = Convert.ToInt32( moveSet[ "Swing" ] ),
					Gopher = Convert.ToInt32( moveSet[ "Gopher" ] )
				};
				moveSet = nextMoveSet.GetObjectDictionary( "Best" );
				NextMoveSet[ 0 ] = new SingleMovePackageDTO()
				{
					Swing = Convert.ToInt32( moveSet[ "Swing" ] ),
					Gopher = Convert.ToInt32( moveSet[ "Gopher" ] )
				};
			}

			// Cleared on every update, so a game-over result lasts only until the next dictionary
			// that lacks it.
			PossibleGolfGameOver = null;
			if ( dictionary.ContainsKey( "PossibleGolfGameOver" ) )
			{
				// Round-trips through JSON to turn the loose dictionary into a typed
				// GolfGameOverDTO.
				var serializedResult = JsonConvert.SerializeObject( dictionary.GetObjectDictionary( "PossibleGolfGameOver" ) );
				PossibleGolfGameOver = JsonConvert.DeserializeObject<GolfGameOverDTO>( serializedResult );
			}
		}
	}
}
