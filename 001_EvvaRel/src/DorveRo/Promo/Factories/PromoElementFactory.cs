namespace DorveRo.Promo.Factories
{
    using Ninject;

    /// <summary>
    /// Resolves elements through the IoC kernel so bindings, including the single-instance
    /// providers, apply.
    /// </summary>
    public class PromoElementFactory : IPromoElementFactory
    {
        private IKernel _iocKernel;

        public PromoElementFactory(IKernel kernel)
        {
            _iocKernel = kernel;
        }

        /// <summary>
        /// Use this to produce 
        /// */Controllers
        /// */Dependencies
        /// */Helpers
        /// Resolves the requested element from the IoC kernel, with all its bound dependencies
        /// </summary>
        public T GetElement<T>()
        {
            T token;
            // Resolution errors from the kernel are not caught here.
            token = _iocKernel.Get<T>();
            return token;
        }
    }
}
