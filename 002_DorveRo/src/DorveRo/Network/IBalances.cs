/*
 * Read-only account balances, each held as a decimal: credits, experience, loyalty, premium and
 * video bonus.
 */
namespace DorveRo.Network
{
	public interface IBalances
	{		
		#region PROPERTIES /////////////////////////////////////////////////////
		decimal Credits { get; }
		decimal Experience { get; }
		decimal Loyalty { get; }
		decimal Premium { get; }
		decimal VideoBonus { get; }
		#endregion PROPERTIES //////////////////////////////////////////////////
	}
}
