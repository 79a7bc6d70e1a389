/*
 * Currency kinds numbered implicitly from zero, so Credits is the default.
 */
namespace DorveRo.Network.Models {
	public enum CurrencyType {
		Credits,
		Experience,
		Loyalty,
		Premium,
		Token
	}
}
