/*
 * Two payline counts as constants, baked into callers when they compile.
 */
namespace DorveRo.MyVegas.Mobile.Network.Models.Games.SlotsModels
{
	/// <summary>
	/// Constants.
	/// </summary>
	public class Constants
	{
		public const int NUM_PAY_LINES = 30;
		public const int NUM_PAY_LINES_FOUR_ROWS = 40;
	}
}
