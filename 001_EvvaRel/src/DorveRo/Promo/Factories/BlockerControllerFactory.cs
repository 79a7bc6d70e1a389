/*
 * Ninject provider that creates one PromoBlockerController on the first request for exactly that
 * service type and returns the cached instance afterwards. The injected model factory, view and
 * player utility facades and element factory are held only to build that controller.
 */
namespace DorveRo.Promo.Factories
{
    using DorveRo.DI.Utils;
    using Ninject;
    using Ninject.Activation;
    using Ninject.Syntax;
    using DorveRo.Promo.Controllers;

    public class BlockerControllerFactory : Provider<PromoBlockerController>
    {
        private PromoBlockerController _controller;

        public BlockerControllerFactory(IPromoModelFactory modelFactory, IViewUtilityFacade facade, IPlayerUtilityFacade playerUtils, IPromoElementFactory dependencyFactory)
        {
            ModelFactory = modelFactory;
            UtilityFacade = facade;
            PlayerUtilsFacade = playerUtils;
            DependencyFactory = dependencyFactory;
        }

        public IPromoModelFactory ModelFactory { get; protected set; }
        public IViewUtilityFacade UtilityFacade { get; protected set; }
        public IPlayerUtilityFacade PlayerUtilsFacade { get; protected set; }
        public IPromoElementFactory DependencyFactory { get; protected set; }
        /// <summary>
        /// Any other service type requested before the first build yields null. After the build,
        /// every request returns the cached controller.
        /// </summary>
        protected override PromoBlockerController CreateInstance(IContext context)
        {
            var controllerType = context.Request.Service;
            if (controllerType == typeof(PromoBlockerController) && _controller == null)
            {
                // The controller takes the player utility facade before the view facade, unlike
                // this factory's constructor.
                _controller = new PromoBlockerController(ModelFactory, PlayerUtilsFacade, UtilityFacade, DependencyFactory);
            }
            return _controller;
        }
    }
}
