/*
 * Flattens a golf-advance server result into read-only properties. These are the common data, the
 * chips won, the best, medium and worst moves of the first continuation set, and the first
 * possible game-over entry. A null result only logs a warning and leaves every property at its
 * default.
 */
using DorveRo.Network.Models;
using DorveRo.Network.Models.Games.CaddyShaq;
using System.Diagnostics;

namespace EvvaRel.Games.CaddyShaq
{
	public sealed class GolfBonusAdvanceResponse
	{
		public GolfBonusAdvanceResponse( GolfAdvanceResult2DTO golfAdvanceResult2Dto)
		{
			if ( golfAdvanceResult2Dto == null )
			{
				Trace.TraceWarning( $"DataContract {typeof (GolfAdvanceResultDTO)} should not be null when constructing {GetType()}" );
				return;
			}

			Common = golfAdvanceResult2Dto.Common;

			ChipsWon = golfAdvanceResult2Dto.ChipsWon;

			if ( golfAdvanceResult2Dto.NextMoveSetOnContinue != null && golfAdvanceResult2Dto.NextMoveSetOnContinue.Length > 0 )
			{
				// The moves are ordered best at 0, medium at 1 and worst at 2, matching the order
				// GolfBonusState uses.
				NextMoveSet = new SingleMovePackageDTO[3]
				{
					golfAdvanceResult2Dto.NextMoveSetOnContinue[ 0 ].Best,
					golfAdvanceResult2Dto.NextMoveSetOnContinue[ 0 ].Medium,
					golfAdvanceResult2Dto.NextMoveSetOnContinue[ 0 ].Worst
				};
			}

			if ( golfAdvanceResult2Dto.PossibleGolfGameOver != null && golfAdvanceResult2Dto.PossibleGolfGameOver.Length > 0 )
			{
				PossibleGolfGameOver = golfAdvanceResult2Dto.PossibleGolfGameOver[ 0 ];
			}
		}

		public Common Common { get; private set; }

		public long ChipsWon { get; private set; }

		public SingleMovePackageDTO[] NextMoveSet { get; private set; }
		public GolfGameOverDTO PossibleGolfGameOver { get; private set; }
	}
}
