using System.Collections.Generic;
using System.Diagnostics;

namespace EvvaRel.Games.Garvetra.ChinaMystery
{
	internal static class BonusModelUpdater
	{
		/// <summary>
		/// Points the game to launch at the balance-of-fortune screen; other types are only
		/// logged.
		/// </summary>
		public static void ActivateAndInitBonus(string bonusGameType, IDictionary<string, object> bonusGameData)
		{
			var metaData = (MetaData)GameManager.GetInstance().GetMetaData();
			switch (bonusGameType.ToLowerInvariant())
			{
			case "balanceoffortune":
				metaData.GameToLaunch = metaData.BalanceState.Type;
				break;
			default:
				Trace.TraceError("Unable to update bonus game state of unknown type[" + bonusGameType + "]");
				break;
			}
		}
	}
}
