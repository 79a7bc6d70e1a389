/*
 * Bundles the main view, view manager, analytics, dialog manager and social manager behind
 * IViewUtilityFacade; each property returns the instance passed to the constructor unchanged.
 */
using DorveRo.Analytics;

namespace DorveRo.DI.Utils {
    public class ViewUtilityFacade : IViewUtilityFacade {
        private readonly IMainView 						 _mainView;
        private readonly IViewManager 					 _viewManager;
        private readonly IDialogManager 				 _dialogManager;
        private readonly IUniversalAnalyticsManager      _analyticsManager;
        private readonly ISocialManager 				 _socialManager;
        
        /// <summary>
        /// The parameter order differs from the field order: analytics comes third and dialogs
        /// fourth, as UtilityModule passes them. Swapping the two would not compile, but the two
        /// view arguments are distinct types too.
        /// </summary>
        public ViewUtilityFacade(IMainView main, IViewManager view, IUniversalAnalyticsManager analytics, IDialogManager dialog, ISocialManager socialManager) {
            _mainView = main;
            _viewManager = view;
            _analyticsManager = analytics;
            _dialogManager = dialog;
            _socialManager = socialManager;
        }

        public IMainView Main {
            get { return _mainView; }
        }

        public IViewManager Views {
            get { return _viewManager; }
        }

        public IUniversalAnalyticsManager Analytics {
            get { return _analyticsManager; }
        }

        public IDialogManager Dialogs {
            get { return _dialogManager; }
        }

        public ISocialManager Social {
            get { return _socialManager; }
        }
    }
}
