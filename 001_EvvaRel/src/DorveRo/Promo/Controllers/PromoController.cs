/*
 * Holds shared promo controller state: view, view model and service handles taken from the facade,
 * plus overridable type flags. InitializeView builds the view and reports the bundle name; the Get
 * methods return empty strings when no view model is set.
 */
namespace DorveRo.Promo.Controllers
{
	using System;
	using DorveRo.DI.Utils;
	using ObjectAdapters;
	using Analytics;
	using ViewModels;

	public abstract class PromoController : IPromoController 
	{
		protected Action OnCloseActions;

		public virtual bool IsPurchaser
		{
			get { return false; }
		}
		
		public virtual bool IsBanner
		{
			get { return false; }
		}
		
		public virtual bool IsBlocker
		{
			get { return false; }
		}
		
		public virtual bool IsCrossPromo
		{
			get { return false; }
		}

		public virtual bool IsStore
		{
			get { return false; }
		}

		public IPromoViewModel ViewModel { get; protected set; }

		public IPromoObject View { get; protected set; }

		public IMainView MainView { get; protected set; }

		public IViewManager Views { get; protected set; }

		public IUniversalAnalyticsManager Analytics { get; protected set; }

		public IDialogManager Dialogs { get; protected set; }

		public ISocialManager Social { get; protected set; }
		
		public PromoController(IViewUtilityFacade facade)
		{
			this.MainView = facade.Main;
			this.Views = facade.Views;
			this.Analytics = facade.Analytics;
			this.Dialogs = facade.Dialogs;
			this.Social = facade.Social;
		}

		public virtual void SetViewModel(IPromoViewModel viewModel)
		{
			this.ViewModel = viewModel;
		}
		
		public virtual void SetView (IPromoObject promoObject)
		{
			this.View = promoObject;
		}

		public virtual void InitializeView (IPromoObject promoObject = null, Action<string> updateBundleCallback = null)
		{
			Console.WriteLine("Base Initialize");
			Console.WriteLine("PROMO OBJECT NULL ?? {0}", promoObject == null);
			// Passing null clears View, so the Build step is skipped.
			this.View = promoObject;
			
			if (View != null)
				View.Build ();
			
			Console.WriteLine("View Built");
			// Reports the current model's bundle id, or empty when no model is set.
			if (updateBundleCallback != null)
				updateBundleCallback (GetBundleName ());
			
			Console.WriteLine("Base Initialize Done");
		}

		public virtual void ReleaseView ()
		{
			// Release happens before View is cleared, so a second call does nothing.
			if (View != null) 
			{
				View.Release ();
				View = null;
			}
		}

		public virtual void HideView ()
		{
			if (View != null)
				View.Hide ();
		}

		public virtual void ShowView (string viewName = "")
		{
			if (View != null)
				View.Show ();
		}

		public virtual string GetPromoID ()
		{
			return ViewModel != null ? ViewModel.PromoID : string.Empty;
		}

		public virtual string GetGroupID ()
		{
			return ViewModel != null ? ViewModel.GroupID : string.Empty;
		}

		public virtual string GetBundleName ()
		{
			return ViewModel != null ? ViewModel.BundleID : string.Empty;
		}

		public virtual bool HasView()
		{
			return View != null;
		}

		public virtual void RegisterCloseActions (Action onClosedCallback = null)
		{
			// A null callback keeps the previously registered actions; a non-null one replaces
			// them.
			if (onClosedCallback != null)
				OnCloseActions = onClosedCallback;
		}
	}
}
