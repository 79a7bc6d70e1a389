/*
 * Supplies a promo element of any requested type through one generic method.
 */
namespace DorveRo.Promo.Factories
{
	public interface IPromoElementFactory
	{
		T GetElement<T>();
	}
}
