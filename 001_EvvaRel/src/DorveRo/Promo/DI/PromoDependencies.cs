/*
 * Registers the promo system with Ninject: for each promo kind it binds a parser, a configuration
 * produced by that parser acting as provider, and a controller built by a singleton factory. One
 * singleton model factory then supplies the cached view models, and one singleton element factory
 * supplies an untagged controller. Metadata-tagged bindings map the controller interfaces to the
 * concrete controllers, and a singleton utility facade is bound last. Nothing is resolved here;
 * all work happens when the kernel later asks for a type.
 */
using Ninject.Modules;
using DorveRo.Promo.Controllers;
using DorveRo.Promo.Parsers;
using DorveRo.Promo.ViewModels;
using DorveRo.Promo.Configs;
using DorveRo.Promo.Factories;
using DorveRo.Promo.Utils;

namespace DorveRo.Promo.DI
{
    public class PromoDependencies : NinjectModule
    {
        public PromoDependencies() { }

        public override void Load()
        {
            BindPromoBannerElements();
            BindPromoBlockerElements();
            BindCrossPromoElements();
            BindPromoStoreElements();
            BindFactoryAsProvider();
            BindFacades();
        }

        private void BindPromoBannerElements()
        {
            Bind<IBottomBannerParser>().To<BottomBannerParser>();
            // Configurations have no scope, so Ninject treats them as transient: every resolution
            // asks the parser again and gets a fresh configuration.
            Bind<BottomBannerConfiguration>().ToProvider(typeof(IBottomBannerParser));
            Bind<PromoBannerController>().ToProvider<BannerControllerFactory>();
            // The factory is a singleton, so every controller request for this kind goes through
            // one shared factory instance.
            Bind<BannerControllerFactory>().To<BannerControllerFactory>().InSingletonScope();
        }

        private void BindPromoBlockerElements()
        {
            Bind<IEventPromoParser>().To<EventPromoParser>();
            Bind<EventPromoConfiguration>().ToProvider(typeof(IEventPromoParser));
            Bind<PromoBlockerController>().ToProvider<BlockerControllerFactory>();
            Bind<BlockerControllerFactory>().To<BlockerControllerFactory>().InSingletonScope();
        }

        private void BindCrossPromoElements()
        {
            Bind<ICrossPromoParser>().To<CrossPromoParser>();
            Bind<CrossPromoConfiguration>().ToProvider(typeof(ICrossPromoParser));
            Bind<CrossPromoController>().ToProvider<CrossControllerFactory>();
            Bind<CrossControllerFactory>().To<CrossControllerFactory>().InSingletonScope();
        }

        private void BindPromoStoreElements()
        {
            Bind<ITimedPromoParser>().To<TimedPromoParser>();                                                                     
            Bind<TimedPromoConfiguration>().ToProvider(typeof(ITimedPromoParser));
            Bind<PromoStoreController>().ToProvider<StoreControllerFactory>();
            Bind<StoreControllerFactory>().To<StoreControllerFactory>().InSingletonScope();                       
        }

        private void BindFactoryAsProvider()
        {
            Bind<IPromoModelFactory>().To(typeof(PromoModelFactory)).InSingletonScope();
            // Singleton scope caches the first view model the factory returns, so later requests
            // for the same type share it.
            Bind<PromoBannerViewModel>().ToProvider(typeof(IPromoModelFactory)).InSingletonScope();
            Bind<PromoBlockerViewModel>().ToProvider(typeof(IPromoModelFactory)).InSingletonScope();
            Bind<CrossPromoViewModel>().ToProvider(typeof(IPromoModelFactory)).InSingletonScope();
            Bind<PromoStoreViewModel>().ToProvider(typeof(IPromoModelFactory)).InSingletonScope();

            Bind<IPromoElementFactory>().To(typeof(PromoElementFactory)).InSingletonScope();
            Bind<IPromoController>().ToProvider(typeof(IPromoElementFactory)).InSingletonScope();

            // The tags let a consumer filter by a metadata key, for example IsBanner, to pick one
            // concrete controller among the several IPromoController bindings.
            Bind<IPurchaseController>().To<PromoStoreController>().WithMetadata("IsPurchaser", true);
            Bind<IPromoController>().To<PromoStoreController>().WithMetadata("IsStore", true);
            Bind<IPromoController>().To<PromoBannerController>().WithMetadata("IsBanner", true);
            Bind<IPromoController>().To<PromoBlockerController>().WithMetadata("IsBlocker", true);
            Bind<IPromoController>().To<CrossPromoController>().WithMetadata("IsCrossPromo", true);
        }

        private void BindFacades()
        {
            Bind<IPromoUtilityFacade>().To(typeof(PromoUtilityFacade)).InSingletonScope();
        }
    }
}
