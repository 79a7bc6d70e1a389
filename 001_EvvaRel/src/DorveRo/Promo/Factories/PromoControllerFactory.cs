/*
 * Resolves any requested controller type from the Ninject kernel given to its constructor, adding
 * no caching or checks.
 */
using Ninject;

namespace DorveRo.Promo.Factories
{
    public class PromoControllerFactory:IPromoControllerFactory
    {
        private IKernel _iocKernel;
		
        public PromoControllerFactory(IKernel kernel)
        {
            _iocKernel = kernel;
        }

		/// <summary>
		/// Gets T.
		/// </summary>
        public T GetController<T>()
        {
            return _iocKernel.Get<T>();
        }
    }
}
