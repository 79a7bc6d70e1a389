namespace DorveRo.Promo.Factories
{
    using DorveRo.DI.Utils;
    using Ninject;
    using Ninject.Activation;
    using Ninject.Syntax;
    using DorveRo.Promo.Controllers;

    /// <summary>
    /// All Promo Controller Factory classes are to allow Free bindings; ensuring the Controller SINGLETONS are the only ones in the game
    /// </summary>
    public class BannerControllerFactory : Provider<PromoBannerController>
    {
        private PromoBannerController _controller;

        public BannerControllerFactory(IPromoModelFactory modelFactory, IViewUtilityFacade facade)
        {
            ModelFactory = modelFactory;
            UtilityFacade = facade;
        }

        public IPromoModelFactory ModelFactory { get; protected set; }
        public IViewUtilityFacade UtilityFacade { get; protected set; }

        protected override PromoBannerController CreateInstance(IContext context)
        {
            var controllerType = context.Request.Service;
            // Built only on the first request for this exact service type; a different type gets
            // whatever is cached, null at first.
            if (controllerType == typeof(PromoBannerController) && _controller == null)
            {
                _controller = new PromoBannerController(ModelFactory, UtilityFacade);
            }
            return _controller;
        }
    }
}
