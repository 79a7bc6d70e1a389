/*
 * Contract for getting a promo controller of a requested generic type.
 */
using DorveRo.Promo;

namespace DorveRo.Promo.Factories
{
    public interface IPromoControllerFactory
    {
        T GetController<T>();
    }
}
