using DorveRo.Network.Models.Games.Garvetra.ChinaMystery;

namespace EvvaRel.Games.Garvetra.ChinaMystery
{
	/// <summary>
	/// Bonus state of the balance-of-fortune screen; its type names the bonus view to launch,
	/// with or without saved server state.
	/// </summary>
	public sealed class BonusState : DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels.BonusState
	{
		public BonusState(BalanceOfFortuneState balanceOfFortuneState)
		{
			Type = "Chinamystery_BalanceOfFortunes";
			if (balanceOfFortuneState != null)
			{
				BasisFreeSpinCount = balanceOfFortuneState.BasisFreeSpinCount;
				MoneyLeft = balanceOfFortuneState.MoneyLeft;
			}
		}

		public int BasisFreeSpinCount { get; private set; }
		public decimal MoneyLeft { get; private set; }
	}
}
