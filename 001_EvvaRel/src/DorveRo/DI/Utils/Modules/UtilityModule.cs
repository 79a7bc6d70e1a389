/*
 * Ninject module that registers shared utilities. The injected managers, plus a prefs adapter and
 * a social adapter created here, are bound as constants. IEventManager is routed through a
 * provider, and two facades that bundle those same instances are bound as well. Load binds the
 * providers, then the utilities, then the facades.
 */
using Ninject.Modules;
using DorveRo.Analytics;
using DorveRo.DI;

namespace DorveRo.DI.Utils.Modules {
    public class UtilityModule : NinjectModule {
        //Declare all
        private readonly IViewManager 						 _views;
        private readonly IMainView 							 _view;
        private readonly IDialogManager 				     _dialogs;
        private readonly IUniversalAnalyticsManager      	 _analytics;
        private readonly IPlayerPrefsAdapter 				 _prefs;
        private readonly IPlayerProgressManager			 	 _progressManager;
        private readonly ISocialManager						 _socialManager;
        
        public UtilityModule(IViewManager views, IMainView view, IDialogManager dialogs, IUniversalAnalyticsManager analyticsManager, IPlayerProgressManager progressManager) {
            _views = views;
            _view = view;
            _dialogs = dialogs;
            _analytics = analyticsManager;
            _progressManager = progressManager;
            // Made here rather than injected, so each module instance owns its own prefs and
            // social adapters.
            _prefs = new PlayerPrefsAdapter();
            _socialManager = new SocialAdapter();
        }

        public override void Load() {
            BindProviders();
            BindUtils();
            BindFacades();
        }

        private void BindProviders() {
            Bind<IEventManager>().ToProvider<EventManagerProvider>();
            // Binds the provider type itself in singleton scope, so resolving EventManagerProvider
            // through the kernel yields one shared instance that keeps the cached manager.
            Bind<EventManagerProvider>().To<EventManagerProvider>().InSingletonScope();
        }

        private void BindUtils() {
            Bind<IViewManager>().ToConstant(_views).InSingletonScope();
            Bind<IMainView>().ToConstant(_view).InSingletonScope();
            Bind<IDialogManager>().ToConstant(_dialogs).InSingletonScope();
            Bind<IUniversalAnalyticsManager>().ToConstant(_analytics).InSingletonScope();
            Bind<IPlayerProgressManager>().ToConstant(_progressManager).InSingletonScope();
            Bind<IPlayerPrefsAdapter>().ToConstant(_prefs).InSingletonScope();
            Bind<ISocialManager>().ToConstant(_socialManager).InSingletonScope();
        }

        private void BindFacades() {
            // Built from the same fields bound above, so a facade and a direct binding hand out
            // the identical objects.
            IViewUtilityFacade view = new ViewUtilityFacade(_view, _views, _analytics, _dialogs, _socialManager);
            IPlayerUtilityFacade player = new PlayerUtilityFacade(_prefs, _progressManager);

            Bind<IViewUtilityFacade>().ToConstant(view).InSingletonScope();
            Bind<IPlayerUtilityFacade>().ToConstant(player).InSingletonScope();
        }
    }
}
