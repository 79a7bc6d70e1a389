/*
 * Routes a bonus update into the shared metadata: a golf bonus name, matched case-insensitively,
 * refreshes the golf state and sets it as the game to launch, while any other name only logs an
 * error.
 */
using System.Collections.Generic;
using System.Diagnostics;
using EvvaRel.Framework;

namespace EvvaRel.Games.CaddyShaq
{
	static class BonusModelUpdater
	{
		public static void ActivateAndInitBonus(string bonusGameType, IDictionary<string, object> bonusGameData)
		{
			var metaData = (MetaData)GameManager.GetInstance().GetMetaData();
			switch ( bonusGameType.ToLowerInvariant() )
			{
				case "caddyshaq_golfbonus":
					metaData.GolfBonusState.Update( bonusGameData );
					metaData.GameToLaunch = metaData.GolfBonusState.Type;
					break;
				default:
					Trace.TraceError( $"Unable to update bonus game state of unknown type[{bonusGameType}]" );
					break;
			}
		}
	}
}
