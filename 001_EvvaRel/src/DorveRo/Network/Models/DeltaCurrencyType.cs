/*
 * Currency codes for balance deltas; unlike CurrencyType, 0 is Unknown and Credits is 1.
 */
using DorveRo.Network.Models;

namespace DorveRo.Network.Models
{
	public enum DeltaCurrencyType
	{
		Unknown = 0,
		Credits = 1,
		Experience = 2,
		Loyalty = 3,
		Premium = 4,
		Vip = 5,
	}
}
