/*
 * Bonus state for the balance-of-fortune feature; its Type string is fixed in the constructor, and
 * MetaData copies that Type into GameToLaunch when the bonus is activated.
 */
using DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels;
using System.Collections.Generic;
using DorveRo.Network.Models.Games.Garvetra.LionFestival;

namespace EvvaRel.Games.Garvetra.LionFestival
{
	public sealed class BonusState : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.BonusState
	{
		public BonusState(BalanceOfFortuneState balanceOfFortuneState)
		{
			Type = "LionFestival_BalanceOfFortunes";
			if (null == balanceOfFortuneState)
			{
				return;
			}

		}

		public void Update(IDictionary<string, object> dictionary)
		{

		}
	}
}
