/*
 * Breaks a bonus wheel outcome into its spin value, days-in-a-row streak, VIP bonus parts and
 * total; all amounts are decimals.
 */
namespace DorveRo.Network
{
	public interface IBonusWheelResult
	{
		string SpinResultType { get; }
		decimal SpinResultsValue { get; }
		int DaysInARow { get; }
		decimal DaysInARowMultiplier { get; }
		decimal DaysInARowValue { get; }
		int VIPBonusLevel { get; }
		decimal VIPBonusPercentAdd { get; }
		decimal VIPBonusValue { get; }
		decimal TotalBonus { get; }
	}
}
