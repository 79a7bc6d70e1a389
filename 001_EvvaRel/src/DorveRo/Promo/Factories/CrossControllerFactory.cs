/*
 * Ninject provider that builds a single CrossPromoController from the injected model factory and
 * view facade on the first request for that type and returns the same instance on each later
 * request.
 */
namespace DorveRo.Promo.Factories
{
    using DorveRo.DI.Utils;
    using Ninject;
    using Ninject.Activation;
    using Ninject.Syntax;
    using DorveRo.Promo.Controllers;

    public class CrossControllerFactory : Provider<CrossPromoController>
    {
        private CrossPromoController _controller;

        public CrossControllerFactory(IPromoModelFactory modelFactory, IViewUtilityFacade facade)
        {
            ModelFactory = modelFactory;
            UtilityFacade = facade;
        }

        public IPromoModelFactory ModelFactory { get; protected set; }
        public IViewUtilityFacade UtilityFacade { get; protected set; }
        /// <summary>
        /// A request for another service type before the first build returns null.
        /// </summary>
        protected override CrossPromoController CreateInstance(IContext context)
        {
            var controllerType = context.Request.Service;
            if (controllerType == typeof(CrossPromoController) && _controller == null)
            {
                _controller = new CrossPromoController(ModelFactory, UtilityFacade);
            }
            return _controller;
        }
    }
}
