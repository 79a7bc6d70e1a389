/*
 * Store visual styles, classic or vending; Classic is the default.
 */
namespace DorveRo.Network
{
	public enum StoreDecorationType
	{
		Classic,
		Vending
	}
}
