/*
 * Groups the four promo parsers and defines the PromoType codes. NONE is -1, so the default zero
 * value means BANNER rather than no promo.
 */
using DorveRo.Promo.Parsers;

namespace DorveRo.Promo.Utils
{
	public interface IPromoUtilityFacade
	{
		IBottomBannerParser BannerParser { get; }
		IEventPromoParser BlockerParser { get; }
		ICrossPromoParser CrossParser { get; }
		ITimedPromoParser StoreParser { get; }
	}

	public enum PromoType
	{
		BANNER = 0,
		BLOCKER = 1,
		STORE = 2,
		CROSS = 3,
		NONE = -1,
	}
}
